/*
 * Answers ribbon callbacks with the label, tooltip, screen tip, image and enabled state for each
 * control id. Buttons are built on first request from localized resources named after the id and
 * cached in the state manager's ButtonContainer, so later callbacks reuse them. Log-in labels
 * depend on the current ribbon state or on LoginState. Enabled state combines checks on the
 * selection, the selected slide count and the presence of add-in objects with the button's own
 * Enabled flag. The constructor installs the initial logged-out state that the state manager
 * needs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Dorrilia.Office.AddIn.Core.Base;
using Dorrilia.Office.AddIn.Core.Enums;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Modules;
using Dorrilia.Office.ConcurrencyLibrary.Caching;
using Dorrilia.Office.ConcurrencyLibrary.Cancellation;
using Dorrilia.Office.ConcurrencyLibrary.Holders;
using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Handlers;
using Dorrilia.Office.BusinessLibrary.Security;
using Dorrilia.Office.Platform.SystemInformation;
using Dorrilia.Office.Resources;
using Dorrilia.Office.Services.SystemInformation;
using Dorrilia.PowerPointAddIn.BL.Connector;
using Dorrilia.PowerPointAddIn.BL.Helpers;
using Dorrilia.PowerPointAddIn.BL.Modules;
using Dorrilia.PowerPointAddIn.DL;
using Dorrilia.Utilities;
using Dorrilia.Office.AddIn.Core.Entities.DataSources;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Dorrilia.PowerPointAddIn.BL.Modules.Interfaces;
using System.IO;
using Dorrilia.Office.Platform.External;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.Office.BusinessLibrary.Data.Entities;

namespace Dorrilia.PowerPointAddIn.UI.Ribbon
{
    public partial class RibbonHelper
    {
        private static ILoggingProxy _log
            = new LoggingFactory<RibbonHelper>().Create();
        
        private const string LOG_IN_KEY = "btnLogIn";
        private const string HELP_KEY = "btnHelp";
        private const string RESOURCE_LABEL_PREFIX = "rbnName";
        private const string RESOURCE_DESCRIPTION_PREFIX = "rbnDesc";
        private const string RESOURCE_IMAGE_PREFIX = "rbnImg";
        private const string RESOURCE_SCREENTIP_PREFIX = "rbnScr";
        /// <summary>
        /// Ids are expected to start with a three-letter type prefix such as "btn", which
        /// GetRibbonButton strips before building resource keys.
        /// </summary>
        private const int CONTROL_PREFIX_LENGTH = 3;
        private const string DORRILIA_TAB_NAME = "Dorrilia";
        private const string BETA_STRING = " Beta";

        /// <summary>
        /// Read from ProductHelper.IsBetaMode on every access, so the tab label follows the current
        /// mode.
        /// </summary>
        private bool _betaButtonVisible
        {
            get { return ProductHelper.IsBetaMode; }
        }

        private RibbonStateManagerBase _ribbonStateManager;

        public RibbonHelper(System.Resources.ResourceManager resourceManager, RibbonStateManagerBase stateManager)
        {
            _ribbonStateManager = stateManager;
            // Seeds a logged-out state so that RefreshState, which rejects a null CurrentState,
            // can run right away.
            _ribbonStateManager.CurrentState = new LoggedOutState(stateManager.ButtonContainer);
        }

        private RibbonButton GetRibbonButton(string controlId)
        {
            RibbonButton ribbonButton = null;

            // Buttons are cached by control id in the container shared with the state objects, so
            // each id is built from resources only once.
            if (_ribbonStateManager.ButtonContainer.Container.ContainsKey(controlId))
            {
                _ribbonStateManager.ButtonContainer.Container.TryGetValue(controlId, out ribbonButton);
            }
            else
            {
                // For "btnLogInSubmenu", dropping the prefix leaves "LogInSubmenu" and dropping
                // the suffix leaves "LogIn". The keys looked up are then "rbnNameLogIn",
                // "rbnDescLogIn", "rbnScrLogIn" and "rbnImgLogIn". A missing string key leaves its
                // property null.
                string resourceElementType = controlId.Substring(CONTROL_PREFIX_LENGTH);
                if (resourceElementType.EndsWith("Submenu"))
                {
                    resourceElementType = resourceElementType.Remove(resourceElementType.IndexOf("Submenu"));
                }

                ribbonButton = new RibbonButton();
                ribbonButton.Label = LocalisedResource.ResourceManager.GetString(RESOURCE_LABEL_PREFIX + resourceElementType);
                ribbonButton.ToolTip = LocalisedResource.ResourceManager.GetString(RESOURCE_DESCRIPTION_PREFIX + resourceElementType);
                ribbonButton.ScreenTip = LocalisedResource.ResourceManager.GetString(RESOURCE_SCREENTIP_PREFIX + resourceElementType);
                ribbonButton.Image
                    = (Bitmap)LocalisedResource.ResourceManager.GetObject(RESOURCE_IMAGE_PREFIX + resourceElementType);

                _ribbonStateManager.ButtonContainer.Container.Add(controlId, ribbonButton);
            }

            return ribbonButton;
        }

        /// <summary>
        /// PowerPoint2013 gets an upper-case tab name. Beta mode appends " Beta", e.g. "DORRILIA
        /// BETA" or "Dorrilia Beta".
        /// </summary>
        public string GetTabLabel(IRibbonControl control, OfficeVersion officeVersion)
        {
            if (officeVersion == OfficeVersion.PowerPoint2013)
            {
                if (_betaButtonVisible)
                {
                    return DORRILIA_TAB_NAME.ToUpper() + BETA_STRING.ToUpper();
                }
                else
                {
                    return DORRILIA_TAB_NAME.ToUpper();
                }
            }
            else
            {
                if (_betaButtonVisible)
                {
                    return "Dorrilia" + BETA_STRING;
                }
                else
                {
                    return DORRILIA_TAB_NAME;
                }
            }
        }

        public string GetLabel(IRibbonControl control)
        {
            RibbonButton controlButton = GetRibbonButton(control.Id);

            // The submenu label is written back into the cached button and chosen by the state
            // object's type. Any state other than LoggedOutState shows the log-out text.
            if (control.Id == "btnLogInSubmenu")
            {
                return controlButton.Label =
                     _ribbonStateManager.CurrentState.GetType() != typeof(LoggedOutState)
                    ? LocalisedResource.rbnNameLogOut
                    : LocalisedResource.rbnNameLogIn;
            }

            if (control.Id == LOG_IN_KEY)
            {
                // When logged in, the cached label and the user's first name are joined with one
                // space. The cached label itself is left unchanged.
                if (_ribbonStateManager.CurrentState.GetType() != typeof(LoggedOutState))
                {
                    return string.Join(" ", new[] { controlButton.Label, LoginState.UserInfo.FirstName });
                }
                else
                {
                    return controlButton.Label;
                }

            }

            // Other ids return the cached label. A null button is logged and raised as an
            // ArgumentException.
            if (controlButton != null)
            {
                return controlButton.Label;
            }
            else
            {
                _log.Error("Ribbon Button Null");
                throw new ArgumentException("Ribbon Button null");
            }
        }

        public string GetToolTip(IRibbonControl control)
        {
            // Split-button ids starting with "splt" are answered from GetMenuToolTip and never
            // create a cached button.
            if (control.Id.StartsWith("splt"))
            {
                return GetMenuToolTip(control.Id);
            }

            RibbonButton controlButton = GetRibbonButton(control.Id);

            if (controlButton != null)
            {
                // Every "Excel" in the help tooltip text is replaced with "PowerPoint" before it
                // is returned.
                if (control.Id == HELP_KEY)
                    return controlButton.ToolTip.Replace("Excel", "PowerPoint");
                return controlButton.ToolTip;
            }
            else
            {
                throw new ArgumentException("Ribbon Button null");
            }
        }

        private string GetMenuToolTip(string id)
        {

            switch (id)
            {
                case "spltLogIn":
                    // Unlike GetLabel, the log-in menu tip follows LoginState.LoggedIn rather than
                    // the ribbon state type. Unknown ids get an empty string.
                    return !LoginState.LoggedIn ? LocalisedResource.rbnDescLogInMenu : LocalisedResource.rbnDescLogOutMenu;
                case "spltRefresh":
                    return LocalisedResource.rbnDescRefreshMenu;
                case "spltHelp":
                    return LocalisedResource.rbnDescHelpMenu;
                default:
                    return string.Empty;
            }
        }

        public System.Drawing.Bitmap GetImage(IRibbonControl control)
        {
            RibbonButton controlButton = GetRibbonButton(control.Id);

            if (controlButton != null)
            {
                return controlButton.Image;
            }
            else
            {
                throw new ArgumentException("Ribbon Button null");
            }
        }

        public bool GetEnabled(IRibbonControl control)
        {
            // All three checks run for every control, so IsEditableTypeSelected queries the
            // selection even when the control is not "btnEdit".
            bool needsComponent = this.NeedsComponents(control);
            bool needsActiveSlide = this.NeedsActiveSlide(control);
            bool isEditableStyleSelected = IsEditableTypeSelected();

            // The control is disabled when "btnRefresh" has no add-in objects to refresh, when a
            // slide-bound control has no selected slide, or when "btnEdit" lacks an editable
            // selection. Only otherwise does the button's own Enabled flag decide.
            if (needsComponent || needsActiveSlide || (control.Id == "btnEdit" && !isEditableStyleSelected))
            {
                _log.Info(
                    $"GetEnabled is returning FALSE : ctrlId is {control.Id}- needsComponent({needsComponent}),needsActiveSlide({needsActiveSlide}),isEditableStyleSelected({isEditableStyleSelected})",
                    false);
                return false;
            }

            RibbonButton controlButton = GetRibbonButton(control.Id);

            if (controlButton != null)
            {
                return controlButton.Enabled;
            }
            else
            {
                throw new ArgumentException("Ribbon Button null");
            }
        }

        public static bool IsEditableTypeSelected()
        {
            // With no open presentation this returns false before ActiveWindow is read.
            if (Globals.PowerPointAddin.Application.Presentations.Count == 0)
            {
                return false;
            }

            if (Globals.PowerPointAddin.Application.ActiveWindow.Selection.Type != PpSelectionType.ppSelectionShapes)
            {
                return false;
            }

                // ShapeRange is 1-based, so index 1 is the first selected shape. When several
                // shapes are selected, only that one decides.
                Microsoft.Office.Interop.PowerPoint.Shape shape = Globals.PowerPointAddin.Application.ActiveWindow.Selection.ShapeRange[1];
                MsoShapeType shapetype= shape.Type;
                switch (shapetype)
            {
                // Tables, charts and text boxes count as editable only when they carry the
                // add-in's tag.
                case MsoShapeType.msoTable:
                    return HasDorriliaTag(shape);
                case MsoShapeType.msoChart:
                    return HasDorriliaTag(shape);
                case MsoShapeType.msoTextBox:
                    return HasDorriliaTag(shape);
                case MsoShapeType.msoPlaceholder:
                    // A placeholder counts only when it holds a chart or table and also carries
                    // the tag. Any other shape type returns false.
                    if (shape.PlaceholderFormat.ContainedType == MsoShapeType.msoChart || shape.PlaceholderFormat.ContainedType == MsoShapeType.msoTable)
                    {
                        _log.Info(string.Format("Powerpoint returning a placeholder shape is {0}, Containedtype is {1}", shape == null ? "NULL" : shape.Name, shape != null ? ((MsoShapeType)shape.PlaceholderFormat.ContainedType).ToString() : "NULL"), false);

                            return HasDorriliaTag(shape);
                    }

                    return false;

                default:
                    return false;
            }

        }

        private static bool HasDorriliaTag(Microsoft.Office.Interop.PowerPoint.Shape shape)
        {
            // Tags is a 1-based COM collection, so the loop runs from 1 to Count inclusive. Names
            // are upper-cased on both sides, so the match ignores case.
            for (int i = 1; i <= shape.Tags.Count; ++i)
            {
                if (shape.Tags.Name(i).ToUpper() == "Dorrilia_Linked_Chart".ToUpper())
                {
                    _log.Info(string.Format("HasDorriliaTag returning true for {0}", shape.Name), false);
                    return true;
                }
            }

            _log.Info(string.Format("HasDorriliaTag returning false for {0}", shape.Name), false);
            return false;
        }

        private bool NeedsComponents(IRibbonControl control)
        {
            // Only "btnRefresh" depends on this check. It reports true, meaning disable, when
            // PresentationHelper.HasDorriliaObjects returns false.
            if (control.Id == "btnRefresh" && !PresentationHelper.HasDorriliaObjects())
            {
                return true;
            }

            return false;
        }

        private bool NeedsActiveSlide(IRibbonControl control)
        {
            bool ctrlNeedsSlide = false;

            // These five ids need a target slide. Any other id is never disabled by this check.
            switch (control.Id)
            {
                case "btnAddTable":
                case "btnAddChart":
                case "btnAddTextBox":
                case "btnRefresh":
                case "btnEdit":
                    ctrlNeedsSlide = true;
                    break;
            }

            // Disables only when no slide is selected; one or more selected slides pass.
            if (PowerPointAddin.SelectedSlideCount == 0 && ctrlNeedsSlide)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses by LoginState.LoggedIn. When logged out it returns the cached label; when logged
        /// in it appends the first name.
        /// </summary>
        private string GetLoginLabel(RibbonButton controlButton)
        {
            if (!LoginState.LoggedIn)
            {
                return controlButton.Label;
            }
            else
            {
                return GetUserNameLoginLabel(controlButton);
            }
        }

        private string GetUserNameLoginLabel(RibbonButton controlButton)
        {
            // Gives the same text as the LOG_IN_KEY branch of GetLabel: label, one space, first
            // name.
            return string.Format("{0} {1}", controlButton.Label, LoginState.UserInfo.FirstName);
        }

        /// <summary>
        /// Picks the log-in or log-out text from LoginState.LoggedIn.
        /// </summary>
        private string GetLoginSubMenuLabel()
        {
            if (!LoginState.LoggedIn)
            {
                return LocalisedResource.rbnNameLogIn;
            }
            else
            {
                return LocalisedResource.rbnNameLogOut;
            }
        }

        public string GetScreenTip(IRibbonControl control)
        {
            RibbonButton controlButton = GetRibbonButton(control.Id);

            // The null check runs before the button is used, so a missing button raises an
            // ArgumentException.
            if (controlButton == null)
            {
                throw new ArgumentException("Ribbon Button null");
            }

            // Every "Excel" in the "btnAbout" screen tip is replaced with "PowerPoint".
            if (control.Id == "btnAbout")
            {
                return controlButton.ScreenTip.Replace("Excel", "PowerPoint");
            }

            return controlButton.ScreenTip;
        }
    }
      
}
