// Stand-in for the WPF host application (System.Windows.Application of PresentationFramework).
// WPF does not run under Mono, so this plain replacement gives the library what it calls:
// Application.Current and its Dispatcher, whose one thread runs what Invoke hands it.
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        public Application()
        {
            if (Current != null)
            {
                throw new InvalidOperationException("Cannot create more than one System.Windows.Application instance in the same AppDomain.");
            }
            Dispatcher = new Dispatcher();
            Current = this;
        }
    }
}
