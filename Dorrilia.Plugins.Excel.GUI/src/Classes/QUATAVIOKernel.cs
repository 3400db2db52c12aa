/*
 * A Ninject StandardKernel that also carries the QUATAVIOServer string given to its constructor,
 * which can be changed later through ICDAKernel.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Ninject;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    public class QUATAVIOKernel : StandardKernel, ICDAKernel
    {
        public string QUATAVIOServer { get; set; }

        public QUATAVIOKernel(string quatavioServer)
        {
            QUATAVIOServer = quatavioServer;
        }

    }
}
