/*
 * Download progress: the caller's token, bytes received so far and the expected total, both
 * counting any resumed part.
 */
using System;

namespace evranex.com.magic.events
{
    public class FileDownloadProgressChangedEventArgs : EventArgs
    {
        public object userToken { get; set; }
        public long TotalBytesToReceive { get; set; }
        public long BytesReceived { get; set; }
    }
}
