/*
 * Connects the Office ribbon to one AppController held in _dorrilia. The constructor loads
 * settings, picks an English or non-English Excel connection, builds the Ninject kernels, resolves
 * two feature toggles, and creates the controller with InvalidateRibbon as its redraw callback.
 * Query callbacks (image, label, tips, enabled, visible, pressed) switch on the control id and
 * compute their answer from controller state, settings and the cached screen scale. Action
 * callbacks forward to the controller, or write a setting and save it. Redraws take effect only
 * after Ribbon_Load stores the ribbon interface, and OnBeginShutdown disposes the connection and
 * then the controller.
 */
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Serializers;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Settings;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.ExcelDna;
using Dorrilia.Spreadsheet.Excel.ExcelDna_NonEnglish;
using ExcelDna.Integration.CustomUI;
using Ninject;
using Ninject.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace UI.ExcelRibbon
{
  /// <summary>
  /// ComVisible lets Office reach the public callbacks through COM. Every public method taking an
  /// IRibbonControl has the signature of an Office ribbon callback: get-style ones return a value
  /// for one control, and On-style ones react to a click or toggle. Almost all of them dereference
  /// _dorrilia without a null check, so they rely on the constructor having finished.
  /// </summary>
  [ComVisible(true)]
  public class Ribbon : ExcelDna.Integration.CustomUI.ExcelRibbon
  {
    /// <summary>
    /// Stays null until Office calls Ribbon_Load. Until then, InvalidateRibbon has nothing to
    /// invalidate and returns quietly.
    /// </summary>
    private IRibbonUI _ribbonUi;
    /// <summary>
    /// The single controller that every callback reads from or forwards to. It is created once in
    /// the constructor and disposed in OnBeginShutdown.
    /// </summary>
    private AppController _dorrilia;
    /// <summary>
    /// Caches the device scale factor so that the window handle is created only once. Null means it
    /// has not been measured yet.
    /// </summary>
    private double? _screenDPI;
    private int i = 0;
    /// <summary>
    /// Both toggles are resolved once from the settings kernel. Callbacks read FeatureEnabled each
    /// time they run, so the toggle object's current state decides, not the state at construction.
    /// </summary>
    private WriteBackFeatureToggle _writeBackFeatureToggle;
    private MultiSheetFeatureToggle _multiSheetFeatureToggle;

    /// <summary>
    /// The redraw hook that is handed to AppController and also used for OnValueChanged. It asks
    /// Office to re-query every callback of the ribbon. The field is copied to a local before the
    /// null test, so one read decides both the test and the call.
    /// </summary>
    public void InvalidateRibbon()
    {
      IRibbonUI ribbonUi = this._ribbonUi;
      // Guards calls made before Ribbon_Load has run, such as a controller event raised during
      // start-up. Such calls are dropped rather than queued.
      if (ribbonUi == null)
        return;
      ribbonUi.Invalidate();
    }

    /// <summary>
    /// The ratio of device pixels to WPF units. Under standard WPF behaviour this is 1.0 at 96 DPI,
    /// 1.25 at 120 DPI, 1.5 at 144 DPI and 2.0 at 192 DPI. GetImage uses it to choose an icon
    /// table.
    /// </summary>
    public double ScreenDPI
    {
      get
      {
        if (!this._screenDPI.HasValue)
        {
          // A throwaway HwndSource gives access to a composition target whose TransformToDevice
          // matrix holds the scale. M11 is the horizontal factor. The using block destroys the
          // window as soon as the value has been read.
          using (HwndSource hwndSource = new HwndSource(new HwndSourceParameters()))
            this._screenDPI = new double?(hwndSource.CompositionTarget.TransformToDevice.M11);
        }
        return this._screenDPI.Value;
      }
    }

    /// <summary>
    /// Order matters here. Settings come first because they feed the settings kernel, the
    /// data-source kernel and the controller. The settings kernel must exist before the data-source
    /// kernel, which takes it as an argument. All three kernels and the Excel connection must exist
    /// before the controller is built. Only after that can the value-changed handler be attached.
    /// </summary>
    public Ribbon()
    {
      // The same log generator is passed both to the settings upgrade and to the controller, so
      // both write to one process log.
      ProcessLogGenerator logGenerator = new ProcessLogGenerator();
      // Settings are created through the upgrade path using an XML serializer, so a stored
      // configuration is loaded and upgraded before anything else reads it.
      ApplicationSettings settings = ApplicationSettings.CreateUpgradeApplicationSettings((IProxyResolverSettingsSerializer) new XmlSerializer(), logGenerator);
      // The lambda reads _dorrilia when it runs, not when it is created. The field is still null
      // here and is only assigned further down, so the kernel must not invoke this callback during
      // construction. Despite the variable name, the callback logs the user out.
      Action loginAction = (Action) (() => this._dorrilia.LogoutUser());
      // The English connection is chosen only when both Excel's culture name and the current
      // thread culture name start with "en", ignoring case. For example, "en-GB" with "en-US"
      // gives ExcelConnection.Instance. "de-DE" with "en-US", or "en-US" with "fr-FR", gives
      // NonEnglishExcelConnection.Instance. The same instance goes to the Excel kernel and to the
      // controller, and it is disposed at shutdown.
      IExcelConnection instance = ExcelConnection.Culture.Name.StartsWith("en", StringComparison.CurrentCultureIgnoreCase) && CultureInfo.CurrentCulture.Name.StartsWith("en", StringComparison.CurrentCultureIgnoreCase) ? (IExcelConnection) ExcelConnection.Instance : (IExcelConnection) NonEnglishExcelConnection.Instance;
      IKernel excelKernel = AppController.CreateDefaultExcelAccessKernel(instance);
      IKernel settingsKernel = AppController.CreateDefaultSettingsKernel(settings);
      // This kernel receives the selected data source as it stands at construction, the logout
      // callback described above, a timeout provider built on the same settings object, and the
      // settings kernel already created.
      ICDAKernel quatavioKernel = AppController.CreateDefaultQuatavioAccessKernel(settings.SelectedDataSource, loginAction, (IAuthenticationTimeoutValueProvider) new AuthenticationTimeoutValueProvider(settings), settingsKernel);
      // An alias only: the feature toggles below are resolved from the settings kernel, not from
      // the Excel or data-source kernel.
      IKernel kernel = settingsKernel;
      this._writeBackFeatureToggle = kernel.Get<WriteBackFeatureToggle>(Array.Empty<IParameter>());
      this._multiSheetFeatureToggle = kernel.Get<MultiSheetFeatureToggle>(Array.Empty<IParameter>());
      // The controller gets every piece built above, plus InvalidateRibbon as a delegate so it can
      // request a redraw itself.
      this._dorrilia = new AppController(settings, (IProcessLogGenerator) logGenerator, instance, excelKernel, quatavioKernel, settingsKernel, new Action(this.InvalidateRibbon));
      // A second route to a redraw. Any OnValueChanged raised by the controller re-queries the
      // whole ribbon, which keeps labels, images and enabled states in step with controller state.
      this._dorrilia.OnValueChanged += (OnValueChangedEvent) (sender => this._dorriliaPlugin_OnValueChanged(sender));
    }

    /// <summary>
    /// Office passes the ribbon interface here once the ribbon XML has loaded. Storing it is what
    /// makes InvalidateRibbon effective from then on.
    /// </summary>
    public void Ribbon_Load(IRibbonUI ribbonUi) => this._ribbonUi = ribbonUi;

    private void _dorriliaPlugin_OnValueChanged(object sender) => this.InvalidateRibbon();

    /// <summary>
    /// Lookup for a scale of at most 1.0. Most ids map to their 32-pixel asset. Some ids map to one
    /// fixed asset in every table (for example obsazaBtn, supportBtn, testBtn and details), so
    /// their size does not vary with DPI.
    /// </summary>
    private System.Drawing.Bitmap GetImage32(string controlId)
    {
      switch (controlId)
      {
        case "loginBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Login_32;
        case "logoutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.LoggedIn_32;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
        case "createConnectionInNewSheetBtn":
        case "createWritableConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Connect_Enabled_32;
        case "duplicateConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Clone_32;
        case "pivotAndFilterBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Pivot_32;
        case "refreshWorksheetBtn1":
          return Dorrilia.Excel.Addin.RibbonIcons.Refresh_32;
        case "showHideToolbarBtn":
          // The icon shows the action the next click performs. While ShowToolbar is false it shows
          // the "show" image, and while it is true it shows the "hide" image.
          return !this._dorrilia.ShowToolbar ? Dorrilia.Excel.Addin.RibbonIcons.ShowToolbar_32 : Dorrilia.Excel.Addin.RibbonIcons.HideToolbar_32;
        case "settingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Settings_32;
        case "changesPanelToggleBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "helpBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Help_32;
        case "obsazaBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.obsaza_16;
        case "supportBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.support_16;
        case "aboutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.about_16;
        case "updatesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.update_16;
        case "synchronize":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "details":
          return Dorrilia.Excel.Addin.RibbonIcons.details_32;
        case "guru":
          return Dorrilia.Excel.Addin.RibbonIcons.talk2guru_16;
        case "upgrade":
          return Dorrilia.Excel.Addin.RibbonIcons.upgrade_16;
        case "testBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.test_128;
        case "exportConsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportConnections_128;
        case "exportSettingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportSettings_128;
        case "timeShiftBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.timeShift_128;
        case "dataSourcesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.dataSources_128;
        case "devTrace":
          return Dorrilia.Excel.Addin.RibbonIcons.Trace_128;
        case "jira":
          return Dorrilia.Excel.Addin.RibbonIcons.Jira;
        // Any id without an entry, such as refreshWorksheetBtn2 or refreshAllWorksheetsBtn, gets
        // null. That leaves the control with no image from this callback.
        default:
          return (System.Drawing.Bitmap) null;
      }
    }

    /// <summary>
    /// Table for scales above 1.0 and up to 1.5. It follows the 32-pixel table except for its
    /// 48-pixel assets, and aboutBtn here uses the 64-pixel About image.
    /// </summary>
    private System.Drawing.Bitmap GetImage48(string controlId)
    {
      switch (controlId)
      {
        case "loginBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Login_48;
        case "logoutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.LoggedIn_48;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
        case "createConnectionInNewSheetBtn":
        case "createWritableConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Connect_Enabled_48;
        case "duplicateConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Clone_48;
        case "pivotAndFilterBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.pivot_48;
        case "refreshWorksheetBtn1":
          return Dorrilia.Excel.Addin.RibbonIcons.Refresh_48;
        case "showHideToolbarBtn":
          return !this._dorrilia.ShowToolbar ? Dorrilia.Excel.Addin.RibbonIcons.ShowToolbar_48 : Dorrilia.Excel.Addin.RibbonIcons.HideToolbar_48;
        case "settingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Settings_48;
        case "changesPanelToggleBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "helpBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Help_48;
        case "obsazaBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.obsaza_16;
        case "supportBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.support_16;
        case "aboutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.About_64;
        case "updatesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.update_16;
        case "synchronize":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "details":
          return Dorrilia.Excel.Addin.RibbonIcons.details_32;
        case "guru":
          return Dorrilia.Excel.Addin.RibbonIcons.talk2guru_16;
        case "upgrade":
          return Dorrilia.Excel.Addin.RibbonIcons.upgrade_16;
        case "testBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.test_128;
        case "timeShiftBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.timeShift_128;
        case "exportConsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportConnections_128;
        case "exportSettingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportSettings_128;
        case "dataSourcesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.dataSources_128;
        case "devTrace":
          return Dorrilia.Excel.Addin.RibbonIcons.Trace_128;
        case "jira":
          return Dorrilia.Excel.Addin.RibbonIcons.Jira;
        default:
          return (System.Drawing.Bitmap) null;
      }
    }

    /// <summary>
    /// Table for scales above 1.5 and up to 2.0. Besides the 64-pixel assets, updatesBtn switches
    /// to its 32-pixel image. Ids such as guru, upgrade and details keep the same assets as the
    /// smaller tables.
    /// </summary>
    private System.Drawing.Bitmap GetImage64(string controlId)
    {
      switch (controlId)
      {
        case "loginBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Login_64;
        case "logoutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.LoggedIn_64;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
        case "createConnectionInNewSheetBtn":
        case "createWritableConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Connect_Enabled_64;
        case "duplicateConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Clone_64;
        case "pivotAndFilterBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Pivot_64;
        case "refreshWorksheetBtn1":
          return Dorrilia.Excel.Addin.RibbonIcons.Refresh_64;
        case "showHideToolbarBtn":
          return !this._dorrilia.ShowToolbar ? Dorrilia.Excel.Addin.RibbonIcons.ShowToolbar_64 : Dorrilia.Excel.Addin.RibbonIcons.HideToolbar_64;
        case "settingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Settings_64;
        case "changesPanelToggleBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "helpBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Help_64;
        case "obsazaBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.obsaza_16;
        case "supportBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.support_16;
        case "aboutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.About_64;
        case "updatesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.update_32;
        case "synchronize":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "details":
          return Dorrilia.Excel.Addin.RibbonIcons.details_32;
        case "guru":
          return Dorrilia.Excel.Addin.RibbonIcons.talk2guru_16;
        case "testBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.test_128;
        case "timeShiftBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.timeShift_128;
        case "exportConsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportConnections_128;
        case "exportSettingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportSettings_128;
        case "dataSourcesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.dataSources_128;
        case "devTrace":
          return Dorrilia.Excel.Addin.RibbonIcons.Trace_128;
        case "jira":
          return Dorrilia.Excel.Addin.RibbonIcons.Jira;
        case "upgrade":
          return Dorrilia.Excel.Addin.RibbonIcons.upgrade_16;
        default:
          return (System.Drawing.Bitmap) null;
      }
    }

    /// <summary>
    /// Table for scales above 2.0. It uses 128-pixel assets where they exist. updatesBtn uses its
    /// 64-pixel image and aboutBtn stays at 64 pixels.
    /// </summary>
    private System.Drawing.Bitmap GetImage128(string controlId)
    {
      switch (controlId)
      {
        case "loginBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Login_128;
        case "logoutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.LoggedIn_128;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
        case "createConnectionInNewSheetBtn":
        case "createWritableConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Connect_Enabled_128;
        case "duplicateConnectionBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Clone_128;
        case "pivotAndFilterBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Pivot_128;
        case "refreshWorksheetBtn1":
          return Dorrilia.Excel.Addin.RibbonIcons.Refresh_128;
        case "showHideToolbarBtn":
          return !this._dorrilia.ShowToolbar ? Dorrilia.Excel.Addin.RibbonIcons.ShowToolbar_128 : Dorrilia.Excel.Addin.RibbonIcons.HideToolbar_128;
        case "settingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Settings_128;
        case "changesPanelToggleBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "helpBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.Help_128;
        case "obsazaBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.obsaza_16;
        case "supportBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.support_16;
        case "aboutBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.About_64;
        case "updatesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.update_64;
        case "synchronize":
          return Dorrilia.Excel.Addin.RibbonIcons.synchronize;
        case "details":
          return Dorrilia.Excel.Addin.RibbonIcons.details_32;
        case "guru":
          return Dorrilia.Excel.Addin.RibbonIcons.talk2guru_16;
        case "testBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.test_128;
        case "timeShiftBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.timeShift_128;
        case "exportConsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportConnections_128;
        case "exportSettingsBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.exportSettings_128;
        case "dataSourcesBtn":
          return Dorrilia.Excel.Addin.RibbonIcons.dataSources_128;
        case "devTrace":
          return Dorrilia.Excel.Addin.RibbonIcons.Trace_128;
        case "jira":
          return Dorrilia.Excel.Addin.RibbonIcons.Jira;
        case "upgrade":
          return Dorrilia.Excel.Addin.RibbonIcons.upgrade_16;
        default:
          return (System.Drawing.Bitmap) null;
      }
    }

    /// <summary>
    /// Picks a table by comparing the cached scale against 1.0, 1.5 and 2.0, each bound inclusive.
    /// For example, 1.0 gives GetImage32, 1.25 gives GetImage48, 1.75 gives GetImage64 and 2.5
    /// gives GetImage128. The first call also triggers the ScreenDPI measurement.
    /// </summary>
    public System.Drawing.Bitmap GetImage(IRibbonControl control)
    {
      string id = control.Id;
      if (this.ScreenDPI <= 1.0)
        return this.GetImage32(id);
      if (this.ScreenDPI <= 1.5)
        return this.GetImage48(id);
      return this.ScreenDPI <= 2.0 ? this.GetImage64(id) : this.GetImage128(id);
    }

    /// <summary>
    /// Returns the visible text for a control id, or null for ids it does not list. Most labels
    /// come from UIStrings. A few depend on controller state, so a redraw is needed for them to
    /// change.
    /// </summary>
    public string GetLabel(IRibbonControl control)
    {
      // This local is never set to true, so every branch that tests it returns its first value.
      // For example, the tab label is always Ribbon_TabName.
      bool flag = false;
      switch (control.Id)
      {
        case "dorriliaTab":
          return !flag ? UIStrings.Ribbon_TabName : UIStrings.Ribbon_TabNameDebug;
        case "usersGroup":
          return UIStrings.Ribbon_UserGrpName;
        case "loginBtn":
          return UIStrings.Ribbon_LoginBtn;
        case "logoutBtn":
          // With a signed-in user, the logout format string is filled with that user's forename.
          // Without a controller or a user, the fixed text "Log Out" is shown.
          return this._dorrilia == null || this._dorrilia.User == null ? "Log Out" : string.Format(UIStrings.Ribbon_LogoutBtn, (object) this._dorrilia.User.Forename);
        case "connectionGroup":
          return UIStrings.Ribbon_ConnectionGrpName;
        case "createConnectionBtn":
        case "createConnectionBtn1":
          return UIStrings.Ribbon_CreateConnection;
        case "createConnectionBtn2":
          return UIStrings.Ribbon_CreateConnection2;
        case "createWritableConnectionBtn":
          return UIStrings.Ribbon_CreateWritableConnection;
        case "duplicateConnectionBtn":
          return UIStrings.Ribbon_CloneConnection;
        case "pivotAndFilterBtn":
          // The null-conditional makes a missing controller or a null ActiveConnection fail the
          // ViewConnection test. Only a ViewConnection switches the label to the preview text;
          // every other case shows the pivot-and-filter text.
          return (this._dorrilia?.ActiveConnection is ViewConnection ? 1 : 0) == 0 ? UIStrings.Ribbon_PivotAndFilter : UIStrings.Ribbon_Preview;
        case "SynchronizeGroup":
          return UIStrings.Ribbon_SyncGrpName;
        case "refreshWorksheetBtn1":
          return UIStrings.Ribbon_RefreshBtn;
        case "refreshWorksheetBtn2":
          return UIStrings.Ribbon_RefreshSheetBtn;
        case "refreshAllWorksheetsBtn":
          return UIStrings.Ribbon_RefreshAllBtn;
        case "changesPanelToggleBtn":
          // Shows the action the next click performs: the "show changes" text while the panel is
          // hidden, and the "hide changes" text while it is visible.
          return !this._dorrilia.IsChangesPanelVisible() ? UIStrings.Ribbon_ShowChanges : UIStrings.Ribbon_HideChanges;
        case "PreserveGroup":
          return UIStrings.Ribbon_SettingsGrpName;
        case "preserveFormatCB":
          return UIStrings.Ribbon_KeepFormating;
        case "preserveFormulaCB":
          return UIStrings.Ribbon_KeepFormulas;
        case "insertNewMembersCB":
          return UIStrings.Ribbon_InsertNewMembersOnRefresh;
        case "showHideToolbarBtn":
          return !this._dorrilia.ShowToolbar ? UIStrings.Ribbon_ShowToolbar : UIStrings.Ribbon_HideToolbar;
        case "settingsBtn":
          return UIStrings.Ribbon_Settings;
        case "SummaryGroup":
          return UIStrings.Ribbon_MoreGrpName;
        case "helpBtn":
          return UIStrings.Ribbon_Help;
        case "obsazaBtn":
          return UIStrings.Ribbon_Obsaza;
        case "supportBtn":
          return UIStrings.Ribbon_ContactSupport;
        case "aboutBtn":
          return UIStrings.Ribbon_About;
        case "testBtn":
          return UIStrings.Ribbon_Test;
        case "exportConsBtn":
          return UIStrings.Ribbon_ExportConnections;
        case "exportSettingsBtn":
          return UIStrings.Ribbon_ExportSettings;
        case "timeShiftBtn":
          return UIStrings.Ribbon_TimeShift;
        case "updatesBtn":
          return UIStrings.Ribbon_Updates;
        case "DevGroup":
          return !flag ? "Dorrilia Support" : "Dev Tools";
        case "dataSourcesBtn":
          // The data-sources button is labelled with the currently selected data source's name, so
          // it changes after OnSetDataSource and a redraw.
          return this._dorrilia.Settings.SelectedDataSource.Name;
        case "devTrace":
          return UIStrings.Ribbon_Trace;
        case "jira":
          return "Jira Text";
        // The ten quick-swap ids map to list positions 0 to 9. The count test keeps the index in
        // range. For example, with three data sources, dataSource4 tests Count <= 3, which is
        // true, so it returns "empty" instead of indexing position 3.
        case "dataSource1":
          return this._dorrilia.Settings.DataSources.Count <= 0 ? "empty" : this._dorrilia.Settings.DataSources[0].Name;
        case "dataSource2":
          return this._dorrilia.Settings.DataSources.Count <= 1 ? "empty" : this._dorrilia.Settings.DataSources[1].Name;
        case "dataSource3":
          return this._dorrilia.Settings.DataSources.Count <= 2 ? "empty" : this._dorrilia.Settings.DataSources[2].Name;
        case "dataSource4":
          return this._dorrilia.Settings.DataSources.Count <= 3 ? "empty" : this._dorrilia.Settings.DataSources[3].Name;
        case "dataSource5":
          return this._dorrilia.Settings.DataSources.Count <= 4 ? "empty" : this._dorrilia.Settings.DataSources[4].Name;
        case "dataSource6":
          return this._dorrilia.Settings.DataSources.Count <= 5 ? "empty" : this._dorrilia.Settings.DataSources[5].Name;
        case "dataSource7":
          return this._dorrilia.Settings.DataSources.Count <= 6 ? "empty" : this._dorrilia.Settings.DataSources[6].Name;
        case "dataSource8":
          return this._dorrilia.Settings.DataSources.Count <= 7 ? "empty" : this._dorrilia.Settings.DataSources[7].Name;
        case "dataSource9":
          return this._dorrilia.Settings.DataSources.Count <= 8 ? "empty" : this._dorrilia.Settings.DataSources[8].Name;
        case "dataSource10":
          return this._dorrilia.Settings.DataSources.Count <= 9 ? "empty" : this._dorrilia.Settings.DataSources[9].Name;
        default:
          return (string) null;
      }
    }

    /// <summary>
    /// Returns the bold tooltip title, or null for ids it does not list. Unlike GetLabel, the
    /// logout entry is the fixed "Log Out" text, and the pivot entry does not depend on the
    /// connection type.
    /// </summary>
    public string GetScreenTip(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "dorriliaTab":
          return UIStrings.Ribbon_TabName;
        case "usersGroup":
          return UIStrings.Ribbon_UserGrpName;
        case "loginBtn":
          return UIStrings.Ribbon_LoginBtn;
        case "logoutBtn":
          return "Log Out";
        case "connectionGroup":
          return UIStrings.Ribbon_ConnectionGrpName;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
          return UIStrings.Ribbon_CreateConnection_ToolTipTitle;
        case "createWritableConnectionBtn":
          return UIStrings.Ribbon_CreateWritableConnection_ToolTipTitle;
        case "duplicateConnectionBtn":
          return UIStrings.Ribbon_CloneConnection_ToolTipTitle;
        case "pivotAndFilterBtn":
          return UIStrings.Ribbon_PivotAndFilter;
        case "SynchronizeGroup":
          return UIStrings.Ribbon_SyncGrpName;
        case "refreshWorksheetBtn1":
          return UIStrings.Ribbon_RefreshBtn;
        case "refreshWorksheetBtn2":
          return UIStrings.Ribbon_RefreshSheetBtn;
        case "refreshAllWorksheetsBtn":
          return UIStrings.Ribbon_RefreshAllBtn;
        case "changesPanelToggleBtn":
          return !this._dorrilia.IsChangesPanelVisible() ? UIStrings.Ribbon_ShowChanges : UIStrings.Ribbon_HideChanges;
        case "PreserveGroup":
          return UIStrings.Ribbon_SettingsGrpName;
        case "preserveFormatCB":
          return UIStrings.Ribbon_KeepFormating_ToolTipTitle;
        case "preserveFormulaCB":
          return UIStrings.Ribbon_KeepFormulas_ToolTipTitle;
        case "insertNewMembersCB":
          return UIStrings.Ribbon_InsertNewMembersOnRefresh_ToolTipTitle;
        case "showHideToolbarBtn":
          return UIStrings.Ribbon_ShowHideToolbar_ToolTipTitle;
        case "settingsBtn":
          return UIStrings.Ribbon_Settings_ToolTipTitle;
        case "SummaryGroup":
          return UIStrings.Ribbon_MoreGrpName;
        case "helpBtn":
          return UIStrings.Ribbon_Help;
        case "obsazaBtn":
          return UIStrings.Ribbon_Obsaza;
        case "supportBtn":
          return UIStrings.Ribbon_ContactSupport;
        case "aboutBtn":
          return UIStrings.Ribbon_About;
        case "testBtn":
          return UIStrings.Ribbon_Test;
        case "exportConsBtn":
          return UIStrings.Ribbon_ExportConnections;
        case "exportSettingsBtn":
          return UIStrings.Ribbon_ExportSettings;
        case "timeShiftBtn":
          return UIStrings.Ribbon_TimeShift;
        case "updatesBtn":
          return UIStrings.Ribbon_Updates;
        case "dataSourcesBtn":
          return this._dorrilia.Settings.SelectedDataSource.Name;
        case "devTrace":
          return UIStrings.Ribbon_Trace;
        // All ten quick-swap controls share one title. The data source's name appears only in the
        // supertip.
        case "dataSource10":
        case "dataSource9":
        case "dataSource8":
        case "dataSource7":
        case "dataSource6":
        case "dataSource5":
        case "dataSource4":
        case "dataSource3":
        case "dataSource2":
        case "dataSource1":
          return UIStrings.Ribbon_DataSourceQuickSwap_ToolTipTitle;
        default:
          return (string) null;
      }
    }

    /// <summary>
    /// Returns the longer tooltip body. Its flag local is also always false, so the tab and
    /// DevGroup entries return their first strings.
    /// </summary>
    public string GetSuperTip(IRibbonControl control)
    {
      bool flag = false;
      switch (control.Id)
      {
        case "dorriliaTab":
          return !flag ? UIStrings.Ribbon_TabName : UIStrings.Ribbon_TabNameDebug;
        case "usersGroup":
          return UIStrings.Ribbon_UserGrpName;
        case "loginBtn":
          return UIStrings.Ribbon_LoginBtn_ToolTip;
        case "logoutBtn":
          // Uses the tooltip string only when a controller and a user exist. Otherwise it falls
          // back to "Log Out", matching the label's fallback.
          return this._dorrilia == null || this._dorrilia.User == null ? "Log Out" : UIStrings.Ribbon_LogoutBtn_ToolTip;
        case "connectionGroup":
          return UIStrings.Ribbon_ConnectionGrpName;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
          return UIStrings.Ribbon_CreateConnection_ToolTip;
        case "createWritableConnectionBtn":
          return UIStrings.Ribbon_CreateWritableConnection_ToolTip;
        case "duplicateConnectionBtn":
          return UIStrings.Ribbon_CloneConnection_ToolTip;
        case "pivotAndFilterBtn":
          return (this._dorrilia?.ActiveConnection is ViewConnection ? 1 : 0) == 0 ? UIStrings.Ribbon_PivotAndFilter_ToolTip : UIStrings.Ribbon_Preview_ToolTip;
        case "SynchronizeGroup":
          return UIStrings.Ribbon_SyncGrpName;
        case "refreshWorksheetBtn1":
          return UIStrings.Ribbon_RefreshBtn_ToolTip;
        case "refreshWorksheetBtn2":
          return UIStrings.Ribbon_RefreshSheetBtn_ToolTip;
        case "refreshAllWorksheetsBtn":
          return UIStrings.Ribbon_RefreshAllBtn_ToolTip;
        case "changesPanelToggleBtn":
          return !this._dorrilia.IsChangesPanelVisible() ? UIStrings.Ribbon_ShowChanges_ToolTip : UIStrings.Ribbon_HideChanges_ToolTip;
        case "PreserveGroup":
          return UIStrings.Ribbon_SettingsGrpName;
        case "preserveFormatCB":
          return UIStrings.Ribbon_KeepFormating_ToolTip;
        case "preserveFormulaCB":
          return UIStrings.Ribbon_KeepFormulas_ToolTip;
        case "insertNewMembersCB":
          return UIStrings.Ribbon_InsertNewMembersOnRefresh_ToolTip;
        case "showHideToolbarBtn":
          return UIStrings.Ribbon_ShowHideToolbar_ToolTip;
        case "settingsBtn":
          return UIStrings.Ribbon_Settings_ToolTip;
        case "SummaryGroup":
          return UIStrings.Ribbon_MoreGrpName;
        case "helpBtn":
          return UIStrings.Ribbon_Help_ToolTip;
        case "obsazaBtn":
          return UIStrings.Ribbon_Obsaza_ToolTip;
        case "supportBtn":
          return UIStrings.Ribbon_ContactSupport_ToolTip;
        case "aboutBtn":
          return UIStrings.Ribbon_About_ToolTip;
        case "testBtn":
          return UIStrings.Ribbon_Test_ToolTip;
        case "exportConsBtn":
          return UIStrings.Ribbon_ExportConnections_ToolTip;
        case "exportSettingsBtn":
          return UIStrings.Ribbon_ExportSettings_ToolTip;
        case "timeShiftBtn":
          return UIStrings.Ribbon_TimeShift_ToolTip;
        case "DevGroup":
          return !flag ? "Dorrilia Support" : "Dev Tools";
        case "dataSourcesBtn":
          return UIStrings.Ribbon_DataSource_ToolTip;
        case "devTrace":
          return UIStrings.Ribbon_Trace_ToolTip;
        case "dataSource1":
          // Fills the quick-swap format with the data source's name at the same position GetLabel
          // uses. An out-of-range position gives an empty string here, while the label shows
          // "empty".
          return this._dorrilia.Settings.DataSources.Count <= 0 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[0].Name);
        case "dataSource2":
          return this._dorrilia.Settings.DataSources.Count <= 1 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[1].Name);
        case "dataSource3":
          return this._dorrilia.Settings.DataSources.Count <= 2 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[2].Name);
        case "dataSource4":
          return this._dorrilia.Settings.DataSources.Count <= 3 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[3].Name);
        case "dataSource5":
          return this._dorrilia.Settings.DataSources.Count <= 4 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[4].Name);
        case "dataSource6":
          return this._dorrilia.Settings.DataSources.Count <= 5 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[5].Name);
        case "dataSource7":
          return this._dorrilia.Settings.DataSources.Count <= 6 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[6].Name);
        case "dataSource8":
          return this._dorrilia.Settings.DataSources.Count <= 7 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[7].Name);
        case "dataSource9":
          return this._dorrilia.Settings.DataSources.Count <= 8 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[8].Name);
        case "dataSource10":
          return this._dorrilia.Settings.DataSources.Count <= 9 ? string.Empty : string.Format(UIStrings.Ribbon_DataSourceQuickSwap_ToolTip, (object) this._dorrilia.Settings.DataSources[9].Name);
        default:
          return (string) null;
      }
    }

    /// <summary>
    /// Controls that need a workbook and a user are disabled until both exist. Connection-specific
    /// buttons also need ActiveConnection, and "all" actions need at least one connection.
    /// </summary>
    public bool GetEnabled(IRibbonControl control)
    {
      switch (control.Id)
      {
        // Login is offered only while nobody is signed in and no critical-update lockdown is in
        // force.
        case "loginBtn":
          return !this._dorrilia.HasUser && !this._dorrilia.IsCriticalUpdateLockDown;
        case "logoutBtn":
          return this._dorrilia.HasUser;
        case "createConnectionBtn":
        case "createConnectionBtn1":
        case "createConnectionBtn2":
        case "createConnectionInNewSheetBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser;
        case "createWritableConnectionBtn":
          // Writable connections additionally require the write-back toggle, so with the feature
          // off this button is disabled even if it were shown.
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._writeBackFeatureToggle.FeatureEnabled;
        case "duplicateConnectionBtn":
          // Duplicating is refused for multi-sheet connections. The null test must come first,
          // because IsMultiSheet is read from ActiveConnection.
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null && !this._dorrilia.ActiveConnection.IsMultiSheet;
        case "pivotAndFilterBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null;
        case "refreshWorksheetBtn1":
        case "refreshWorksheetBtn2":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null;
        case "refreshAllWorksheetsBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ConnectionCount > 0;
        case "showHideToolbarBtn":
          return this._dorrilia.IsWorkbookAvailable;
        case "settingsBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser;
        case "changesPanelToggleBtn":
          // Enabled only for a writable active connection. GetVisibility and GetPressed repeat
          // this exact condition, so the toggle is hidden, disabled and unpressed together.
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null && this._dorrilia.ActiveConnection.IsWritable;
        case "preserveFormatCB":
        case "preserveFormulaCB":
        case "insertNewMembersCB":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser;
        case "timeShiftBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ConnectionCount > 0;
        case "helpBtn":
        case "obsazaBtn":
        case "supportBtn":
        case "aboutBtn":
          return true;
        // Any id not listed is enabled, including the help and about buttons above, which also
        // return true explicitly.
        default:
          return true;
      }
    }

    /// <summary>
    /// Unlike GetEnabled, the default here is false. Any control that asks this callback and is not
    /// listed stays hidden. The flag local is always false, so the developer-only buttons below are
    /// hidden.
    /// </summary>
    public bool GetVisibility(IRibbonControl control)
    {
      bool flag = false;
      switch (control.Id)
      {
        case "loginBtn":
          return !this._dorrilia.HasUser;
        case "logoutBtn":
          return this._dorrilia.HasUser;
        // Write-back decides which create controls appear. With the feature off, only the plain
        // createConnectionBtn shows. With it on, the menu, the split button and the writable
        // button show, and the plain button is hidden.
        case "createConnectionBtn":
          return !this._writeBackFeatureToggle.FeatureEnabled;
        case "createConnectionBtn1":
        case "createConnectionBtn2":
          return true;
        case "menuCreateConnection":
        case "createWritableConnectionBtn":
        case "splitCreateConnectionButton":
          return this._writeBackFeatureToggle.FeatureEnabled;
        case "changesPanelToggleBtn":
          return this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null && this._dorrilia.ActiveConnection.IsWritable;
        case "duplicateConnectionBtn":
          return true;
        case "pivotAndFilterBtn":
          return true;
        case "DevGroup":
          // The support/dev group and the data-source split button appear only when settings
          // report an override file in use.
          return flag || this._dorrilia.Settings.IsUsingOverrideFile;
        case "splitDataSources":
          return this._dorrilia.Settings.IsUsingOverrideFile;
        // A quick-swap control is shown only if its position exists. For example, with 4 data
        // sources, dataSource1 to dataSource4 are visible and dataSource5 to dataSource10 are
        // hidden.
        case "dataSource1":
          return this._dorrilia.Settings.DataSources.Count > 0;
        case "dataSource2":
          return this._dorrilia.Settings.DataSources.Count > 1;
        case "dataSource3":
          return this._dorrilia.Settings.DataSources.Count > 2;
        case "dataSource4":
          return this._dorrilia.Settings.DataSources.Count > 3;
        case "dataSource5":
          return this._dorrilia.Settings.DataSources.Count > 4;
        case "dataSource6":
          return this._dorrilia.Settings.DataSources.Count > 5;
        case "dataSource7":
          return this._dorrilia.Settings.DataSources.Count > 6;
        case "dataSource8":
          return this._dorrilia.Settings.DataSources.Count > 7;
        case "dataSource9":
          return this._dorrilia.Settings.DataSources.Count > 8;
        case "dataSource10":
          return this._dorrilia.Settings.DataSources.Count > 9;
        case "exportConsBtn":
        case "exportSettingsBtn":
        case "timeShiftBtn":
        case "testBtn":
        case "devTrace":
        case "jira":
          return flag;
        default:
          return false;
      }
    }

    /// <summary>
    /// Reports checkbox and toggle state. The three checkboxes mirror the default workbook
    /// settings, so their tick reflects the saved defaults, not any per-workbook value.
    /// </summary>
    public bool GetPressed(IRibbonControl control)
    {
      switch (control.Id)
      {
        case "preserveFormatCB":
          return this._dorrilia.Settings.DefaultWorkbookSettings.PreserveExcelFormatting;
        case "preserveFormulaCB":
          return this._dorrilia.Settings.DefaultWorkbookSettings.PreserveExcelFormulas;
        case "insertNewMembersCB":
          return this._dorrilia.Settings.DefaultWorkbookSettings.InsertNewMembersOnRefresh;
        case "showHideToolbarBtn":
          return this._dorrilia.ShowToolbar;
        // When the writable-connection condition fails, the case falls through to the final false,
        // so the toggle never shows as pressed for a missing or read-only connection.
        case "changesPanelToggleBtn":
          if (this._dorrilia.IsWorkbookAvailable && this._dorrilia.HasUser && this._dorrilia.ActiveConnection != null && this._dorrilia.ActiveConnection.IsWritable)
            return this._dorrilia.IsChangesPanelVisible();
          break;
      }
      return false;
    }

    /// <summary>
    /// Marks the quick-swap button whose data source is selected. It compares by Name, not by
    /// object. If two list entries share the selected name, both show as pressed.
    /// </summary>
    public bool GetDataSourcePressed(IRibbonControl control)
    {
      string id = control.Id;
      DataSources dataSources = this._dorrilia.Settings.DataSources;
      switch (id)
      {
        case "dataSource1":
          return dataSources.Count > 0 && dataSources[0].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource2":
          return dataSources.Count > 1 && dataSources[1].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource3":
          return dataSources.Count > 2 && dataSources[2].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource4":
          return dataSources.Count > 3 && dataSources[3].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource5":
          return dataSources.Count > 4 && dataSources[4].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource6":
          return dataSources.Count > 5 && dataSources[5].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource7":
          return dataSources.Count > 6 && dataSources[6].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource8":
          return dataSources.Count > 7 && dataSources[7].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource9":
          return dataSources.Count > 8 && dataSources[8].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        case "dataSource10":
          return dataSources.Count > 9 && dataSources[9].Name == this._dorrilia.Settings.SelectedDataSource.Name;
        // Ids outside dataSource1 to dataSource10 are never pressed.
        default:
          return false;
      }
    }

    /// <summary>
    /// Starts the controller's login flow. The button's enabled state depends on HasUser, so it
    /// updates only once a redraw re-queries it.
    /// </summary>
    public void OnLoginClicked(IRibbonControl control) => this._dorrilia.TryUserLogin();

    public void OnLogoutClicked(IRibbonControl control) => this._dorrilia.LogoutUser();

    /// <summary>
    /// The false argument requests a read-only connection, and the call returns without awaiting.
    /// The writable variant below passes true. Any result or failure is left to the controller.
    /// </summary>
    public void OnCreateConnectionClicked(IRibbonControl control)
    {
      this._dorrilia.CreateConnectionAsync(false);
    }

    public void OnCreateWritableConnectionClicked(IRibbonControl control)
    {
      this._dorrilia.CreateConnectionAsync(true);
    }

    public void OnDuplicateConnectionClicked(IRibbonControl control)
    {
      this._dorrilia.DuplicateConnectionAsync();
    }

    /// <summary>
    /// Always passes true, whatever the label shows. The preview and pivot cases are distinguished
    /// only by text, not by the argument.
    /// </summary>
    public void OnPivotAndFilterClicked(IRibbonControl control)
    {
      this._dorrilia.PivotAndFilterAsync(true);
    }

    public void OnRefreshWorkSheetClicked(IRibbonControl control)
    {
      this._dorrilia.RefreshWorksheetAsync();
    }

    public void OnRefreshAllWorkSheetsClicked(IRibbonControl control)
    {
      this._dorrilia.RefreshAllWorksheetsAsync();
    }

    /// <summary>
    /// The pressed state Office passes in is ignored. The controller flips the panel itself, and
    /// GetPressed later reads the real state back from IsChangesPanelVisible.
    /// </summary>
    public void OnChangesPanelToggleButtonClicked(IRibbonControl control, bool pressed)
    {
      this._dorrilia.ToggleChangesPanel();
    }

    /// <summary>
    /// Each checkbox handler writes Office's pressed value straight into the default workbook
    /// settings, then calls Save. Every click is persisted at once instead of being batched.
    /// </summary>
    public void OnPreserveFormatPressed(IRibbonControl control, bool pressed)
    {
      this._dorrilia.Settings.DefaultWorkbookSettings.PreserveExcelFormatting = pressed;
      this._dorrilia.Settings.Save();
    }

    public void OnInsertNewMembersPressed(IRibbonControl control, bool pressed)
    {
      this._dorrilia.Settings.DefaultWorkbookSettings.InsertNewMembersOnRefresh = pressed;
      this._dorrilia.Settings.Save();
    }

    public void OnPreserveFormulaPressed(IRibbonControl control, bool pressed)
    {
      this._dorrilia.Settings.DefaultWorkbookSettings.PreserveExcelFormulas = pressed;
      this._dorrilia.Settings.Save();
    }

    /// <summary>
    /// Selects the data source at the position encoded in the id, from dataSource1 at position 0 to
    /// dataSource10 at position 9. The pressed argument is ignored, so clicking the already pressed
    /// button selects the same source again. An out-of-range id changes nothing.
    /// </summary>
    public void OnSetDataSource(IRibbonControl control, bool pressed)
    {
      string id = control.Id;
      DataSources dataSources = this._dorrilia.Settings.DataSources;
      switch (id)
      {
        case "dataSource1":
          if (dataSources.Count > 0)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[0];
          break;
        case "dataSource2":
          if (dataSources.Count > 1)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[1];
          break;
        case "dataSource3":
          if (dataSources.Count > 2)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[2];
          break;
        case "dataSource4":
          if (dataSources.Count > 3)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[3];
          break;
        case "dataSource5":
          if (dataSources.Count > 4)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[4];
          break;
        case "dataSource6":
          if (dataSources.Count > 5)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[5];
          break;
        case "dataSource7":
          if (dataSources.Count > 6)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[6];
          break;
        case "dataSource8":
          if (dataSources.Count > 7)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[7];
          break;
        case "dataSource9":
          if (dataSources.Count > 8)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[8];
          break;
        case "dataSource10":
          if (dataSources.Count > 9)
            this._dorrilia.Settings.SelectedDataSource = (IDataSourceSettings) dataSources[9];
          break;
      }
    }

    /// <summary>
    /// Text form of the controller's ExcelVersion. It is used inside the support mail body.
    /// </summary>
    public string GetExcelVersion()
    {
      return this._dorrilia.ExcelVersion.ToString() ?? "unknown";
    }

    /// <summary>
    /// Builds the support mail text: the OS major version and build, the Excel and add-in versions,
    /// and the session id. Next come the active connection's version and history, then the history
    /// of every other workbook connection. Any exception during the build yields an empty string,
    /// so the support link still opens, just without diagnostics.
    /// </summary>
    private string BuildEmailBody()
    {
      try
      {
        string str1 = Environment.OSVersion.Version.Major.ToString();
        string str2 = Environment.OSVersion.Version.Build.ToString();
        string excelVersion = this.GetExcelVersion();
        string sessionId = this._dorrilia.SessionID;
        StringBuilder stringBuilder = new StringBuilder();
        // The first lines tell the user what is attached and that it may be removed. They are
        // followed by one labelled line per value and a blank separator.
        stringBuilder.AppendLine("The details below have been included to help us better understand your feedback/support, please remove it if you are not happy to share this information.");
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(string.Format("Windows Version:  {0}", (object) str1));
        stringBuilder.AppendLine(string.Format("Windows Build:  {0}", (object) str2));
        stringBuilder.AppendLine(string.Format("Excel Version:  {0}", (object) excelVersion));
        stringBuilder.AppendLine(string.Format("Add In Version:  {0}", (object) AppController.Version));
        stringBuilder.AppendLine(string.Format("Session ID:  {0}", (object) sessionId));
        stringBuilder.AppendLine("");
        // The active connection is reported first and gets a version line. Its history is printed
        // only when the list exists and is non-empty.
        if (this._dorrilia.ActiveConnection != null)
        {
          stringBuilder.AppendLine(string.Format("Current Connection Version: {0}", (object) this._dorrilia.ActiveConnection.Version));
          if (this._dorrilia.ActiveConnection.ConnectionHistory != null && this._dorrilia.ActiveConnection.ConnectionHistory.Count > 0)
          {
            stringBuilder.AppendLine(string.Format("History for connection: {0}", (object) this._dorrilia.ActiveConnection.ID));
            foreach (ConnectionHistoryEntry connection in this._dorrilia.ActiveConnection.ConnectionHistory)
              stringBuilder.AppendLine(string.Format("Connection History Entry: {0} From: {1} To: {2}", (object) connection.TimeOfEntry, (object) connection.VersionFrom, (object) connection.VersionTo));
          }
          stringBuilder.AppendLine("");
        }
        List<DorriliaConnection> allWorkBookConnections = this._dorrilia.GetAllWorkBookConnections();
        if (allWorkBookConnections != null && allWorkBookConnections.Count > 0)
        {
          foreach (DorriliaConnection dorriliaConnection in allWorkBookConnections)
          {
            // Skips the active connection by matching ID, so its history is not printed twice.
            // When there is no active connection, every workbook connection is listed.
            if (this._dorrilia.ActiveConnection == null || dorriliaConnection.ID != this._dorrilia.ActiveConnection.ID)
            {
              stringBuilder.AppendLine(string.Format("History for connection: {0}", (object) dorriliaConnection.ID));
              foreach (ConnectionHistoryEntry connectionHistoryEntry in dorriliaConnection.ConnectionHistory)
                stringBuilder.AppendLine(string.Format("Connection History Entry: {0} From: {1} To: {2}", (object) connectionHistoryEntry.TimeOfEntry, (object) connectionHistoryEntry.VersionFrom, (object) connectionHistoryEntry.VersionTo));
              stringBuilder.AppendLine("");
            }
          }
        }
        return stringBuilder.ToString();
      }
      catch
      {
        // Swallowing the error here keeps OnSupportClicked working even when connection state
        // cannot be read.
        return string.Empty;
      }
    }

    /// <summary>
    /// Flips the controller's ShowToolbar flag. The icon, label and pressed state of this button
    /// all read that flag on their next query.
    /// </summary>
    public void OnShowHideToolbarClicked(IRibbonControl control)
    {
      this._dorrilia.ShowToolbar = !this._dorrilia.ShowToolbar;
    }

    public void OnSettingsClicked(IRibbonControl control) => this._dorrilia.ShowSettingsDialog();

    /// <summary>
    /// Opens the URL held in settings via the controller, so changing the setting changes the
    /// target without touching the ribbon.
    /// </summary>
    public void OnObsazaClicked(IRibbonControl control)
    {
      this._dorrilia.OpenUrl(this._dorrilia.Settings.ObsazaURL);
    }

    public void OnSupportClicked(IRibbonControl control)
    {
      string emailBody = this.BuildEmailBody();
      // SupportMailTo is used as a format string, and the mail body replaces its {0} placeholder.
      // An empty body, produced on error, leaves the placeholder empty.
      this._dorrilia.OpenUrl(string.Format(this._dorrilia.Settings.SupportMailTo, (object) emailBody));
    }

    public void OnAboutClicked(IRibbonControl control) => this._dorrilia.ShowAboutDialog();

    /// <summary>
    /// Passes this method's name as the caller tag, the dispatcher of the thread running the
    /// callback, and true. The controller uses these for its update check.
    /// </summary>
    public void OnUpdatesClicked(IRibbonControl control)
    {
      this._dorrilia.CheckForUpdates(nameof (OnUpdatesClicked), Dispatcher.CurrentDispatcher, true);
    }

    public void OnHelpClicked(IRibbonControl control)
    {
      this._dorrilia.OpenUrl(this._dorrilia.Settings.HelpURL);
    }

    /// <summary>
    /// Returns an empty string for any control.
    /// </summary>
    public string OnShowUri(IRibbonControl control) => "";

    /// <summary>
    /// Shows a fixed message in a box with no owner window. No sheets are changed here.
    /// </summary>
    public void OnShowHiddenSheetsClicked(IRibbonControl control)
    {
      DorriliaMessageBox.Show((Window) null, "Show Hidden Sheets Clicked", false);
    }

    public void OnTestClicked(IRibbonControl control) => this._dorrilia.TestSomething();

    public void OnTimeShiftClicked(IRibbonControl control)
    {
      this._dorrilia.TimeShiftConnections();
    }

    public void OnDevTraceClicked(IRibbonControl control) => this._dorrilia.ShowDevTraceDialog();

    public void OnExportConnectionsClicked(IRibbonControl control)
    {
      this._dorrilia.ExportConnectionToFile();
    }

    public void OnExportSettingsClicked(IRibbonControl control)
    {
      this._dorrilia.ExportSettingsToFile();
    }

    public void OnDataSourcesClicked(IRibbonControl control)
    {
      this._dorrilia.ShowDataSources();
    }

    /// <summary>
    /// Lets the base class run its shutdown first, then releases the Excel connection through
    /// IDisposable, then the controller. After this, any callback that touches _dorrilia works on
    /// disposed objects.
    /// </summary>
    public override void OnBeginShutdown(ref Array custom)
    {
      base.OnBeginShutdown(ref custom);
      ((IDisposable) this._dorrilia.ExcelConnection).Dispose();
      this._dorrilia.Dispose();
    }

    /// <summary>
    /// Forwards to the controller's text generator. Its control is listed under the always-false
    /// flag in GetVisibility.
    /// </summary>
    public void OnJiraClicked(IRibbonControl control) => this._dorrilia.GenerateJiraText();
  }
}
