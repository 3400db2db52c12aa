using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Models;

using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class AboutViewModel : DialogViewModelBase
    {
        private ObservableCollection<ComponentInfo> _components;

        public ObservableCollection<ComponentInfo> Components
        {
            get => _components;
            set => this.RaiseAndSetIfChanged(ref _components, value);
        }

        public string Version { get; private set; }

        public string Copyright { get; private set; }

        public IList<string> SessionIDs { get; private set; }

        public string MultiLineSessionIDs { get; private set; }

        public ICommand CloseDialogCommand { get; set; }

        public ICommand OpenLogsFolderCommand { get; set; }

        public ICommand OpenHelpCommand { get; set; }

        public ICommand OpenDorriliaWebPage { get; set; }

        public AboutViewModel()
            : base(Guid.NewGuid())
        {
        }

        public AboutViewModel(Guid guid, string plugginVersion, string sessionId)
            : base(guid)
        {
            // A null sessionId becomes four default Guid values joined by ", ", so SessionIDs then
            // has four entries.
            sessionId = sessionId ?? $"{default(Guid)}, {default(Guid)}, {default(Guid)}, {default(Guid)}";
            Version = plugginVersion;
            Copyright = string.Format("© {0} Dorrilia, Inc. All Rights Reserved.", DateTime.Now.Year);
            // Splitting on ',' alone keeps the space after each comma, so "a, b" yields "a" and "
            // b".
            SessionIDs = sessionId.Split(',').ToList();
            // Only the pair ", " is replaced, so "a, b" becomes two lines but "a,b" stays on one.
            MultiLineSessionIDs = sessionId.Replace(", ", "\n");
        }

        public void SetGuid(Guid guid)
        {
            base.SetGuid(guid);
        }
    }
}
