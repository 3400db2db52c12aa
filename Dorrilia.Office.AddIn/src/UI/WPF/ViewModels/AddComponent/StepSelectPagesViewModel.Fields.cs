/*
 * Holds the state of the pages step and builds it. The constructor wraps the data source in a
 * QUATAVIOService and keeps a getter for the active connection, the selected object and the
 * component type. It then sets up the background workers and binds the three commands to
 * TogglePreview, ToggleShowHide and ShowAll. Three public dictionaries keyed by an int hold
 * connection data, view definitions and preview tables. HiddenDimensions and the private flat id
 * list record what the user hid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    /// <summary>The state half of the pages step: its constructor, caches per connection id, workers and commands.</summary>
    public partial class StepSelectPagesViewModel
    {
        private static readonly ILoggingProxy _log;

        private readonly IService _service;
        /// <summary>
        /// Stored as a function rather than a value, so each call reads whichever connection is
        /// active at that moment, not the one active at construction.
        /// </summary>
        private readonly Func<ConnectionViewModel> _activeConnectionGetter;
        private readonly DorriliaObject _selectedObject;
        private readonly ComponentType _componentType;
        /// <summary>
        /// Created once and never replaced. Unlike HiddenDimensions, each entry is a single long
        /// rather than a member id path.
        /// </summary>
        private readonly IList<long> hiddenEntities = new List<long>();
        private BackgroundWorker dimensionsWorker;
        private BackgroundWorker dataPreviewWorker;
        private BackgroundWorker metaDataWorker;
        private DataPreviewGridViewModel previewViewModelInstance;
        private DataPreviewGridViewModel _previewViewModel;
        private ConnectionViewModel _activeConnection;
        private ObservableCollection<SyncDimensionViewModel> _viewDimensions;
        private WizardType wizardType;
        private NotificationTypes infoIcon;
        private bool canHideDimensions;
        private bool isSingleDimensionView;
        private bool hiddenEntitiesUpdated;
        private bool allowEditing;
        private bool _isLoadingPreview;
        private bool _isLoadingDimensions;
        private bool _isInformationDisplayed;
        /// <summary>
        /// The only flag here that starts true; every other bool field and property starts false.
        /// </summary>
        private bool _canRunSelectDimensionChanged = true;
        private string _informationMessageText;
        private string _infoText;
        private string _hideDataToolTip;
        private const int TableLimit = 75;

        public StepSelectPagesViewModel(IDorriliaDataSource dataSource, WizardStepViewModelRequest wizardStepRequest,
            Func<ConnectionViewModel> activeConnectionGetter, DorriliaObject selectedObject, ComponentType componentType)
            : base(wizardStepRequest)
        {
            // Each step instance builds its own service over the data source it is given.
            _service = new QUATAVIOService(dataSource);
            _activeConnectionGetter = activeConnectionGetter;
            _selectedObject = selectedObject;
            _componentType = componentType;
            // Runs before the commands are created; until this call the three worker fields are
            // null.
            InitializeBackgroundWorkers();
            TogglePreviewCommand = new RelayCommand(TogglePreview);
            ToggleShowHideCommand = new RelayCommand(ToggleShowHide);
            ShowAllCommand = new RelayCommand(ShowAll);
        }

        /// <summary>Rows/columns the user hid, each as the member id path of the entity.</summary>
        public IList<long[]> HiddenDimensions { get; } = new List<long[]>();

        public bool IsPreviewDataLoaded { get; set; }

        /// <summary>
        /// Only code inside this class can assign it; outside callers only read it.
        /// </summary>
        public ViewDimensionsReturnObject ViewDimensionsDefinition { get; private set; }

        /// <summary>The dimensions with the pages they had when loaded, before the user changed any.</summary>
        public IList<SyncDimensionViewModel> OriginalDimensions { get; private set; }

        /// <summary>Reload the dimensions on the next activation even if they are loaded.</summary>
        public bool ForceRefresh { get; set; }

        /// <summary>
        /// All three caches exist from construction and are exposed as get-only references. Callers
        /// can add, replace or clear entries but cannot swap the dictionaries themselves.
        /// </summary>
        public Dictionary<int, ExecutedDorriliaConnection> CachedConnectionData { get; } = new Dictionary<int, ExecutedDorriliaConnection>();

        public Dictionary<int, ViewDimensionsReturnObject> CachedViewData { get; } = new Dictionary<int, ViewDimensionsReturnObject>();

        /// <summary>
        /// Each entry pairs a preview table with a DateTime stored alongside it.
        /// </summary>
        public Dictionary<int, Tuple<ViewDataTable, DateTime>> CachedResultDictionary { get; } = new Dictionary<int, Tuple<ViewDataTable, DateTime>>();

        public ICommand TogglePreviewCommand { get; }

        public ICommand ToggleShowHideCommand { get; }

        public ICommand ShowAllCommand { get; }
    }
}
