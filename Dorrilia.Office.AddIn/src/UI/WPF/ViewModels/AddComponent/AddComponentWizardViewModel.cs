/*
 * Drives a step-by-step dialog that builds a slide component. The base creates the connection step
 * and the pages step, and the pages step reads the chosen connection through a delegate.
 * Subclasses append steps through AddNextWizardStep. The can-execute checks of Next, Previous and
 * Create read the active step and IsBusy, and ActivateStep moves between steps and asks WPF to
 * requery them. Create builds a request from the pages step's cached data for its active
 * connection, passes it to the builder and closes the window with a true result on success.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Interfaces;
using IApplicationSettings = Dorrilia.Integrations.Common.Settings.Interfaces.IApplicationSettings;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.Resources;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    /// <summary>
    /// Base of the add-component wizards: step 1 picks a connection, step 2 its pages; subclasses add
    /// steps. Create builds the component on the slide from the pages step's cached view data.
    /// </summary>
    public abstract class AddComponentWizardViewModel : ViewModelBase
    {
        /// <summary>
        /// A single static logger is shared by every wizard instance and every subclass.
        /// </summary>
        protected static ILoggingProxy _log = new LoggingFactory<AddComponentWizardViewModel>().Create();

        protected readonly IComponentBuilder _builder;
        protected readonly DocumentCache _documentCache;
        protected readonly IDorriliaDataSource _dataSource;
        protected readonly IApplicationSettings _settings;
        /// <summary>
        /// The component being edited; it is null when a new component is added, and it is passed
        /// to both steps and to the builder.
        /// </summary>
        protected DorriliaObject _selectedObject;
        /// <summary>
        /// The base never reads this flag; subclasses set it.
        /// </summary>
        protected bool _editMode;
        private WizardStepViewModel _activeWizardStep;
        private string _createText;
        private string _dialogTitle;
        private bool _isBusy;

        protected AddComponentWizardViewModel(IComponentBuilder builder, DocumentCache documentCache, DorriliaObject selectedObject,
            ComponentType componentType, IDorriliaDataSource dataSource, IApplicationSettings settings)
        {
            _builder = builder;
            _documentCache = documentCache;
            _selectedObject = selectedObject;
            _dataSource = dataSource;
            _settings = settings;
            ComponentType = componentType;

            SelectConnectionWizardStep = new StepSelectConnectionViewModel(
                new WizardStepViewModelRequest(LocalisedResource.AddComponentSelectConnection, 1, false, false), documentCache, selectedObject);
            // Takes a delegate rather than the connection itself, so the pages step reads whatever
            // connection step 1 holds at the moment it asks.
            SelectPagesWizardStep = new StepSelectPagesViewModel(dataSource,
                new WizardStepViewModelRequest(LocalisedResource.AddComponentSelectPages, 2, false, false),
                () => SelectConnectionWizardStep.SelectedConnection, selectedObject, componentType);
            // The connection step is added directly and the pages step through AddNextWizardStep,
            // which marks the pages step as last until a subclass appends another step.
            WizardSteps.Add(SelectConnectionWizardStep);
            AddNextWizardStep(SelectPagesWizardStep);
            // Sets the backing field directly, so no PropertyChanged is raised during
            // construction.
            _activeWizardStep = SelectConnectionWizardStep;

            NextCommand = new RelayCommand(MoveNext, () => CanMoveNext);
            // Previous is available on any step except the first, and only while not busy.
            PreviousCommand = new RelayCommand(MovePrevious, () => WizardSteps.IndexOf(ActiveWizardStep) > 0 && !IsBusy);
            // Create is enabled only on the last step, once it has loaded and while not busy. The
            // command parameter is the dialog window.
            CreateCommand = new RelayCommand<Window>(Create, _ => ActiveWizardStep.IsLastStep && ActiveWizardStep.IsLoaded && !IsBusy);
        }

        public ComponentType ComponentType { get; }

        public ObservableCollection<WizardStepViewModel> WizardSteps { get; } = new ObservableCollection<WizardStepViewModel>();

        public StepSelectConnectionViewModel SelectConnectionWizardStep { get; }

        public StepSelectPagesViewModel SelectPagesWizardStep { get; }

        public WizardType WizardType
        {
            // The value is kept on the pages step rather than here, and this getter reads it back
            // from there.
            get => SelectPagesWizardStep.WizardType;
            set
            {
                SelectPagesWizardStep.WizardType = value;
                OnPropertyChanged(nameof(WizardType));
            }
        }

        public WizardStepViewModel ActiveWizardStep
        {
            get => _activeWizardStep;
            set
            {
                _activeWizardStep = value;
                OnPropertyChanged(nameof(ActiveWizardStep));
            }
        }

        public string CreateText
        {
            get => _createText;
            set
            {
                _createText = value;
                OnPropertyChanged(nameof(CreateText));
            }
        }

        public string DialogTitle
        {
            get => _dialogTitle;
            set
            {
                _dialogTitle = value;
                OnPropertyChanged(nameof(DialogTitle));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public ICommand NextCommand { get; }

        public ICommand PreviousCommand { get; }

        public ICommand CreateCommand { get; }

        /// <summary>
        /// Next requires an active step that is not last, has loaded, does not disable Next and can
        /// be left, with no work in progress.
        /// </summary>
        public bool CanMoveNext => !ActiveWizardStep.IsLastStep && !ActiveWizardStep.IsNextDisabled && ActiveWizardStep.IsLoaded
                                   && ActiveWizardStep.CanLeaveStep && !IsBusy;

        /// <summary>Appends a step; the last step added is the one that shows Create.</summary>
        protected void AddNextWizardStep(WizardStepViewModel step)
        {
            // Clears the flag on every existing step first, so only the newly added step is last.
            WizardSteps.ToList().ForEach(s => s.IsLastStep = false);
            step.IsLastStep = true;
            WizardSteps.Add(step);
        }

        protected virtual void MoveNext()
        {
            int index = WizardSteps.IndexOf(ActiveWizardStep);
            // Checks again here because MoveNext can be called without the command. An active step
            // missing from WizardSteps gives -1 and nothing happens.
            if (index < 0 || index >= WizardSteps.Count - 1 || !ActiveWizardStep.CanLeaveStep)
            {
                return;
            }

            ActivateStep(WizardSteps[index + 1], false);
        }

        protected virtual void MovePrevious()
        {
            int index = WizardSteps.IndexOf(ActiveWizardStep);
            // On the first step, or with an active step missing from the list, going back does
            // nothing.
            if (index <= 0)
            {
                return;
            }

            ActivateStep(WizardSteps[index - 1], true);
        }

        private void ActivateStep(WizardStepViewModel step, bool goingBack)
        {
            // The old step is deactivated before the new one is activated. IsPrevSelected tells
            // the new step whether it was reached by going back.
            ActiveWizardStep.IsActive = false;
            ActiveWizardStep = step;
            step.IsPrevSelected = goingBack;
            step.IsActive = true;
            // Asks WPF to re-evaluate the commands' can-execute, since it depends on the new
            // active step.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The view data the pages step loaded for the active connection, with its pages; line items are on
        /// the axis whose dimension ids hold the connection's module id.
        /// </summary>
        protected virtual BuilderConstructRequest PrepareBuilderRequest()
        {
            ConnectionViewModel connection = SelectPagesWizardStep.ActiveConnection;
            // Both caches are keyed by connection Id, so the pages step must already have cached
            // this connection; otherwise the dictionary indexer throws.
            ViewDataTable viewDataTable = SelectPagesWizardStep.CachedResultDictionary[connection.Id].Item1;
            ExecutedDorriliaConnection executed = SelectPagesWizardStep.CachedConnectionData[connection.Id];
            // Line items lie on the axis whose DimensionIDs contain the module id. For example, a
            // ColumnAxis of [moduleId, 12] makes lineItemsOnColumns true, and both flags are false
            // when neither axis holds it.
            bool lineItemsOnColumns = executed.ViewDefinition.Definition.ColumnAxis.DimensionIDs.Contains(executed.Connection.ModuleId);
            bool lineItemsOnRows = executed.ViewDefinition.Definition.RowAxis.DimensionIDs.Contains(executed.Connection.ModuleId);

            return new BuilderConstructRequest(viewDataTable, SelectPagesWizardStep.ViewDimensions, lineItemsOnColumns, lineItemsOnRows);
        }

        protected virtual void Create(Window window)
        {
            try
            {
                IsBusy = true;
                // PrepareBuilderRequest is virtual, so a subclass's additions reach the builder
                // here. The selected object is null for a new component.
                _builder.Construct(PrepareBuilderRequest(), _selectedObject);
                // A null window is accepted, in which case the dialog result is not set.
                if (window != null)
                {
                    window.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and handed to ViewManager. DialogResult is not set, so the
                // dialog stays open.
                _log.Error($"Create: {ex.Message}", ex);
                ViewManager.HandleException(ex, null, null);
            }
            finally
            {
                // IsBusy is cleared after success and failure alike, so it stops blocking the
                // commands.
                IsBusy = false;
            }
        }
    }

    /// <summary>Step 1: the document connection the component reads; an edited component starts on its own.</summary>
    public class StepSelectConnectionViewModel : WizardStepViewModel
    {
        private ConnectionViewModel _selectedConnection;

        public StepSelectConnectionViewModel(WizardStepViewModelRequest request, DocumentCache documentCache, DorriliaObject selectedObject)
            : base(request)
        {
            ConnectionList = new BasicConnectionListViewModel(documentCache);
            // When editing, the step starts on the connection whose Id matches the object's
            // ConnectionId, or on none if nothing matches; when adding, it starts empty.
            _selectedConnection = selectedObject == null ? null
                : ConnectionList.ConnectionsList.FirstOrDefault(c => c.Id == selectedObject.ConnectionId);
        }

        public BasicConnectionListViewModel ConnectionList { get; }

        public ConnectionViewModel SelectedConnection
        {
            get => _selectedConnection;
            set
            {
                _selectedConnection = value;
                OnPropertyChanged(nameof(SelectedConnection));
            }
        }

        /// <summary>
        /// Next stays blocked until a connection is picked.
        /// </summary>
        public override bool CanLeaveStep => SelectedConnection != null;
    }
}
