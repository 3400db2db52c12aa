// Stand-in for PresentationCore's HwndSource (Mono only): no window; its target reports the 96 DPI scale (1.0).
using System.Windows.Media;

namespace System.Windows.Media
{
    public abstract class CompositionTarget
    {
        public virtual Matrix TransformToDevice => Matrix.Identity;
    }
}

namespace System.Windows.Interop
{
    public struct HwndSourceParameters
    {
    }

    public class HwndTarget : CompositionTarget
    {
    }

    public class HwndSource : IDisposable
    {
        public HwndSource(HwndSourceParameters parameters)
        {
        }

        public HwndTarget CompositionTarget { get; } = new HwndTarget();

        public void Dispose()
        {
        }
    }
}
