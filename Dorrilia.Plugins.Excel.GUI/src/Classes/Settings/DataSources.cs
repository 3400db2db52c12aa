using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.Plugins.Excel.GUI.Settings;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    /// <summary>
    /// The data sources the settings dialog edits; also found by name.
    /// </summary>
    public class DataSources : ObservableCollection<IDataSourceSettingsViewModel>
    {
        public DataSources()
        {
        }

        public DataSources(IEnumerable<IDataSourceSettingsViewModel> dataSources) : base(dataSources)
        {
        }

        public IDataSourceSettingsViewModel this[string name] => this.FirstOrDefault(d => d.Name == name);
    }
}
