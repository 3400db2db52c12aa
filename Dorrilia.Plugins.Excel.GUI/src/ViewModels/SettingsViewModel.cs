/*
 * Backs the settings dialog. It loads the application settings once at construction, holds the
 * workbook settings and workbook name it is given, and records whether the user chose OK or
 * Cancel.
 */
using System.Reactive;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Settings dialog: the active workbook's settings; DialogResult tells the caller whether to save them.
    /// </summary>
    public class SettingsViewModel : ReactiveObject
    {
        private bool _dialogResult;

        public SettingsViewModel(IApplicationSettingsRepository applicationSettingsRepository, WorkbookSettingsViewModel workbookSettings, string workbookName)
        {
            // Read once here, so later changes in the repository do not show in this view model.
            ApplicationSettings = applicationSettingsRepository.LoadSettings();
            WorkbookSettings = workbookSettings;
            WorkbookName = workbookName;
            // Both commands only set DialogResult; closing the window and saving are left to
            // whoever observes that flag.
            OkCommand = ReactiveCommand.Create(() => { DialogResult = true; });
            CancelCommand = ReactiveCommand.Create(() => { DialogResult = false; });
        }

        public IApplicationSettings ApplicationSettings { get; }

        public WorkbookSettingsViewModel WorkbookSettings { get; }

        public string WorkbookName { get; }

        public bool DialogResult { get => _dialogResult; set => this.RaiseAndSetIfChanged(ref _dialogResult, value); }

        public ReactiveCommand<Unit, Unit> OkCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    }
}
