// Stand-in for WPF's System.Windows.Threading.DispatcherPriority: the stand-in dispatcher runs work in order.
namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        Normal = 9
    }
}
