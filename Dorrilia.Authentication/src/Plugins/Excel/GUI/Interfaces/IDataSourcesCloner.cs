/*
 * Contract with one method, Clone, that returns an Authentication.DataSources object.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IDataSourcesCloner
    {
        Authentication.DataSources Clone();
    }
}
