/*
 * Event data carrying one Product in its Data property.
 */
using System;
using evranex.com.magic.vo;

namespace evranex.com.magic.events
{
    public class ProductAddedEventArgs : EventArgs
    {
        public Product Data { get; set; }
    }
}
