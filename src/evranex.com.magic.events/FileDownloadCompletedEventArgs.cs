/*
 * Completion data: the caller's token and the exception, null on success.
 */
using System;

namespace evranex.com.magic.events
{
    public class FileDownloadCompletedEventArgs : EventArgs
    {
        public object userToken { get; set; }
        public Exception ErrorMessage { get; set; }
    }
}
