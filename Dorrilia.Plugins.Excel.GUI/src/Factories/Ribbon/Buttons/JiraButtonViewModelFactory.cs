/*
 * Builds a ribbon button that copies a bug-report text to the clipboard. On click, it gathers this
 * assembly's version, the Excel version and the active connection's workspace, model, module and
 * view names. It passes these to GenerateJiraBugText, then shows a confirmation box. A
 * subscription keeps the button's enabled state equal to IsAddinEnabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Extensions;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;
using Dorrilia.Spreadsheet.Excel.Connection;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    [ExcludeFromCodeCoverage]
    public class JiraButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _ribbonIconProvider;
        private readonly IRibbonStringProvider _ribbonStringProvider;
        private readonly IConnectionSheetTracker _connectionSheetTracker;
        private readonly IExcelConnection _excelConnection;
        private readonly IScheduler _scheduler;
        private readonly IReactiveMessageQueue _messageQueue;

        public JiraButtonViewModelFactory(IRibbonIconProvider ribbonIconProvider, IRibbonStringProvider ribbonStringProvider, IConnectionSheetTracker connectionSheetTracker, IExcelConnection excelConnection, IScheduler scheduler, IReactiveMessageQueue messageQueue) : base(messageQueue, scheduler)
        {
            _ribbonIconProvider = ribbonIconProvider;
            _ribbonStringProvider = ribbonStringProvider;
            _connectionSheetTracker = connectionSheetTracker;
            _excelConnection = excelConnection;
            _scheduler = scheduler;
            _messageQueue = messageQueue;
        }

        /// <summary>
        /// WhenAnyValue emits the current value on subscribe and then each change. Each value is
        /// applied on the injected scheduler.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return viewModel
                .WhenAnyValue(i => i.IsAddinEnabled)
                .ObserveOn(_scheduler)
                .Subscribe(IsAddinEnabled =>
                    viewModel.IsEnabled = IsAddinEnabled
                );
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            // This starting value is replaced by the subscription once Initialise has run.
            viewModel.IsEnabled = true;
            viewModel.Icon16 = _ribbonIconProvider.Jira_16;
            viewModel.Icon32 = _ribbonIconProvider.Jira_32;
            viewModel.Icon48 = _ribbonIconProvider.Jira_48;
            viewModel.Icon64 = _ribbonIconProvider.Jira_64;
            viewModel.Icon128 = _ribbonIconProvider.Jira_128;
            viewModel.Label = "Jira Text";
            viewModel.ScreenTip = "Jira Text";
            viewModel.SuperTip = "Click here to copy sample Jira Text to clipboard";
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // Placeholder used for the three fields with no source here and for any missing
                // connection detail.
                var n_a = "n/a";
                // Version of the assembly holding this code. ToString(4) gives all four parts,
                // such as 1.2.3.4.
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // ActiveConnection may be null, and the lines below handle that with
                // null-conditional access.
                var connection = _connectionSheetTracker.ConnectionSheetTrackerViewModel.ActiveConnection;
                // Excel version 0 is passed when there is no Excel connection object.
                var excelVersion = _excelConnection?.ExcelVersion ?? 0;

                // If the generator returns null, the clipboard gets "n/a" instead. The view name
                // is passed only when the active connection is a ViewConnection; otherwise null is
                // passed, not "n/a".
                Clipboard.SetText(
                    JiraExtensions.GenerateJiraBugText(
                        excelVersion,
                        version.ToString(4),
                        n_a,
                        n_a,
                        n_a,
                        connection?.WorkSpaceName ?? n_a,
                        connection?.ModelName ?? n_a,
                        connection?.ModuleName ?? n_a,
                        (connection as Dorrilia.Integrations.Connection.ViewConnection)?.ViewName
                    ) ?? n_a
                );

                // Shown with a null owner.
                DorriliaMessageBox.Show(null, "Perfect Bug Example has been copied to the Clipboard", false);
            });
            return Task.FromResult(true);
        }
    }
}
