/*
 * Builds and shows the Excel add-in's own views in answer to create-view messages, and hands every
 * other message to the shared base factory. Dialog view models come from the Excel view-model
 * facade, and some are filled asynchronously while the window opens. Each dialog subscribes to its
 * close message before it publishes CreateDialogWindowMessage. The changes pane is created once
 * for each Excel window, under a key derived from the window id. Its view model goes to
 * ChangesViewModelController before the pane exists, and both show and hide end by publishing a
 * shown or hidden message with the window id.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Dorrilia.Core.WPF.UI.Controls;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Core.WPF.UI.Messages;
using Dorrilia.Core.WPF.UI.Models.BaseClasses;
using Dorrilia.Core.WPF.UI.Views;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
    /// <summary>
    /// Adds the Excel views to the shared ones: about, update prompt, workbook upgrade and backup dialogs, and the changes task pane.
    /// </summary>
    public class ExcelViewFactory : ViewFactoryBase
    {
        /// <summary>
        /// The Excel-specific view-model facade; the same object is also passed to the base class
        /// as its general facade.
        /// </summary>
        private readonly IExcelViewModelFactoryFacade _excelFacade;
        /// <summary>
        /// Creates, shows, hides and reports the visibility of task panes by Guid key; here it is
        /// used only for the changes pane.
        /// </summary>
        private readonly ITaskPaneFactory _taskPaneFactory;
        /// <summary>
        /// Wires each new changes view model to its controller before the pane is created.
        /// </summary>
        private readonly ChangesViewModelController _changesController;

        public ExcelViewFactory(IExcelViewModelFactoryFacade viewModelFactoryFacade, IViewFactoryFacade viewFactoryFacade, ILoggingFactory loggingFactory,
            IReactiveMessageQueue messageQueue, IScheduler scheduler, ITaskPaneFactory taskPaneFactory, ChangesViewModelController changesController)
            : base(viewModelFactoryFacade, viewFactoryFacade, loggingFactory, messageQueue, scheduler)
        {
            _excelFacade = viewModelFactoryFacade;
            _taskPaneFactory = taskPaneFactory;
            _changesController = changesController;
        }

        /// <summary>
        /// Picks the view by the message's runtime type; any message not matched here falls through
        /// to ViewFactoryBase.CreateView.
        /// </summary>
        public override void CreateView(ICreateViewMessage message)
        {
            switch (message)
            {
                case ShowAboutDialogMessage m:
                    var about = _excelFacade.AboutDialogViewModelFactory.Create();
                    // The about view is wrapped in a DialogContentControl, and both carry the same
                    // view model as DataContext.
                    ShowDialog(about, () => new DialogContentControl { Content = new AboutView { DataContext = about }, DataContext = about });
                    break;
                case ShowUpdateAvailablePromptMessage m:
                    // The initializer copies the prompt's id, type, deprecation date and update
                    // permission from the message onto the new view model.
                    var prompt = _excelFacade.UpdateAvailablePromptViewModelFactory.Create(vm =>
                    {
                        vm.SetId(m.Id);
                        vm.PromptType = m.PromptType;
                        vm.DeprecationDate = m.DeprecationDate;
                        vm.CanPerformUpdates = m.CanPerformUpdates;
                    });
                    ShowDialog(prompt, () => new DialogView { DataContext = prompt });
                    break;
                case ShowWorkbookUpgradeMessage m:
                    var upgrade = _excelFacade.WorkbookUpgradeViewModelFactory.Create();
                    // Filling the upgrade view model from the workbook is not awaited, so the
                    // dialog opens at once and its data arrives when the task completes.
                    _ = _excelFacade.WorkbookUpgradeViewModelFactory.PopulateDataAsync(upgrade, m.WorkbookProxy);
                    ShowDialog(upgrade, () => new DialogView { DataContext = upgrade });
                    break;
                case ShowWorkbookBackupMessage m:
                    // The backup dialog takes the message's id as its Guid and is filled without
                    // waiting, using the three texts the message carries.
                    var backup = _excelFacade.WorkbookBackupDialogViewModelFactory.Create(vm => vm.SetGuid(m.Id));
                    _ = _excelFacade.WorkbookBackupDialogViewModelFactory.PopulateDataAsync(backup, m.WorkbookProxy, m.DialogMessage, m.ContinueMessage, m.BackupFailedMessage);
                    ShowDialog(backup, () => new DialogView { DataContext = backup });
                    break;
                case ShowChangesViewMessage m:
                    ShowChangesPane(m.Id);
                    break;
                case HideChangesViewMessage m:
                    // Only a shown pane is hidden: hiding reports the pane hidden, on which ChangesViewModelController asks for this again.
                    if (_taskPaneFactory.GetTaskPaneVisibility(ChangesPaneKey(m.Id)) == true)
                        _taskPaneFactory.HideTaskPane(ChangesPaneKey(m.Id));
                    // Published even when the pane was already hidden or never created, so the
                    // requester always gets an answer.
                    MessageQueue.Publish(new OnChangesPanelHiddenMessage(m.Id));
                    break;
                default:
                    base.CreateView(message);
                    break;
            }
        }

        /// <summary>One changes pane per Excel window: the key is derived from the window id.</summary>
        private static Guid ChangesPaneKey(Guid windowId) => new Guid(windowId.ToByteArray().Select(b => (byte)~b).ToArray());

        private void ShowChangesPane(Guid windowId)
        {
            // Each byte of the window id is complemented. The key therefore differs from the
            // window id yet maps to the same value for that window every time: an id starting 00
            // 01 gives a key starting FF FE.
            var key = ChangesPaneKey(windowId);
            // Null visibility is taken to mean that no pane exists yet for this key; an existing
            // pane, shown or hidden, is reused and only shown again.
            if (_taskPaneFactory.GetTaskPaneVisibility(key) == null)
            {
                // The view model keeps both the pane key and the window id.
                var vm = new ChangesViewModel(key, windowId);
                _changesController.Initialise(vm);
                // The pane takes the factory's default layout (docked right, shown at once), so it is first reported visible: a pane
                // reported hidden is answered with HideChangesViewMessage, which would hide it again once shown below.
                _taskPaneFactory.CreateTaskPane(UIStrings.SendAndRefreshDlg_Changes, key, windowId, () => new WriteBackView { Id = key, DataContext = vm },
                    pane =>
                    {
                        ExcelTaskPaneFactory.DefaultTaskPaneInitializer(pane);
                        // After the default layout is applied, each visibility change reported for
                        // this key is mirrored into vm.IsVisible.
                        _taskPaneFactory.VisibilityChanged.Where(v => v.Item1 == key).Subscribe(v => vm.IsVisible = v.Item2);
                    });
            }
            // Runs on every ShowChangesViewMessage, so a hidden existing pane is shown again; the
            // shown message follows for both new and existing panes.
            _taskPaneFactory.ShowTaskPane(key);
            MessageQueue.Publish(new OnChangesPanelShownMessage(windowId));
        }

        /// <summary>Opens a dialog window for the view model; it closes on a CloseMessageDialogMessage with its id.</summary>
        private void ShowDialog(DialogViewModelBase viewModel, Func<UIElement> controlFactory)
        {
            // The subscription is set before the window is requested. Only close messages whose
            // Guid matches this view model's Id pass, and they are observed on the factory's
            // scheduler.
            viewModel.CloseDialogCallBackDisposable.Disposable = MessageQueue.StatefulMessageStream<CloseMessageDialogMessage>()
                .ObserveOn(Scheduler)
                .Where(o => o.Guid == viewModel.Id)
                .Subscribe(o =>
                {
                    // Disposing the subscription first makes the handler run once for this dialog;
                    // then the window is told to close by the same id.
                    viewModel.CloseDialogCallBackDisposable.Dispose();
                    MessageQueue.PublishStateful(new CloseDialogWindowMessage(o.Guid));
                });
            // The window initializer keeps the dialog above other windows through Topmost.
            MessageQueue.Publish(new CreateDialogWindowMessage(viewModel.Id, controlFactory, w => w.Topmost = true, true, true));
        }
    }
}
