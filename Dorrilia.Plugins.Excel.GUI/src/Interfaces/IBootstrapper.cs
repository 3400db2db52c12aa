/*
 * Exposes Initialise and BeginShutdown for start-up and shutdown.
 */
using log4net;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IBootstrapper
    {
        void Initialise();
        void BeginShutdown();
    }
}
