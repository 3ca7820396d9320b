/*
 * Pairs a payload of type T with a completion delegate.
 */
using System;

namespace evranex.com.magic.vo.backgroundTasks
{
    public class BackgroundTaskVO<T>
    {
        public T Data { get; set; }
        public Delegate CompleteHandler { get; set; }
    }
}
