/*
 * Holds the connection wizard's state in three types. WizardState gathers the per-page states
 * (connect, select, filter, warning), the step list and position, and the cancellation source.
 * WizardStep describes one page, and WizardUIState keeps the wizard's transient UI choices. Each
 * state type has a value constructor and a copy constructor that derives a new instance from a
 * previous one and a changes object; the copy constructor reads previous directly, so previous
 * must not be null.
 */
using System.Collections.Generic;
using System.Threading;
using Dorrilia.Addins.Excel.Connection.Dialogs;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter.States;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.States;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.Wizard.States
{
    /// <summary>
    /// The connection wizard: the connection being edited (null for a new one), its steps, the
    /// current step, the state of each page and the source that cancels its pending server calls.
    /// </summary>
    public class WizardState
    {
        /// <summary>
        /// Stores each argument unchanged; nothing checks that currentStep falls within steps.
        /// </summary>
        public WizardState(string connectionId, string title, List<WizardStep> steps, int currentStep, bool pivotPanelStepOnly,
            ConnectState connect, SelectState select, FilterState filter, PivotWarningState warning,
            CancellationTokenSource cancelApiCallsTokenSrc, bool onError)
        {
            ConnectionId = connectionId;
            Title = title;
            Steps = steps;
            CurrentStep = currentStep;
            PivotPanelStepOnly = pivotPanelStepOnly;
            Connect = connect;
            Select = select;
            Filter = filter;
            Warning = warning;
            CancelApiCallsTokenSrc = cancelApiCallsTokenSrc;
            OnError = onError;
        }

        /// <summary>
        /// Each pick is keyed by the property's own name, so a changes object replaces a page state
        /// by carrying Connect, Select, Filter or Warning.
        /// </summary>
        public WizardState(WizardState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(ConnectionId), previous.ConnectionId),
            StateChanges.Pick(changes, nameof(Title), previous.Title),
            StateChanges.Pick(changes, nameof(Steps), previous.Steps),
            StateChanges.Pick(changes, nameof(CurrentStep), previous.CurrentStep),
            StateChanges.Pick(changes, nameof(PivotPanelStepOnly), previous.PivotPanelStepOnly),
            StateChanges.Pick(changes, nameof(Connect), previous.Connect),
            StateChanges.Pick(changes, nameof(Select), previous.Select),
            StateChanges.Pick(changes, nameof(Filter), previous.Filter),
            StateChanges.Pick(changes, nameof(Warning), previous.Warning),
            StateChanges.Pick(changes, nameof(CancelApiCallsTokenSrc), previous.CancelApiCallsTokenSrc),
            StateChanges.Pick(changes, nameof(OnError), previous.OnError))
        {
        }

        public string ConnectionId { get; }
        public string Title { get; }
        public List<WizardStep> Steps { get; }
        public int CurrentStep { get; }
        public bool PivotPanelStepOnly { get; }
        public ConnectState Connect { get; }
        public SelectState Select { get; }
        public FilterState Filter { get; }
        public PivotWarningState Warning { get; }
        /// <summary>
        /// This is the only settable property, so it can be replaced on an existing state.
        /// ImportActions.QueryData passes its Token to RunQuery and uses CancellationToken.None
        /// when it is null, so cancelling this source cancels the token that query receives.
        /// </summary>
        public CancellationTokenSource CancelApiCallsTokenSrc { get; set; }
        public bool OnError { get; }
    }

    /// <summary>
    /// One wizard page: its title, the hint shown on it and the view it displays.
    /// </summary>
    public class WizardStep
    {
        /// <summary>
        /// Stores the three strings as given, unchecked.
        /// </summary>
        public WizardStep(string title, string description, string component)
        {
            Title = title;
            Description = description;
            Component = component;
        }

        public string Title { get; }
        public string Description { get; }
        public string Component { get; }
    }

    /// <summary>
    /// Wizard UI: the select page's drag state, the model and module list filters and the
    /// expanded dimension panel (0 when none).
    /// </summary>
    public class WizardUIState
    {
        /// <summary>
        /// ExpandedDimension is a dimension id held as a long, the same type FilterState's
        /// dictionaries use as keys.
        /// </summary>
        public WizardUIState(SelectUiState selectUI, string filterModels, string filterModules, long expandedDimension)
        {
            SelectUI = selectUI;
            FilterModels = filterModels;
            FilterModules = filterModules;
            ExpandedDimension = expandedDimension;
        }

        /// <summary>
        /// Picks use property names, so a changes object carries SelectUI, FilterModels,
        /// FilterModules or ExpandedDimension.
        /// </summary>
        public WizardUIState(WizardUIState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(SelectUI), previous.SelectUI),
            StateChanges.Pick(changes, nameof(FilterModels), previous.FilterModels),
            StateChanges.Pick(changes, nameof(FilterModules), previous.FilterModules),
            StateChanges.Pick(changes, nameof(ExpandedDimension), previous.ExpandedDimension))
        {
        }

        public SelectUiState SelectUI { get; }
        public string FilterModels { get; }
        public string FilterModules { get; }
        public long ExpandedDimension { get; }
    }
}
