// Stand-in for WPF's System.Windows.Threading.Dispatcher (the UI thread of the host app).
// One dispatcher thread runs, in order, what Invoke hands it and returns its result;
// an Invoke made on that thread runs at once, as WPF does for nested calls.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _objQueue = new BlockingCollection<Action>();
        private readonly Thread _thrdDispatcher;

        public Dispatcher()
        {
            _thrdDispatcher = new Thread(() =>
            {
                foreach (Action objWork in _objQueue.GetConsumingEnumerable())
                {
                    try { objWork(); }
                    catch (Exception) { }
                }
            });
            _thrdDispatcher.Name = "Dispatcher";
            _thrdDispatcher.IsBackground = true;
            _thrdDispatcher.Start();
        }

        public object Invoke(DispatcherPriority priority, Delegate method)
        {
            if (Thread.CurrentThread == _thrdDispatcher)
            {
                return method.DynamicInvoke();
            }
            object objResult = null;
            Exception objError = null;
            ManualResetEventSlim objDone = new ManualResetEventSlim();
            _objQueue.Add(() =>
            {
                try { objResult = method.DynamicInvoke(); }
                catch (Exception e) { objError = e.InnerException ?? e; }
                finally { objDone.Set(); }
            });
            objDone.Wait();
            if (objError != null)
            {
                throw objError;
            }
            return objResult;
        }

        internal void BeginInvoke(Action method)
        {
            _objQueue.Add(method);
        }
    }
}
