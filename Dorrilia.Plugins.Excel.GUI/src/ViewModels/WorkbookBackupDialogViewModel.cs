/*
 * Holds the bindable state of a workbook backup dialog: whether the backup checkbox and the backup
 * location are shown, whether a backup is requested, the backup path, the checkbox label, a
 * hyperlink made of prefix, text and command, and the overall visibility. Every setter goes
 * through RaiseAndSetIfChanged, so bound views are notified only when a value actually differs.
 * The class contains no logic that ties these values to each other, so callers must set each one
 * themselves.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Dorrilia.Integrations.Common.UI.ViewModels;

using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class WorkbookBackupDialogViewModel : DialogViewModel
    {
        private bool _createBackup;

        private bool _showBackupCheckbox;

        private bool _showBackupLocation;

        private string _backupFilePath;

        private string _checkBoxText;

        private string _hyperLinkPrefix;

        private ICommand _hyperLinkCommand;

        private string _hyperLinkText;

        private Visibility _visibility;

        /// <summary>
        /// The guid is passed unchanged to DialogViewModel, and the parameterless constructor below
        /// sends it a fresh Guid.
        /// </summary>
        public WorkbookBackupDialogViewModel(Guid guid)
            : base(guid)
        {
        }

        public WorkbookBackupDialogViewModel()
            : this(Guid.NewGuid())
        {
        }

        public bool ShowBackupCheckbox
        {
            get => _showBackupCheckbox;
            set => this.RaiseAndSetIfChanged(ref _showBackupCheckbox, value);
        }

        /// <summary>
        /// Stays false until it is set, because the backing field has no initializer.
        /// </summary>
        public bool CreateBackup
        {
            get => _createBackup;
            set => this.RaiseAndSetIfChanged(ref _createBackup, value);
        }

        public bool ShowBackupLocation
        {
            get => _showBackupLocation;
            set => this.RaiseAndSetIfChanged(ref _showBackupLocation, value);
        }

        public string BackupFilePath
        {
            get => _backupFilePath;
            set => this.RaiseAndSetIfChanged(ref _backupFilePath, value);
        }

        public string CheckBoxText
        {
            get => _checkBoxText;
            set => this.RaiseAndSetIfChanged(ref _checkBoxText, value);
        }

        public string HyperLinkPrefix
        {
            get => _hyperLinkPrefix;
            set => this.RaiseAndSetIfChanged(ref _hyperLinkPrefix, value);
        }

        public ICommand HyperLinkCommand
        {
            get => _hyperLinkCommand;
            set => this.RaiseAndSetIfChanged(ref _hyperLinkCommand, value);
        }

        public string HyperLinkText
        {
            get => _hyperLinkText;
            set => this.RaiseAndSetIfChanged(ref _hyperLinkText, value);
        }

        /// <summary>
        /// The field starts at the enum's zero value, which is Visibility.Visible, so the dialog
        /// counts as visible until this is assigned.
        /// </summary>
        public Visibility Visibility
        {
            get => _visibility;
            set => this.RaiseAndSetIfChanged(ref _visibility, value);
        }

        /// <summary>
        /// Passes the guid to the base class implementation.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            base.SetGuid(guid);
        }
    }
}
