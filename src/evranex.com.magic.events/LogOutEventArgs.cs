/*
 * Event data carrying a single Message string.
 */
using System;

namespace evranex.com.magic.events
{
    public class LogOutEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
