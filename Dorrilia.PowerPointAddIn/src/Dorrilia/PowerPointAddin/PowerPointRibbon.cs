/*
 * Acts as the COM-visible callback target for the PowerPoint add-in's custom ribbon. The
 * constructor takes the application view model from the bootstrapper, subscribes to its
 * StateChanged event and builds a table of ribbon objects keyed by control id. Office first reads
 * the ribbon XML through GetCustomUI and then passes the IRibbonUI to Ribbon_Load, which creates
 * the state manager and helper. The get-callbacks look up control.Id in that table and combine
 * each entry's flags with the current user and PowerPoint state. StateChanged and
 * ForceRefreshState call Invalidate, which makes Office query every callback again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Dorrilia.Authentication;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Office.AddIn;
using Dorrilia.Office.AddIn.Shared;
using Dorrilia.Office.BusinessLibrary;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Enums;
using Dorrilia.Plugins.Excel.GUI.ResolverModules;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.ProcessMetrics.Interfaces;
using Dorrilia.Plugins.PPTX.BindingModels;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.PowerPointAddIn.UI.Ribbon;
using Dorrilia.WPF.UI;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Ninject;

namespace Dorrilia.PowerPointAddIn
{
    [ComVisible(true)]
    public class PowerPointRibbon : DorriliaRibbon
    {
        private ApplicationViewModel _appVM;
        /// <summary>
        /// Maps control ids, as they arrive in IRibbonControl.Id, to the label, tips, image, size,
        /// flags and action that the callbacks read. An id with no entry gets each callback's own
        /// fallback value.
        /// </summary>
        private Dictionary<string, Ribbon.RibbonObject> _ribbonObjs;

        private RibbonHelper _ribbonHelper;
        private RibbonStateManager _stateManager;

        /// <summary>
        /// Holds null until Ribbon_Load stores the IRibbonUI that Office passes in.
        /// </summary>
        private IRibbonUI _ribbon { get; set; }

        private static Plugins.Logging.LoggingProxy.ILoggingProxy _log = new LoggingFactory<PowerPointRibbon>().Create();


        public PowerPointRibbon(Bootstrapper bootstrapper)
        {
            // The product type is set before BuildRibbonObjects runs, and that method reads
            // ProductHelper.ProductDetails for the tab entry.
            ProductHelper.ProductType = Office.BusinessLibrary.Data.Enums.ProductType.PowerPoint;

            _appVM = bootstrapper.GetApplicationViewModel();
            _appVM.SetKernel(bootstrapper.GetKernel());
            // The handler is subscribed before the ribbon exists, so it has to cope with
            // _stateManager and _ribbon still being null.
            _appVM.StateChanged += AppVM_StateChanged;

            BuildRibbonObjects(_appVM);
        }

        /// <summary>
        /// Both fields are null until Ribbon_Load runs, so a state change raised earlier does
        /// nothing. After loading, the state is refreshed first and the ribbon is then invalidated,
        /// so the callbacks Office makes again see the new state.
        /// </summary>
        private void AppVM_StateChanged(object sender)
        {
            if (_stateManager != null)
            {
                _stateManager.RefreshState();
            }

            if (_ribbon != null)
            {
                _ribbon.Invalidate();
            }
        }

        private void BuildRibbonObjects(ApplicationViewModel appVM)
        {
            // The logout button is created outside the initializer so that its OnGetLabel handler
            // can be attached before the button is stored under "btnLogOut".
            var logoutBtn = new Ribbon.RibbonButton(true, Ribbon.RibbonImage.LoggedIn, UIStrings.Ribbon_Logout, UIStrings.Ribbon_Logout_Tip, UIStrings.Ribbon_Logout_Super,
                EnabledFlags.HasUser, VisibleFlags.HasUser, appVM.ProcessLogOut);
            logoutBtn.OnGetLabel += LogoutBtn_OnGetLabel;
            // Each key has to match a control id in the ribbon XML. The EnabledFlags are ORed
            // together, and GetEnabled requires every one of them. For example, btnAddTable needs
            // a connection and a slide showing in the active window.
            _ribbonObjs = new Dictionary<string, Ribbon.RibbonObject>
            {
                { "tabDorriliaTab", new Ribbon.RibbonTab(UIStrings.Ribbon_TabName, UIStrings.Ribbon_DebugTabName, ProductHelper.ProductDetails.OfficeVersion) },
                { "grpConnection", new Ribbon.RibbonObject(UIStrings.Ribbon_ConnectionGroup)},

                { "spltLogIn", new Ribbon.RibbonObject(UIStrings.Ribbon_Login,  UIStrings.Ribbon_Login_Tip, UIStrings.Ribbon_Login_Super, EnabledFlags.NoUser, VisibleFlags.NoUser)},
                { "btnLogin", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.Login, UIStrings.Ribbon_Login, UIStrings.Ribbon_Login_Tip, UIStrings.Ribbon_Login_Super, EnabledFlags.NoUser, VisibleFlags.NoUser, appVM.ProcessLogin)},
                { "btnLogOut", logoutBtn},

                { "btnDataSources", new Ribbon.RibbonServerButton(true, Ribbon.RibbonImage.Settings, "Authentication Settings", UIStrings.Ribbon_DataSourcesSplit,  UIStrings.Ribbon_DataSourcesSplit_Super, appVM.ShowDataSources)},
                { "btnManageSources", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.ManageSources, UIStrings.Ribbon_ManageConnections, UIStrings.Ribbon_ManageConnections_Tip, UIStrings.Ribbon_ManageConnections_Super, EnabledFlags.HasUser, appVM.ManageConnections)},

                { "grpComponents", new Ribbon.RibbonObject(UIStrings.Ribbon_ComponentGroup)},
                { "btnAddTable", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.AddTable, UIStrings.Ribbon_AddTable, UIStrings.Ribbon_AddTable_Tip, UIStrings.Ribbon_AddTable_Super, EnabledFlags.HasConnection | EnabledFlags.HasSlide | EnabledFlags.HasActiveSlide, appVM.AddTable)},
                { "btnAddChart", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.AddChart, UIStrings.Ribbon_AddChart, UIStrings.Ribbon_AddChart_Tip, UIStrings.Ribbon_AddChart_Super, EnabledFlags.HasConnection | EnabledFlags.HasSlide | EnabledFlags.HasActiveSlide, appVM.AddChart)},
                { "btnAddTextBox", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.AddText, UIStrings.Ribbon_AddText, UIStrings.Ribbon_AddText_Tip, UIStrings.Ribbon_AddText_Super, EnabledFlags.HasConnection | EnabledFlags.HasSlide | EnabledFlags.HasActiveSlide,appVM.AddText)},
                { "btnEdit", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.EditComponent, UIStrings.Ribbon_Edit, UIStrings.Ribbon_Edit_Tip, UIStrings.Ribbon_Edit_Super, EnabledFlags.HasConnection | EnabledFlags.HasComponent | EnabledFlags.HasActiveComponent, appVM.EditComponent)},


                { "grpRefresh", new Ribbon.RibbonObject(UIStrings.Ribbon_RefreshGroup)},
                { "btnRefresh", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.Refresh, UIStrings.Ribbon_Refresh, UIStrings.Ribbon_Refresh_Tip, UIStrings.Ribbon_Refresh_Super, EnabledFlags.HasConnection | EnabledFlags.HasSlide, appVM.Refresh)},

                { "grpHelp", new Ribbon.RibbonObject(UIStrings.Ribbon_HelpGroup)},
                { "spltHelp", new Ribbon.RibbonObject(UIStrings.Ribbon_HelpSplit, UIStrings.Ribbon_HelpSplit_Tip, UIStrings.Ribbon_HelpSplit_Super)},
                { "btnHelp", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.Help, UIStrings.Ribbon_Help, UIStrings.Ribbon_Help_Tip, UIStrings.Ribbon_Help_Super, appVM.ShowHelp)},
                { "mnuHelp", new Ribbon.RibbonObject( UIStrings.Ribbon_HelpMenu)},
                { "btnObsaza", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.Obsaza, UIStrings.Ribbon_Obsaza, UIStrings.Ribbon_Obsaza_Tip, UIStrings.Ribbon_Obsaza_Super, appVM.ShowObsaza)},
                { "btnContactSupport", new Ribbon.RibbonButton(false, Ribbon.RibbonImage.Feedback, UIStrings.Ribbon_Support, UIStrings.Ribbon_Support_Tip, UIStrings.Ribbon_Support_Super, appVM.ContactSupport)},
                { "btnTalkToAGuru", new Ribbon.RibbonButton(false, Ribbon.RibbonImage.Support,  UIStrings.Ribbon_TalktoGuru,  UIStrings.Ribbon_TalktoGuru_Tip,  UIStrings.Ribbon_TalktoGuru_Super, appVM.TalktoGuru)},

                { "btnUpdates", new Ribbon.RibbonButton(false, Ribbon.RibbonImage.Update, UIStrings.Ribbon_Updates, UIStrings.Ribbon_Updates, UIStrings.Ribbon_Updates, appVM.ClickUpdates)},

                { "btnAbout", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.About, UIStrings.Ribbon_About, UIStrings.Ribbon_About_Tip , UIStrings.Ribbon_About_Super, appVM.ShowAbout)},

                { "grpDev", new Ribbon.RibbonObject(UIStrings.Ribbon_DevGroup, string.Empty, string.Empty, EnabledFlags.None, VisibleFlags.DeveloperMode)},
                { "spltDataSources", new Ribbon.RibbonObject(UIStrings.Ribbon_DataSourcesSplit, UIStrings.Ribbon_DataSourcesSplit_Tip, UIStrings.Ribbon_DataSourcesSplit_Super, EnabledFlags.None, VisibleFlags.DeveloperMode)},
                { "btnDataSourcesDebug", new Ribbon.RibbonServerButton(true, Ribbon.RibbonImage.ServerConnection, "TestSource", UIStrings.Ribbon_ChangeDataSource_Tip, UIStrings.Ribbon_ChangeDataSource_Super, appVM.ShowDataSources)},
                { "btnTest", new Ribbon.RibbonButton(true, Ribbon.RibbonImage.Help, UIStrings.Ribbon_Test, UIStrings.Ribbon_Test_Tip, UIStrings.Ribbon_Test_Super, EnabledFlags.DeveloperMode, VisibleFlags.DeveloperMode, appVM.Test)},
            };
        }

        /// <summary>
        /// Leaves the label unchanged while no user is signed in. Otherwise it formats
        /// Ribbon_Logout with the user's forename, shortened if needed.
        /// </summary>
        private void LogoutBtn_OnGetLabel(object sender, ref string label)
        {
            if (_appVM?.User == null)
            {
                return;
            }

            // A forename longer than 12 characters is cut to its first 9 characters plus "...". A
            // 14-character name therefore shows as 12 characters, while a 12-character name is
            // kept whole.
            string shrtUsrNm = _appVM.User.Forename.Length > 12 ?
                $"{_appVM.User.Forename.Substring(0, 9)}..." :
                _appVM.User.Forename;

            label = string.Format(UIStrings.Ribbon_Logout, shrtUsrNm);
        }


        public override string GetCustomUI(string ribbonID)
        {
            // The ribbonID is ignored, so the same embedded XML is returned for every ribbon
            // Office asks for. The name is matched without regard to case by GetResourceText.
            return GetResourceText("Dorrilia.PowerPointAddIn.PowerPointRibbon.xml");
        }

        #region Properties

        /// <summary>
        /// Returns true, meaning large, for unknown ids and for entries that are not buttons. A
        /// button reports the IsLarge value it was built with, which is the first constructor
        /// argument.
        /// </summary>
        public bool GetSize(IRibbonControl control)
        {
            if (!_ribbonObjs.ContainsKey(control.Id))
            {
                return true;
            }

            var item = _ribbonObjs[control.Id] as Ribbon.RibbonButton;

            if (item == null)
            {
                return true;
            }

            return item.IsLarge;
        }

        /// <summary>
        /// Returns an empty string before the table exists, but "unknown" for an id that has no
        /// entry, so an unregistered control shows that text on the ribbon.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            if (_ribbonObjs == null)
            {
                return string.Empty;
            }

            if (!_ribbonObjs.ContainsKey(control.Id))
            {
                return "unknown";
            }

            var label = _ribbonObjs[control.Id].Label;
            return label;
        }

        public string GetScreenTip(IRibbonControl control)
        {
            if (_ribbonObjs == null)
            {
                return string.Empty;
            }

            if (!_ribbonObjs.ContainsKey(control.Id))
            {
                return string.Empty;
            }

            return _ribbonObjs[control.Id].ScreenTip;
        }

        public string GetSuperTip(IRibbonControl control)
        {
            if (_ribbonObjs == null)
            {
                return string.Empty;
            }

            if (!_ribbonObjs.ContainsKey(control.Id))
            {
                return string.Empty;
            }
            return _ribbonObjs[control.Id].SuperTip;
        }


        /// <summary>
        /// Ids with no entry are ignored. For a registered button, Click is invoked only when it is
        /// not null.
        /// </summary>
        public void PerformClick(IRibbonControl control)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return;
            }

            (_ribbonObjs[control.Id] as Ribbon.RibbonButton).Click?.Invoke();
        }
        public void PerformPress(IRibbonControl control, bool pressed)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return;
            }

            (_ribbonObjs[control.Id] as Ribbon.RibbonServerCheckBox).Pressed();
        }

        /// <summary>
        /// Entries that are not buttons, such as groups and split buttons, yield a null image.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return null;
            }

            return (_ribbonObjs[control.Id] as Ribbon.RibbonButton)?.Image;
        }

        /// <summary>
        /// A control starts out enabled, and each flag set in its EnabledStates can only turn it
        /// off. The connection and style checks go through _ribbonHelper, so they depend on
        /// Ribbon_Load having run.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return false;
            }

            var o = _ribbonObjs[control.Id];

            if (o == null)
                return false;

            bool enabled = true;

            // Because this is an else-if, a control flagged with HasUser is judged only on the
            // signed-in user. NoUser is considered only when HasUser is not set or a user is
            // present.
            if ((o.EnabledStates & EnabledFlags.HasUser) == EnabledFlags.HasUser && _appVM.User == null)
            {
                enabled = false;
            }
            else if ((o.EnabledStates & EnabledFlags.NoUser) == EnabledFlags.NoUser && _appVM.User != null)
            {
                enabled = false;
            }

            if ((o.EnabledStates & EnabledFlags.HasConnection) == EnabledFlags.HasConnection)
            {
                // HasActiveConnection is consulted only inside the HasConnection check. Without
                // HasConnection, it has no effect.
                if ((o.EnabledStates & EnabledFlags.HasActiveConnection) == EnabledFlags.HasActiveConnection)
                {
                    enabled = enabled && this._ribbonHelper.ContainsActiveConnection();
                }
                else
                {
                    enabled = enabled && this._ribbonHelper.ContainsConnection();
                }
            }

            if ((o.EnabledStates & EnabledFlags.HasSlide) == EnabledFlags.HasSlide)
            {
                if ((o.EnabledStates & EnabledFlags.HasActiveSlide) == EnabledFlags.HasActiveSlide)
                {
                    // Reading the active window's slide can throw, for example when PowerPoint has
                    // no active window. Any exception here disables the control.
                    try
                    {
                        enabled = enabled && Globals.PowerPointAddin.Application.ActiveWindow.View.Slide != null;
                    }
                    catch (Exception)
                    {
                        enabled = false;
                    }

                }
                else
                {
                    // As in the active-slide branch, having no active presentation or window is
                    // treated as disabled.
                    try
                    {
                        DocumentWindow tmpWindow = Globals.PowerPointAddin.Application.ActivePresentation.Application.ActiveWindow;

                        // For btnRefresh, which has HasSlide but not HasActiveSlide, the button is
                        // enabled when the presentation in the active window has at least one
                        // slide.
                        enabled = enabled && tmpWindow.Presentation.Slides.Count > 0;
                    }
                    catch (Exception)
                    {
                        enabled = false;
                    }
                }
            }

            if ((o.EnabledStates & EnabledFlags.HasComponent) == EnabledFlags.HasComponent)
            {
                // HasComponent on its own adds no check. Only together with HasActiveComponent
                // does it require an editable type to be selected, as btnEdit does.
                if ((o.EnabledStates & EnabledFlags.HasActiveComponent) == EnabledFlags.HasActiveComponent)
                {
                    enabled = enabled && RibbonHelper.IsEditableTypeSelected();
                }
            }

            if ((o.EnabledStates & EnabledFlags.EditableStyleSelected) == EnabledFlags.EditableStyleSelected)
            {
                // The style check applies to any control whose flags include
                // EditableStyleSelected, whatever other flags it has.
                enabled = enabled && this._ribbonHelper.CanEditComponentStyle();
            }

            return enabled;
        }

        /// <summary>
        /// Returns false for unknown ids. The Hidden flag overrides every other flag, and the
        /// remaining flags can only hide the control.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return false;
            }

            var o = _ribbonObjs[control.Id];

            if ((o.VisibleStates & VisibleFlags.Hidden) == VisibleFlags.Hidden)
            {
                return false;
            }

            bool v = false;

            if ((o.VisibleStates & VisibleFlags.DeveloperMode) == VisibleFlags.DeveloperMode)
            {
                if (!v)
                {
                    return false;
                }
            }

            // These two checks make the login controls visible only while signed out and the
            // logout button visible only while signed in.
            if ((o.VisibleStates & VisibleFlags.HasUser) == VisibleFlags.HasUser)
            {
                if (_appVM.User == null)
                {
                    return false;
                }
            }

            if ((o.VisibleStates & VisibleFlags.NoUser) == VisibleFlags.NoUser)
            {
                if (_appVM.User != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only checkbox entries can report a pressed state. Every other control, and every unknown
        /// id, reports false.
        /// </summary>
        public bool GetPressed(IRibbonControl control)
        {
            if (_ribbonObjs == null || !_ribbonObjs.ContainsKey(control.Id))
            {
                return false;
            }

            Ribbon.RibbonServerCheckBox pressable = _ribbonObjs[control.Id] as Ribbon.RibbonServerCheckBox;

            return pressable != null && pressable.IsPressed;
        }
        #endregion
        /// <summary>
        /// Forwards to the IRibbonUI, which stays null until Office calls Ribbon_Load.
        /// </summary>
        public void Invalidate()
        {
            _ribbon.Invalidate();
        }

        /// <summary>
        /// The order matters: the state manager needs the IRibbonUI, and the helper needs the state
        /// manager. The state is refreshed last, once both exist.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            _ribbon = ribbonUI;
            _stateManager = new RibbonStateManager(this._ribbon);
            _ribbonHelper = new RibbonHelper(Properties.Resources.ResourceManager, this._stateManager);
            _stateManager.RefreshState();
        }

        /// <summary>
        /// Refreshes state with the true argument and then invalidates, so Office calls every
        /// get-callback again on the refreshed state.
        /// </summary>
        public void ForceRefreshState()
        {
            _stateManager.RefreshState(true);
            _ribbon.Invalidate();
        }


        private static string GetResourceText(string requiredResourceName)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // Resource names are compared without regard to case. The first matching resource that
            // reads successfully supplies the text.
            foreach (var resourceName in thisAssembly.GetManifestResourceNames().Where(resourceName => string.Compare(requiredResourceName, resourceName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                using (var resourceReader = new StreamReader(thisAssembly.GetManifestResourceStream(resourceName)))
                {
                    try
                    {
                        return resourceReader.ReadToEnd();
                    }
                    catch (Exception e)
                    {
                        // A failed read is logged, and the loop moves on to the next matching
                        // name. If no match reads successfully, the method returns null.
                        _log.Error($"Exception in {nameof(GetResourceText)} while getting resource. {e.Message}");
                        // do nothing
                    }
                }
            }
            return null;
        }
    }
}
