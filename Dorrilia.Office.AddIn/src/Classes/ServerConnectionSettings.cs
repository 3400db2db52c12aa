using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.Authentication;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// The configured servers; the string indexer finds one by name (null when none matches).
    /// </summary>
    public class ServerConnectionSettings : ObservableCollection<IDorriliaServerSettings>
    {
        public IDorriliaServerSettings this[string name] => this.FirstOrDefault(s => s.Name == name);
    }
}
