using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Logging.AddinLogger;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    /// <summary>The state half of the connection manager's view model: services, cached event args and commands.</summary>
    public partial class ConnectionListViewModel
    {
        private static readonly AddinLogger _log;
        private readonly Dictionary<string, PropertyChangedEventArgs> eventArgsCache;
        private readonly IService _apiService;
        private readonly ICollection<DorriliaObject> _dorriliaObjects;
        private readonly IDorriliaDataSource _datasource;

        /// <summary>The connection manager window; hidden while an add/edit dialog is open over it.</summary>
        public Window Parent { get; set; }

        public ICommand AddConnectionCommand { get; private set; }

        public ICommand EditConnectionCommand { get; private set; }

        public ICommand DeleteConnectionCommand { get; private set; }

        public ICommand CancelDialogCommand { get; private set; }

        public ICommand ConfirmChangesCommand { get; private set; }

        public ICommand SelectedItemsCommand { get; private set; }
    }
}
