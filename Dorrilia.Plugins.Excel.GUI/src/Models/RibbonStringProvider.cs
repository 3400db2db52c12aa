/*
 * Supplies the ribbon and dialog texts. Each property passes its own name, via CallerMemberName,
 * to GetString, which looks that name up as a key in the GUIStringsRes resources. Nothing is
 * cached, so every read goes back to the ResourceManager and reflects the current UI culture at
 * that moment.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class RibbonStringProvider : IRibbonStringProvider
    {
        /// <summary>
        /// The property name is the resource key, so renaming any property here changes the key it
        /// reads. Ribbon_LoginBtn reads the entry named Ribbon_LoginBtn, and a rename without a
        /// matching resource makes the property return null.
        /// </summary>
        public string Ribbon_LoginBtn => GetString();
        public string Ribbon_LoginBtn_ToolTip => GetString();

        public string Ribbon_LogOutBtn => GetString();
        public string Ribbon_LogOutBtn_ToolTip => GetString();

        public string Ribbon_Help => GetString();
        public string Ribbon_Help_ToolTip => GetString();

        public string Ribbon_About => GetString();
        public string Ribbon_About_ToolTip => GetString();

        public string Ribbon_Settings => GetString();
        public string Ribbon_Settings_ToolTip => GetString();

        public string Ribbon_Settings_ToolTipTitle => GetString();

        public string Ribbon_PivotAndFilter => GetString();
        public string Ribbon_PivotAndFilter_ToolTip => GetString();

        public string Ribbon_Preview => GetString();
        public string Ribbon_Preview_ToolTip => GetString();

        /// <summary>
        /// Property order has no effect on lookup; only the names matter, so entries can be
        /// regrouped freely.
        /// </summary>
        public string Ribbon_CreateConnection => GetString();
        public string Ribbon_ReadWriteConnectionBtn => GetString();
        public string Ribbon_CloneConnection => GetString();
        public string Ribbon_CloneConnection_ToolTip => GetString();
        public string Ribbon_CloneConnection_ToolTipTitle => GetString();


        public string Ribbon_SendAndRefresh => GetString();

        public string Ribbon_Obsaza => GetString();

        public string Ribbon_OnlineUserGuide => GetString();

        public string Ribbon_OnlineUserGuide_ToolTip => GetString();

        public string Ribbon_DorriliaExtensionsInfo => GetString();
        public string Ribbon_ExtensionsTraining => GetString();
        public string Ribbon_AskTheCommunity => GetString();

        public string Ribbon_RefreshBtn => GetString();
        public string Ribbon_RefreshBtn_ToolTip => GetString();

        public string Ribbon_RefreshSheetBtn => GetString();

        public string Ribbon_RefreshSheetBtn_ToolTip => GetString();

        public string Ribbon_RefreshAllBtn => GetString();
        public string Ribbon_RefreshAllBtn_ToolTip => GetString();

        /// <summary>
        /// Ribbon_Updates and Ribbon_UpdatesDisabled_ToolTip are independent keys; GetString adds
        /// no suffix or fallback between related names.
        /// </summary>
        public string Ribbon_Updates => GetString();

        public string Ribbon_UpdatesDisabled_ToolTip => GetString();

        public string Ribbon_TabNameDebug => GetString();

        public string Ribbon_TabName => GetString();

        public string Ribbon_UserGrpName => GetString();

        public string Ribbon_ConnectionGrpName => GetString();

        public string Ribbon_SyncGrpName => GetString();

        public string Ribbon_MoreGrpName => GetString();

        public string Ribbon_OtherGrpName => GetString();

        public string Ribbon_CreateConnection_ToolTipTitle => GetString();
        public string Ribbon_CreateConnection_ToolTip => GetString();

        public string Ribbon_ShowChanges => GetString();

        public string Ribbon_DataSourceQuickSwap_ToolTip => GetString();

        public string Ribbon_HideChanges => GetString();

        public string Ribbon_ShowChanges_ToolTip => GetString();

        public string Ribbon_HideChanges_ToolTip => GetString();

        public string Ribbon_SendAndRefresh_ToolTip => GetString();

        public string Ribbon_DataSource => GetString();

        public string Ribbon_DataSource_ToolTipTitle => GetString();

        public string Ribbon_DataSource_ToolTip => GetString();

        public string Ribbon_Test => GetString();

        public string Ribbon_Test_ToolTip => GetString();

        public string Ribbon_EmailSupport => GetString();

        public string Ribbon_EmailSupport_ToolTip => GetString();

        public string Ribbon_CreateConnection2 => GetString();
        public string Ribbon_CreateWritableConnection => GetString();
        public string Ribbon_CreateWritableConnection_ToolTipTitle => GetString();

        /// <summary>
        /// MessageDlg_StopCellEditing follows the same rule as the ribbon entries, so its key is
        /// its own name despite the different prefix.
        /// </summary>
        public string MessageDlg_StopCellEditing => GetString();
        public string Ribbon_DevGrpName => GetString();
        public string Ribbon_WhatsNewMenu => GetString();
        public string Ribbon_WhatsNewMenu_ToolTip => GetString();

        public string Ribbon_WhatsNew => GetString();
        public string Ribbon_WhatsNew_ToolTip => GetString();

        public string Ribbon_ShowHideToolbar_ToolTip => GetString();
        public string Ribbon_ShowHideToolbar_ToolTipTitle => GetString();

        public string Ribbon_ShowToolbar => GetString();
        public string Ribbon_ShowToolbar_ToolTip => GetString();

        public string Ribbon_HideToolbar => GetString();

        public string Ribbon_HideToolbar_ToolTip => GetString();

        public string Ribbon_WorkbookUpdate => GetString();
        public string Ribbon_WorkbookUpdate_ToolTip => GetString();
        public string Ribbon_ProvideFeedback => GetString();
        public string Ribbon_ProvideFeedback_ToolTip => GetString();
        public string Ribbon_ShareFeedback => GetString();
        public string Ribbon_SuggestIdeas => GetString();
        public string Ribbon_UserResearch => GetString();
        public string Ribbon_RemapConnectionBtn => GetString();
        public string Ribbon_RemapConnectionBtn_ScreenTip => GetString();
        public string Ribbon_RemapConnectionBtn_ToolTip => GetString();

        /// <summary>
        /// Called with no argument, the compiler fills name with the calling member's name. A
        /// caller, such as a derived class, may pass a name explicitly to read any other key.
        /// </summary>
        protected string GetString([CallerMemberName] string name = null)
        {
            // GetObject returns null for a key absent from the resources, and the as cast turns a
            // non-string resource into null too, so both cases yield null rather than an
            // exception. An explicit null name makes GetObject throw ArgumentNullException.
            return GUIStringsRes.ResourceManager.GetObject(name) as string;
        }
    }
}
