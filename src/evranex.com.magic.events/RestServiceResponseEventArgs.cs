/*
 * Service reply data. Response is dynamic, so Program's reads of code, token and message bind at
 * run time.
 */
using System;

namespace evranex.com.magic.events
{
    public class RestServiceResponseEventArgs : EventArgs
    {
        public dynamic Response { get; set; }
        public Delegate OnCompleteHandler { get; set; }
    }
}
