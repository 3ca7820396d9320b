/*
 * Event data carrying a single integer product count.
 */
using System;

namespace evranex.com.magic.events
{
    public class ProductInfoReceivedEventArgs : EventArgs
    {
        public int ProductsCount { get; set; }
    }
}
