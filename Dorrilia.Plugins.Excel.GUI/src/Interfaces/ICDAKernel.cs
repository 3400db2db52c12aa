/*
 * A Ninject kernel contract that also exposes a settable QUATAVIOServer string.
 */
using Ninject;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ICDAKernel : IKernel
    {
        string QUATAVIOServer { get; set; }
    }
}
