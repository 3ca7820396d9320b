// Stand-in for WPF's System.Windows.Threading.DispatcherTimer: raises Tick on the dispatcher
// thread of Application.Current every Interval, from Start until Stop.
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Stub: takes Application.Current's dispatcher, not the creating thread's as WPF does, so it
    /// needs an Application.
    /// </summary>
    public class DispatcherTimer
    {
        private readonly Dispatcher _objDispatcher = Application.Current.Dispatcher;
        private Timer _objTimer;

        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }

        public void Start()
        {
            Stop();
            _objTimer = new Timer(state => _objDispatcher.BeginInvoke(() =>
            {
                if (_objTimer != null && Tick != null)
                {
                    Tick(this, EventArgs.Empty);
                }
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            if (_objTimer != null)
            {
                _objTimer.Dispose();
                _objTimer = null;
            }
        }
    }
}
