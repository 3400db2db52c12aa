/*
 * Serves as the ExcelDna ribbon callback target: Excel calls its public methods to run button
 * actions and to ask each control for its image, label, tips, and enabled, visible and pressed
 * state. Most button handlers first refuse to act while a cell is being edited or while the store
 * disables ribbon actions. They then dispatch actions to the shared Store singleton or open modal
 * wizards. Apply takes a RibbonModel, keeps it in _model, runs InnerApply to open or close the
 * dialogs the model flags, and invalidates the ribbon so Excel re-queries every getter. The
 * getters that read _model rely on Apply having run at least once. Several dialogs run on their
 * own STA threads, and _lock serializes their creation.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Authentication;
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Classes;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.Import.ProgressBar;
using Dorrilia.Addins.Excel.Import.Utils.Grid;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Listeners;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Addins.Excel.Properties;
using Dorrilia.Addins.Excel.Ribbon.About;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.ViewModels;
using Dorrilia.Addins.Excel.Views;
using Dorrilia.Addins.UI;
using Dorrilia.Addins.UI.Connection.Dialogs;
using Dorrilia.Addins.UI.Connection.Wizard;
using Dorrilia.Addins.UI.Ribbon.About;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Quatavio.Service.Client;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using log4net;
using Ninject;
using MSExcel = Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Ribbon
{
  /// <summary>
  /// Exposed to COM so the ribbon can invoke the public callbacks by name.
  /// </summary>
  [ComVisible(true)]
  public class BaseRibbon
  {
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Handle received in Ribbon_Load; it stays null until then, which is why every Invalidate call
    /// uses the null-conditional operator.
    /// </summary>
    private IRibbonUI _ribbonUi;
    /// <summary>
    /// Latest model passed to Apply. The getters, the dialog logic and the dialog thread lambdas
    /// all read it, so it must be set before any of them run.
    /// </summary>
    private RibbonModel _model;
    /// <summary>
    /// Non-null only while the non-SSO login dialog is open; this stops InnerApply from opening a
    /// second one.
    /// </summary>
    private AuthenticationView _authenticationView;
    private WizardView _connectionWizard;
    private AboutView _aboutView;
    private ProgressBarView _progressBarView;
    /// <summary>
    /// Thread that hosts the progress bar dialog. It is kept so that a new thread is started only
    /// when none is alive.
    /// </summary>
    private Thread _progressBarThread;
    private ConflictView _conflictView;
    private PivotWarningView _pivotWarningView;
    private MetadataStaleWarningView _metadataStaleWarningView;
    /// <summary>
    /// Held by the conflict, metadata-stale and progress bar threads for the whole time their
    /// dialog is shown. A second such thread therefore waits until the first dialog closes, then
    /// re-checks its own flag.
    /// </summary>
    private readonly object _lock = new object();

    /// <summary>
    /// Ribbon load callback. It aligns resource lookups with the default UI culture and keeps the
    /// ribbon handle for later invalidation.
    /// </summary>
    public void Ribbon_Load(IRibbonUI ribbonUi)
    {
      Resources.Culture = CultureInfo.DefaultThreadCurrentUICulture;
      _ribbonUi = ribbonUi;
    }

    /// <summary>
    /// Opens the same help page as OnHelp.
    /// </summary>
    public void OnObsaza(IRibbonControl control)
    {
      OpenUrl("https://help.vendor.example/help/default.htm#cshid=1774");
    }

    public void OnHelp(IRibbonControl control)
    {
      OpenUrl("https://help.vendor.example/help/default.htm#cshid=1774");
    }

    /// <summary>
    /// Opens a new mail with a fixed subject and the diagnostic body through a mailto link; the
    /// body is inserted without escaping, before OpenUrl parses the link.
    /// </summary>
    public void OnSupport(IRibbonControl control)
    {
      string body = BuildEmailBody();
      OpenUrl(string.Format("mailto: support@vendor.example?subject=Excel%20Add%20in:&body={0}", body));
    }

    /// <summary>
    /// Reads the version through the Excel COM object. Any failure yields "unknown", so the email
    /// body can still be built.
    /// </summary>
    public string GetExcelVersion()
    {
      string excelVer;
      try
      {
        var app = (MSExcel.Application)ExcelDnaUtil.Application;
        excelVer = app.Version;
      }
      catch
      {
        excelVer = "unknown";
      }

      return excelVer;
    }

    public void OnFeedback(IRibbonControl control)
    {
      string body = BuildEmailBody();
      OpenUrl(string.Format("mailto: feedback@vendor.example?subject=Excel%20Add%20in:&body={0}", body));
    }

    /// <summary>
    /// Builds the diagnostic text for the support and feedback mails. Any exception yields an empty
    /// body, so the mail still opens; for example, if _model is still null, reading SessionId
    /// throws and the result is "".
    /// </summary>
    private string BuildEmailBody()
    {
      string email;
      try
      {
        string osString = Environment.OSVersion.ToString();
        string excelVersionString = GetExcelVersion();
        string sessionId = _model.SessionId;
        var body = new StringBuilder();
        body.AppendLine("The details below have been included to help us better understand your feedback/support, please remove it if you are not happy to share this information.");
        body.AppendLine(string.Empty);
        body.AppendLine(string.Format("Windows Version:  {0}", osString));
        body.AppendLine(string.Format("Excel Version:  {0}", excelVersionString));
        body.AppendLine(string.Format("Add In Version:  {0}", VersioningHelper.Instance.FullVersion));
        body.AppendLine(string.Format("Session ID:  {0}", sessionId));
        email = body.ToString();
      }
      catch
      {
        email = string.Empty;
      }

      return email;
    }

    /// <summary>
    /// Workbook activation handler: asks the store to reload metadata and connections from the
    /// cache.
    /// </summary>
    public void Application_WorkbookActivate(MSExcel.Workbook workbook)
    {
      Store.Instance.Dispatch(
        SwitchWorkbook.ReloadMetadataAndConnectionsFromCache());
    }

    /// <summary>
    /// Creates the developer tools window and shows it through that window's own dispatcher.
    /// </summary>
    public async Task OnShowDevTools(IRibbonControl control)
    {
      var devTools = new DevTools();
      var completion = new TaskCompletionSource<bool?>();
      await devTools.Dispatcher.BeginInvoke((Action)(() =>
      {
        devTools.Show();
      }));
      await completion.Task;
    }

    /// <summary>
    /// Pivot and Filter flow: check the edit and ribbon guards, require a selected connection, give
    /// this run a fresh cancellation source, check module access, and show the wizard modally. The
    /// result is dispatched only when the user confirms.
    /// </summary>
    public void OnPivotAndFilterClicked(IRibbonControl control)
    {
      if (IsEditing() ||
          !Store.Instance.GetState().Ui.RibbonActionEnabled)
      {
        return;
      }

      ConnectionModel connection = Store.Instance.GetState().Connection.GetSelectedConnection();

      if (connection == null)
      {
        return;
      }

      var appState = Store.Instance.GetState();
      // Replaces the cancellation source in the wizard state, so API calls started by this run can
      // be cancelled through the new token.
      appState.Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

      ModuleActions.CheckModuleAccess(connection);

      // Access is refused when the store's module permission flag is false once the access check
      // above has run.
      if (!Store.Instance.GetState().Connection.ModulePermission)
      {
        DorriliaMessageBox.Show(null, "Permission denied");
        return;
      }

      PivotAndFilterViewModel vm;
      PivotAndFilterWizardView view;

      // Saved so that the finally block restores it on every exit: cancel, confirm, or
      // LineItemCountException.
      Cursor oldCursor = Mouse.OverrideCursor;
      try
      {
        // Both the WPF and the Excel wait cursors show while the view model is built. View_Loaded
        // switches to the arrow as soon as the wizard appears.
        Mouse.OverrideCursor = Cursors.Wait;

        using (new ExcelAutoWaitCursor())
        {
          SynchronizeActions.UpdateOldTimeDimensions(connection);

          vm = new PivotAndFilterViewModel(connection);
          // The shared wizard instance receives the new view model as its data context on each
          // open.
          view = PivotAndFilterWizardView.Instance;
          view.DataContext = vm;
          view.Loaded += View_Loaded;
        }

        // ShowDialog returns null or false on cancel; both leave without dispatching, and the
        // finally block still restores the cursor.
        bool? result = view.ShowDialog();
        if (!result.HasValue || !result.Value)
        {
          return;
        }
      }
      catch (LineItemCountException ex)
      {
        Log.Error($"Pivot and Filter Access: {ex.Message}");
        DorriliaMessageBox.Show(null, "Permission denied");
        return;
      }
      finally
      {
        Mouse.OverrideCursor = oldCursor;
      }

      // Reached only after the user confirms, so vm is always assigned here. The connection id is
      // passed, whereas OnShowConnect passes null for a brand new connection.
      Store.Instance.Dispatch(
        WizardActions.ConnectionWizardFinished(vm, connection.Id));
    }
    /// <summary>
    /// Runs once the wizard is loaded, so the wait cursor set earlier does not stay over the open
    /// dialog.
    /// </summary>
    private void View_Loaded(object sender, RoutedEventArgs e)
    {
      Mouse.OverrideCursor = Cursors.Arrow;
    }
    public void OnShowHidden(IRibbonControl control)
    {
      SheetManager.ShowHiddenSheets();
    }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string OnShowUri(IRibbonControl control)
    {
      return string.Empty;
    }

    /// <summary>
    /// Makes sure a workbook exists before the login flow starts.
    /// </summary>
    public void OnShowLogin(IRibbonControl control)
    {
      var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;

      CreateMissingDefaultWorkbook(excelApp);

      Store.Instance.Dispatch(AuthenticationActions.ShowAuthenticate());
    }

    public void OnShowLogout(IRibbonControl control)
    {
      Store.Instance.Dispatch(AuthenticationActions.Disconnect());
    }

    /// <summary>
    /// Uses the same guard as the other ribbon actions, then gives the synchronize run a fresh
    /// cancellation source before starting it.
    /// </summary>
    public void LaunchSynchronize()
    {
      if (IsEditing() ||
          !Store.Instance.GetState().Ui.RibbonActionEnabled)
      {
        return;
      }

      var appState = Store.Instance.GetState();
      appState.Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

      SynchronizeActions.Synchronize(false);
    }

    /// <summary>
    /// Same as LaunchSynchronize, but runs SynchronizeAll.
    /// </summary>
    public void LaunchSynchronizeAll()
    {
      if (IsEditing() ||
          !Store.Instance.GetState().Ui.RibbonActionEnabled)
      {
        return;
      }

      var appState = Store.Instance.GetState();
      appState.Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

      SynchronizeActions.SynchronizeAll();
    }

    public void OnShowAbout(IRibbonControl control)
    {
      Store.Instance.Dispatch(AboutActions.ShowAbout());
    }

    /// <summary>
    /// Treats the active sheet as holding data unless its used range is missing, or is a single
    /// cell with no value. For example, an empty sheet whose used range is only A1, with nothing in
    /// it, returns false; a single value in A1 returns true.
    /// </summary>
    public static bool DoesWorksheetHaveExisatingData()
    {
      var app = (MSExcel.Application)ExcelDnaUtil.Application;
      MSExcel.Range usedRange = ((MSExcel.Worksheet)app.ActiveSheet).UsedRange;
      if (usedRange == null)
      {
        return false;
      }

      if (usedRange.Count == 1 && usedRange.Value == null)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// New connection flow: check the guards, make sure a workbook exists, warn about overwriting,
    /// reset cancellation, run the connection wizard from the sheet's starting cell, and dispatch
    /// on confirmation.
    /// </summary>
    public void OnShowConnect(IRibbonControl control)
    {
      if (IsEditing() ||
          !Store.Instance.GetState().Ui.RibbonActionEnabled)
      {
        return;
      }

      var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;

      CreateMissingDefaultWorkbook(excelApp);

      if (DoesWorksheetHaveExisatingData())
      {
        var answer = DorriliaMessageBox.Show(null, "Warning", "The current worksheet may contain data. Creating a connection to Dorrilia using this worksheet may result in existing data being overridden.", global::Dorrilia.Plugins.Excel.GUI.ViewModels.MessageBoxButton.OKCancel);
        // Cancelling here leaves before the token is replaced or the wizard is opened.
        if (answer == System.Windows.Forms.DialogResult.Cancel)
        {
          return;
        }
      }

      var appState = Store.Instance.GetState();
      appState.Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

      // The wizard starts from the cell SheetManager reports as the starting point on the active
      // sheet.
      var vm = new ConnectionWizardViewModel(SheetManager.StartingCell());
      var view = ConnectionWizardView.Instance;
      view.DataContext = vm;

      bool? result = view.ShowDialog();
      if (result.HasValue && result.Value)
      {
        Store.Instance.Dispatch(
          WizardActions.ConnectionWizardFinished(vm, null));
      }
    }

    /// <summary>
    /// Adds a blank workbook when none is open; Missing.Value lets Excel use its default for the
    /// optional template argument.
    /// </summary>
    private void CreateMissingDefaultWorkbook(MSExcel.Application excelApp)
    {
      if (excelApp.Workbooks.Count == 0)
        excelApp.Workbooks.Add(Missing.Value);
    }

    /// <summary>
    /// Creates a sheet in the active workbook, tries once more if the first call returns null, then
    /// runs the normal connect flow. The edit and ribbon guards in that flow apply only after the
    /// sheet has been created.
    /// </summary>
    public void OnShowConnectOnNewSheet(IRibbonControl control)
    {
      var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;
      if (SheetManager.CreateSheet(excelApp.ActiveWorkbook) == null)
      {
        SheetManager.CreateSheet(excelApp.ActiveWorkbook);
      }

      OnShowConnect(control);
    }

    public bool LaunchSynchronizeWithFormula()
    {
      return _model.SynchronizeWithFormula;
    }

    /// <summary>
    /// Toggle callback. The "formula" id only dispatches. The "format" id dispatches, then persists
    /// the selected connection under the active sheet's name when both exist. Other ids do nothing.
    /// </summary>
    public void OnPressed(IRibbonControl control, bool pressed)
    {
      switch (control.Id)
      {
        case "formula":
          Store.Instance.Dispatch(ToggleFormulaActions.EnableFormula());
          break;
        case "format":
          Store.Instance.Dispatch(ToggleFormatsActions.EnabledFormat());
          var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;
          var worksheet = (MSExcel.Worksheet)excelApp.ActiveSheet;

          ConnectionModel connection = Store.Instance.GetState().Connection.GetSelectedConnection();

          if (worksheet != null && connection != null)
          {
            Store.Instance.Dispatch(ConnectionActions.PersistConnection(connection, worksheet.Name));
          }
          break;
      }
    }

    /// <summary>
    /// Pressed state comes straight from the model; unknown ids report false.
    /// </summary>
    public bool GetPressed(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "formula":
          return _model.SynchronizeWithFormula;
        case "format":
          return _model.SynchronizeWithFormat;
        default:
          return false;
      }
    }

    /// <summary>
    /// Invoke blocks the caller until the navigation action has been dispatched on the given
    /// dispatcher's thread.
    /// </summary>
    public void ShowPivot(ConnectionModel connection, Dispatcher dispatcher)
    {
      dispatcher.Invoke(() =>
      {
        Store.Instance.Dispatch(
          NavigationActions.ShowConnectionWizard(connection, null, WizardPage.PivotFilter));
      });
    }

    /// <summary>
    /// Reads the display scale from a temporary HwndSource; M11 is the horizontal device scale, and
    /// the source is disposed right after.
    /// </summary>
    public Bitmap GetImage(IRibbonControl control)
    {
      Matrix m;
      using (var source = new HwndSource(new HwndSourceParameters()))
        m = source.CompositionTarget.TransformToDevice;

      // For example, 96 DPI gives 1.0 and the 32 set; 120 DPI gives 1.25 and 144 DPI gives 1.5,
      // both the 48 set; 192 DPI gives 2.0 and the 64 set; anything above 2 gives the 128 set.
      double dpiXScale = m.M11;
      if (dpiXScale <= 1)
        return GetImage32(control.Id);
      else if (dpiXScale <= 1.5)
        return GetImage48(control.Id);
      else if (dpiXScale <= 2)
        return GetImage64(control.Id);
      else
        return GetImage128(control.Id);
    }

    /// <summary>
    /// 32-size images by control id. Some ids use the same single-size asset in all four tables.
    /// Unknown ids get null.
    /// </summary>
    private Bitmap GetImage32(string controlId)
    {
      switch (controlId)
      {
        case "login":
          return Resources.Login_32;
        case "logged":
          return Resources.LoggedIn_32;
        case "connectcreate":
        case "connectCreateInNewSheet":
          return Resources.Connect_Enabled_32;
        case "pivotAndFilterBtn":
          return Resources.Pivot_32;
        case "refresh":
          return Resources.Refresh_32;
        case "synchronize":
          return Resources.synchronize;
        case "details":
          return Resources.details_32;
        case "help":
          return Resources.Help_32;
        case "obsaza":
          return Resources.obsaza_16;
        case "support":
          return Resources.support_16;
        case "feedback":
          return Resources.Email_16;
        case "guru":
          return Resources.talk2guru_16;
        case "about":
          return Resources.About_16;
        case "upgrade":
          return Resources.upgrade_16;
        default:
          return null;
      }
    }

    /// <summary>
    /// 48-size table: sized assets where the switch names them, and the same shared assets for the
    /// remaining ids.
    /// </summary>
    private Bitmap GetImage48(string controlId)
    {
      switch (controlId)
      {
        case "login":
          return Resources.Login_48;
        case "logged":
          return Resources.LoggedIn_48;
        case "connectcreate":
        case "connectCreateInNewSheet":
          return Resources.Connect_Enabled_48;
        case "pivotAndFilterBtn":
          return Resources.Pivot_48;
        case "refresh":
          return Resources.Refresh_48;
        case "synchronize":
          return Resources.synchronize;
        case "details":
          return Resources.details_32;
        case "help":
          return Resources.Help_48;
        case "obsaza":
          return Resources.obsaza_16;
        case "support":
          return Resources.support_16;
        case "feedback":
          return Resources.Email_24;
        case "guru":
          return Resources.talk2guru_16;
        case "about":
          return Resources.About_24;
        case "upgrade":
          return Resources.upgrade_16;
        default:
          return null;
      }
    }

    /// <summary>
    /// 64-size table, following the same id mapping as the other tables.
    /// </summary>
    private Bitmap GetImage64(string controlId)
    {
      switch (controlId)
      {
        case "login":
          return Resources.Login_64;
        case "logged":
          return Resources.LoggedIn_64;
        case "connectcreate":
        case "connectCreateInNewSheet":
          return Resources.Connect_Enabled_64;
        case "pivotAndFilterBtn":
          return Resources.Pivot_64;
        case "refresh":
          return Resources.Refresh_64;
        case "synchronize":
          return Resources.synchronize;
        case "details":
          return Resources.details_32;
        case "help":
          return Resources.Help_64;
        case "obsaza":
          return Resources.obsaza_16;
        case "support":
          return Resources.support_16;
        case "feedback":
          return Resources.Email_32;
        case "guru":
          return Resources.talk2guru_16;
        case "about":
          return Resources.About_32;
        case "upgrade":
          return Resources.upgrade_16;
        default:
          return null;
      }
    }

    /// <summary>
    /// 128-size table, following the same id mapping as the other tables.
    /// </summary>
    private Bitmap GetImage128(string controlId)
    {
      switch (controlId)
      {
        case "login":
          return Resources.Login_128;
        case "logged":
          return Resources.LoggedIn_128;
        case "connectcreate":
        case "connectCreateInNewSheet":
          return Resources.Connect_Enabled_128;
        case "pivotAndFilterBtn":
          return Resources.Pivot_128;
        case "refresh":
          return Resources.Refresh_128;
        case "synchronize":
          return Resources.synchronize;
        case "details":
          return Resources.details_32;
        case "help":
          return Resources.Help_128;
        case "obsaza":
          return Resources.obsaza_16;
        case "support":
          return Resources.support_16;
        case "feedback":
          return Resources.Email_64;
        case "guru":
          return Resources.talk2guru_16;
        case "about":
          return Resources.About_64;
        case "upgrade":
          return Resources.upgrade_16;
        default:
          return null;
      }
    }

    /// <summary>
    /// The doubled ampersand displays as a single ampersand, since the ribbon treats one ampersand
    /// as an accelerator marker. The logged-in label appends the current user from the model.
    /// </summary>
    public string GetLabel(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "connectcreate":
        case "connectCreateInNewSheet":
          return "New";
        case "help":
          return "Help";
        case "logged":
          return "Log Out " + _model.User;
        case "pivotAndFilterBtn":
        case "pivot":
          return "Pivot && Filter";
        default:
          return null;
      }
    }

    /// <summary>
    /// Long tooltips by control id; unknown ids get an empty string.
    /// </summary>
    public string GetSuperTip(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "login":
          return "Log in to your Dorrilia account";
        case "logged":
          return "Log out of your Dorrilia account";
        case "connectcreate":
        case "connectCreateInNewSheet":
          return "Work with Dorrilia data inside Excel by creating a connection to a module";
        case "pivotAndFilterBtn":
        case "pivot":
          return "Refine the selected connection by reorienting the available module lists and selecting / deselecting the available list and line items";
        case "refresh":
        case "buttonRefresh1":
          return "Update the cell data for the selected connection";
        case "buttonRefresh2":
          return "Update the cell data for all connections in the current workbook";
        case "format":
          return "When selected, the cell formatting defined in Excel will be maintained during a refresh of the Dorrilia cell data";
        case "help":
        case "obsaza":
          return "Get help using the Excel Add-in from Obsaza";
        case "support":
          return "Send an email to support regarding an issue with the Excel Add-in";
        case "feedback":
          return "Send an email with your feedback to the Excel Add-in product team";
        case "about":
          return "Information about the Excel Add-in";
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Short tooltip titles by control id; unknown ids get an empty string.
    /// </summary>
    public string GetScreenTip(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "login":
          return "Login";
        case "logged":
          return "Log Out";
        case "connectcreate":
        case "connectCreateInNewSheet":
          return "New Connection";
        case "pivotAndFilterBtn":
        case "pivot":
          return "Pivot && Filter";
        case "refresh":
        case "buttonRefresh1":
          return "Refresh";
        case "buttonRefresh2":
          return "Refresh All";
        case "format":
          return "Keep Excel Formatting";
        case "help":
          return "Help";
        case "obsaza":
          return "Obsaza";
        case "support":
          return "Support";
        case "feedback":
          return "Feedback";
        case "about":
          return "About";
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Connect buttons need both enabled and logged in. Pivot and Filter additionally needs
    /// connection editing and synchronizing enabled. Menus need only enabled. Refresh, synchronize
    /// and the toggles need enabled and synchronizing. Any unlisted id is enabled.
    /// </summary>
    public bool GetEnabled(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "connectcreate":
        case "connectCreateInNewSheet":
          return (_model.Enabled && _model.Logged);
        case "pivotAndFilterBtn":
          return (_model.Enabled && _model.ConnectEditEnabled
                  && _model.Logged && _model.SynchronizeEnabled);
        case "menu_edit":
        case "logged":
        case "menu":
          return _model.Enabled;
        case "refresh":
        case "buttonRefresh1":
        case "buttonRefresh2":
        case "synchronize":
        case "buttonSync1":
        case "buttonSync2":
        case "format":
        case "formula":
          return _model.Enabled && _model.SynchronizeEnabled;
        default:
          return true;
      }
    }

    /// <summary>
    /// The two connect buttons are mutually exclusive on whether a connection is selected, as are
    /// login and logged on the model's logged-in flag. Every other id, DevGroup included, is
    /// hidden.
    /// </summary>
    public bool GetVisibility(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "connectcreate":
          return string.IsNullOrEmpty(Store.Instance.GetState().Connection.SelectedConnection);
        case "connectCreateInNewSheet":
          return !string.IsNullOrEmpty(Store.Instance.GetState().Connection.SelectedConnection);
        case "logged":
          return _model.Logged;
        case "login":
          return !_model.Logged;
        case "DevGroup":
          return false;
        default:
          return false;
      }
    }

    /// <summary>
    /// The model is stored before InnerApply so the dialog logic reads it. Because InnerApply is
    /// async void, Invalidate can run while a dialog opened there is still showing.
    /// </summary>
    private void Apply(RibbonModel model)
    {
      _model = model;

      InnerApply();

      _ribbonUi?.Invalidate();
    }

    /// <summary>
    /// Closes both wizards, then on the task pane's UI dispatcher cancels any synchronize, ends it
    /// and disconnects, in that order.
    /// </summary>
    public static void HandleExpiredToken()
    {
      PivotAndFilterWizardView.CloseIfOpen();
      ConnectionWizardView.CloseIfOpen();

      TaskPane.TaskPaneManager
        .UICurrentDispatcher.Invoke(() =>
        {
          Store.Instance.Dispatch(SynchronizeActions.SynchronizeCancel());
          Store.Instance.Dispatch(SynchronizeActions.SynchronizeEnd());
          Store.Instance.Dispatch(AuthenticationActions.Disconnect());
        });
    }

    /// <summary>
    /// Each block compares a model flag with whether its dialog exists: it opens the dialog when
    /// flagged and absent, and closes it when unflagged. Blocks that await a modal dialog hold back
    /// the later blocks until that dialog closes.
    /// </summary>
    private async void InnerApply()
    {
      // SSO login runs only when an SSO path format is configured; otherwise the WPF login dialog
      // branch below handles authentication.
      if (_model.ShowAuthentication
          && !string.IsNullOrWhiteSpace(AddinSettings.Default.SSO_AUTHENTICATION_PATH_FORMAT))
      {
        using (new ExcelAutoWaitCursor())
        {
          var quatavioClient = Store.NinjectKernel.Get<AuthenticatingQuatavioServiceClient>();

          // A temporary file carries the token back from the external login program. The finally
          // block deletes it whether or not reading succeeds.
          var tempOut = Path.GetTempFileName();
          global::Dorrilia.Authentication.TokenModel.ClientToken clientToken = null;

          try
          {
            string path = string.Format(
              AddinSettings.Default.SSO_AUTHENTICATION_PATH_FORMAT,
              AddinSettings.Default.SSO_AUTHENTICATION_FRIENDLY_NAME);
            string authEndpoint =
              AddinSettings.Default.AUTHENTICATION_API_SERVER
              + "/cas/authenticate";

            string loginCheck = AddinSettings.Default.SSO_CONFIRMATION_PATH;

            var start = new ProcessStartInfo();
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.FileName = "SSOLoginApplication.exe";
            // Four quoted arguments: output file, SSO path, authentication endpoint and
            // confirmation path. WaitForExit blocks this thread until the login program exits, and
            // is skipped if Start returns null.
            start.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", tempOut, path, authEndpoint, loginCheck);
            Process.Start(start)?.WaitForExit();

            // Any exception in this block only traces its message, leaving clientToken null, so
            // the hide-only branch runs.
            clientToken = global::Dorrilia.Authentication.TokenSerialiser.ReadToken(tempOut);
          }
          catch (Exception x)
          {
            Trace.WriteLine(x.Message);
          }
          finally
          {
            File.Delete(tempOut);
          }
          
          if (clientToken != null)
          {
            // Set TLS 1.1 and TLS 1.2 as default
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12;

            // The token and the server id cookie are set before GetUser, so the user lookup is
            // made with the new credentials.
            Store.NinjectKernel.Get<IQuatavioServiceClient>().SetAuthentication(clientToken.Token);
            Store.NinjectKernel.Get<IQuatavioServiceClient>().AddCookie("AP_CUST_ID",
              clientToken.ServerId);

            var userResponse = Store.NinjectKernel.Get<IQuatavioServiceClient>().GetUser();
            // The login dialog is hidden whether or not the user lookup succeeds.
            Store.Instance.Dispatch(AuthenticationActions.HideAuthenticate());
            if (userResponse.Status == ClientStatus.Success)
            {
              // Declared as null first so the lambda can refer to itself and unsubscribe; expiry
              // is therefore handled once per login.
              Action onAuthExpired = null;
              onAuthExpired = () =>
              {
                quatavioClient.AuthenticationExpired -= onAuthExpired;
                HandleExpiredToken();
              };

              quatavioClient.AuthenticationExpired += onAuthExpired;

              var loginSuccess = new Authentication.Login.LoginActionSuccess(
                clientToken.Token,
                clientToken.RefreshToken,
                string.Empty,
                userResponse.Item.UserId,
                userResponse.Item.FirstName,
                userResponse.Item.LastName,
                clientToken.ServerId);

              Store.Instance.Dispatch(loginSuccess);
            }
            else
            {
              Store.Instance.Dispatch(AuthenticationActions.HideAuthenticate());
              Store.Instance.Dispatch(new Authentication.Login.LoginActionFailed());
            }
            // The task is already completed, so the await continues at once.
            var completion = new TaskCompletionSource<bool?>();
            completion.SetResult(clientToken != null);
            await completion.Task;
            var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;
            // Brings Excel's window to the front and activates its active window. The
            // sheet-activate handling then runs for the current sheet, and the ribbon is refreshed
            // for the logged-in state.
            var handle = (IntPtr)excelApp.Hwnd;
            NativeRibbonhelpers.SetForegroundWindow(handle);

            var window = excelApp.ActiveWindow;
            if (window != null)
            {
              window.Activate();
            }

            SheetListener.ApplicationOnSheetActivate(excelApp.ActiveSheet);
            _ribbonUi?.Invalidate();
          }
          else
          {
            Store.Instance.Dispatch(AuthenticationActions.HideAuthenticate());
          }
        }
      }
      else if (_authenticationView == null
               && _model.ShowAuthentication
               && string.IsNullOrWhiteSpace(AddinSettings.Default.SSO_AUTHENTICATION_PATH_FORMAT))
      {
        _authenticationView = new AuthenticationView();
        DialogHelper.AttachWindowToParent(_authenticationView);

        var completion = new TaskCompletionSource<bool?>();
        // Awaiting the dispatcher operation already waits until ShowDialog returns, because the
        // callback sets the completion only after the dialog closes.
        await _authenticationView.Dispatcher.BeginInvoke((Action)(() =>
        {
          completion.SetResult(_authenticationView.ShowDialog());
        }));
        await completion.Task;
      }
      else if (!_model.ShowAuthentication
               && _authenticationView != null)
      {
        // Closes on the view's own dispatcher, then clears the field so that a later flag opens a
        // fresh dialog.
        _authenticationView?.Dispatcher.Invoke(() =>
        {
          _authenticationView.Close();
        });
        _authenticationView = null;
      }

      // Connection wizard: opened and awaited like the login dialog, then closed and released when
      // the flag clears.
      if (_connectionWizard == null && _model.ShowConnectWizard)
      {
        _connectionWizard = new WizardView();
        DialogHelper.AttachWindowToParent(_connectionWizard);

        var completion = new TaskCompletionSource<bool?>();
        await _connectionWizard.Dispatcher.BeginInvoke((Action)(() =>
        {
          completion.SetResult(_connectionWizard.ShowDialog());
        }));
        await completion.Task;
      }
      else if (!_model.ShowConnectWizard)
      {
        _connectionWizard?.Close();
        _connectionWizard = null;
      }

      // About dialog: same open, await and close pattern.
      if ((_aboutView == null) && _model.ShowAboutView)
      {
        _aboutView = new AboutView();
        DialogHelper.AttachWindowToParent(_aboutView);

        var completion = new TaskCompletionSource<bool?>();
        await _aboutView.Dispatcher.BeginInvoke((Action)(() =>
        {
          completion.SetResult(_aboutView.ShowDialog());
        }));
        await completion.Task;
      }
      else if (!_model.ShowAboutView)
      {
        _aboutView?.Close();
        _aboutView = null;
      }

      // The conflict dialog gets its own STA thread, which a WPF window requires. Inside the lock,
      // the field and flag are checked again, because either may have changed before the thread
      // acquired it.
      if (_conflictView == null && _model.ShowConflictView)
      {
        var conflictThread = new Thread(() =>
        {
          lock (_lock)
          {
            if (_conflictView != null || !_model.ShowConflictView)
            {
              return;
            }

            _conflictView = new ConflictView();
            DialogHelper.AttachWindowToParent(_conflictView);

            // Invoke on this thread's own dispatcher blocks the thread, still holding the lock,
            // until the dialog closes.
            _conflictView.Dispatcher.Invoke(() =>
            {
              _conflictView.ShowDialog();
            });
          }
        });
        conflictThread.SetApartmentState(ApartmentState.STA);
        conflictThread.Name = $"Thread: {nameof(ConflictView)}";
        conflictThread.Start();
      }
      else if (!_model.ShowConflictView)
      {
        // Closing runs on the dialog's owning thread. The flag is re-read there, so a dialog that
        // has been flagged again is left open; otherwise it is closed, disposed and released.
        _conflictView?.Dispatcher.Invoke(() =>
        {
          if (_model.ShowConflictView || _conflictView == null)
          {
            return;
          }

          _conflictView?.Close();
          _conflictView?.Dispose();
          _conflictView = null;
        });
      }

      // Pivot warning: same open, await and close pattern as the About dialog.
      if (_pivotWarningView == null && _model.ShowPivotWarning)
      {
        _pivotWarningView = new PivotWarningView();
        DialogHelper.AttachWindowToParent(_pivotWarningView);

        var completion = new TaskCompletionSource<bool?>();
        await _pivotWarningView.Dispatcher.BeginInvoke((Action)(() =>
        {
          completion.SetResult(_pivotWarningView.ShowDialog());
        }));
        await completion.Task;
      }
      else if (!_model.ShowPivotWarning)
      {
        _pivotWarningView?.Close();
        _pivotWarningView = null;
      }

      // Metadata-stale warning: same dedicated STA thread and locking pattern as the conflict
      // dialog.
      if (_metadataStaleWarningView == null && _model.ShowMetadataStaleWarning)
      {
        var metadataStaleWarningThread = new Thread(() =>
        {
          lock (_lock)
          {
            if (_metadataStaleWarningView != null || !_model.ShowMetadataStaleWarning)
            {
              return;
            }

            _metadataStaleWarningView = new MetadataStaleWarningView();
            DialogHelper.AttachWindowToParent(_metadataStaleWarningView);

            _metadataStaleWarningView.Dispatcher.Invoke(() =>
            {
              _metadataStaleWarningView.ShowDialog();
            });
          }
        });
        metadataStaleWarningThread.SetApartmentState(ApartmentState.STA);
        metadataStaleWarningThread.Name = $"Thread: {nameof(MetadataStaleWarningView)}";
        metadataStaleWarningThread.Start();
      }
      else if (!_model.ShowMetadataStaleWarning)
      {
        // Re-reads the flag on the dialog's thread before closing, as the conflict close path
        // does.
        _metadataStaleWarningView?.Dispatcher.Invoke(() =>
        {
          if (_model.ShowMetadataStaleWarning || _metadataStaleWarningView == null)
          {
            return;
          }

          _metadataStaleWarningView?.Close();
          _metadataStaleWarningView = null;
        });
      }

      // A finished thread is dropped and a new one is started only when none is alive. Repeated
      // Apply calls with the flag set therefore do not start a second progress thread.
      if (_progressBarView == null && _model.ShowProgressBar)
      {
        if (_progressBarThread != null && _progressBarThread.IsAlive == false)
        {
          _progressBarThread = null;
        }

        if (_progressBarThread == null || _progressBarThread.IsAlive == false)
        {
          _progressBarThread = new Thread(() =>
          {
            lock (_lock)
            {
              if (_progressBarView != null || !_model.ShowProgressBar)
              {
                return;
              }

              // The cursor is set on the progress thread and restored in the finally block whether
              // the dialog closes normally or the thread is aborted.
              Cursor oldCursor = Mouse.OverrideCursor;

              try
              {
                Mouse.OverrideCursor = Cursors.Wait;

                // The owner is set to the process main window handle, so the progress dialog is
                // owned by the host window.
                IntPtr mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;

                _progressBarView = new ProgressBarView();
                _progressBarView.Closing += (sender, args) =>
                {
                  // this will only set the owner window focus
                  // otherwise the first attempt to refresh will have
                  // the dialog then the Cancel button active
                  // requiring two attempts to cancel a refresh
                  DialogHelper.SetForegroundWindow(new WindowInteropHelper(_progressBarView).Owner);
                };

                var wih = new WindowInteropHelper(_progressBarView) {Owner = mainWindowHandle};

                _progressBarView.Dispatcher.Invoke(() =>
                {
                  _progressBarView.ShowDialog();
                });
              }
              catch (ThreadAbortException)
              {
                // Ignored. This is thrown when the application closes while the progress
                // bar is running.
              }
              finally
              {
                Mouse.OverrideCursor = oldCursor;
              }
            }
          })
          {
            // A background thread does not keep the process alive on exit.
            IsBackground = true
          };
          _progressBarThread.SetApartmentState(ApartmentState.STA);
          _progressBarThread.Name = $"Thread: {nameof(ProgressBarView)}";
          _progressBarThread.Start();
        }
      }
      else if (_progressBarView != null)
      {
        if (!_model.ShowProgressBar)
        {
          // The flag is tested on the progress thread. If it is still cleared, the bar stays up
          // for another 1.5 seconds, blocking that thread, before it closes and the field is
          // released.
          _progressBarView?.Dispatcher.Invoke(() =>
          {
            if (_model.ShowProgressBar || _progressBarView == null)
            {
              return;
            }

            Thread.Sleep(1500);
            _progressBarView.Close();
            _progressBarView = null;
          });
        }
      }
    }

    /// <summary>
    /// Uri parses the string, so a malformed one throws here. The absolute form is handed to the
    /// shell, which opens the default browser or mail client.
    /// </summary>
    private static void OpenUrl(string url)
    {
      Process.Start(new ProcessStartInfo(new Uri(url).AbsoluteUri));
    }

    /// <summary>
    /// While a cell is in edit mode, Excel rejects the change to Interactive. The exception is
    /// caught, the user is told, and true is returned. When Interactive is already off, no probe is
    /// made and false is returned.
    /// </summary>
    private bool IsEditing()
    {
      var excelApp = (MSExcel.Application)ExcelDnaUtil.Application;

      if (excelApp.Interactive)
      {
        try
        {
          excelApp.Interactive = false;
          excelApp.Interactive = true;
        }
        catch (Exception)
        {
          DorriliaMessageBox.Show(null, "You must stop cell editing before you can perform this action.");
          return true;
        }
      }

      return false;
    }
  }
}
