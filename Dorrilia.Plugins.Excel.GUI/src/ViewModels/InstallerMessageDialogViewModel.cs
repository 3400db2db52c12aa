/*
 * View model for a yes/no/cancel style dialog that also offers a list of delay choices. The
 * constructor fills in the title and messages, loads the delay options from InstallerDelayTimes
 * and preselects the first. It then sets button visibility from the buttons argument and wires
 * each command to a click handler. DialogWindow must be assigned before any button is clicked.
 * Each handler records a DorriliaDlgResult and sets the window's DialogResult, which closes a
 * window opened with ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Integrations.Excel.Common;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Installer.Helpers;
using log4net;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels {
  public class InstallerMessageDialogViewModel : BaseViewModel {
    private static readonly ILog Log = LogManager.GetLogger(typeof(InstallerMessageDialogViewModel));

    public string Title { get; set; } = string.Empty;
    public string Message1 { get; set; } = string.Empty;
    public string Message2 { get; set; } = string.Empty;
    public System.Windows.Window DialogWindow { get; set; }

    public bool IsCancelButtonVisible { get; set; } = true;
    public bool IsYesButtonVisible { get; set; } = true;
    public bool IsNoButtonVisible { get; set; } = true;

    public ICommand YesCommand { get; set; }
    public ICommand NoCommand { get; set; }
    public ICommand CancelCommand { get; set; }

    private List<DelayTime> _times = new List<DelayTime>();

    public List<DelayTime> DelayTimes {
      get => _times;
      set {
        _times = value;
        RaisePropertyChangedEvent(nameof(DelayTimes));
      }
    }

    public DelayTime SelectedDelay {
      get => _delayTime;
      set {
        // Reassigning the same item raises no change notification.
        if (_delayTime == value) return;

        _delayTime = value;
        RaisePropertyChangedEvent(nameof(SelectedDelay));
      }
    }

    private IProcessLogGenerator _logGenerator;
    private DelayTime _delayTime;
    public DorriliaDlgResult DialogResult { get; set; }

    public InstallerMessageDialogViewModel(string title, string message, MessageBoxButton buttons) :
        this(title, message, string.Empty, buttons) {

    }

    public InstallerMessageDialogViewModel(string title, string message1, string message2, MessageBoxButton buttons) {
      Title = title;
      Message1 = message1;
      Message2 = message2;
      DelayTimes = InstallerDelayTimes.GetDelayTimes();
      // Reads the first element, so GetDelayTimes must return at least one entry, or this throws
      // ArgumentOutOfRangeException.
      SelectedDelay = DelayTimes[0];

      // Only Cancel, YesNo and YesNoCancel are accepted; for example, YesNo hides Cancel and shows
      // Yes and No. Any other value is logged and throws ArgumentException before the commands are
      // created.
      switch (buttons) {
        case MessageBoxButton.Cancel:
          IsCancelButtonVisible = true;
          IsYesButtonVisible = false;
          IsNoButtonVisible = false;
          break;
        case MessageBoxButton.YesNo:
          IsCancelButtonVisible = false;
          IsYesButtonVisible = true;
          IsNoButtonVisible = true;
          break;
        case MessageBoxButton.YesNoCancel:
          IsCancelButtonVisible = true;
          IsYesButtonVisible = true;
          IsNoButtonVisible = true;
          break;
        default:
          Log.Error($"{_logGenerator?.LogHeader}::: InstallerMessageDialogViewModel InstallerMessageDialogViewModel 'buttons' is not a valid MessageBoxButton value");
          throw new ArgumentException("'buttons' is not a valid MessageBoxButton value");
      }

      // Command parameters are ignored; each command only calls its handler.
      YesCommand = new RelayCommand(x => YesClicked());
      NoCommand = new RelayCommand(x => NoClicked());
      CancelCommand = new RelayCommand(x => CancelClicked());
    }

    /// <summary>
    /// Cancel and No both set the window result to false, so callers must read this view model's
    /// DialogResult to tell them apart.
    /// </summary>
    private void CancelClicked() {
      // Logs, then throws, if no window was attached.
      if (DialogWindow == null) {
        Log.Error($"{_logGenerator?.LogHeader}::: MessageDialogViewModel CancelCLicked DialogWindow is null");
        throw new NullReferenceException("DialogWindow is null");
      }

      DialogResult = DorriliaDlgResult.Cancel;
      DialogWindow.DialogResult = false;
    }

    private void NoClicked() {
      if (DialogWindow == null) {
        Log.Error($"{_logGenerator?.LogHeader}::: MessageDialogViewModel NoClicked DialogWindow is null");
        throw new NullReferenceException("DialogWindow is null");
      }

      DialogResult = DorriliaDlgResult.No;
      DialogWindow.DialogResult = false;
    }

    private void YesClicked() {
      if (DialogWindow == null) {
        Log.Error($"{_logGenerator?.LogHeader}::: MessageDialogViewModel YesClicked DialogWindow is null");
        throw new NullReferenceException("DialogWindow is null");
      }

      DialogResult = DorriliaDlgResult.Yes;
      DialogWindow.DialogResult = true;
    }

  }
}
