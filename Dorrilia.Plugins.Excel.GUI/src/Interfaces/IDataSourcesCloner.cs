/*
 * Produces a DataSources instance through Clone.
 */
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IDataSourcesCloner
    {
        DataSources Clone();
    }
}
