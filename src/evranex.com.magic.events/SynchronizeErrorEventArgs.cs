/*
 * Synchronize error data: Message, which Program prints, plus a DisplayPopup flag.
 */
using System;

namespace evranex.com.magic.events
{
    public class SynchronizeErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
        public bool DisplayPopup { get; set; }
    }
}
