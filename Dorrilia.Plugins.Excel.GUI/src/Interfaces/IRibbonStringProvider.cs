/*
 * Supplies the ribbon's display text as get-only strings. Many labels have a _ToolTip,
 * _ToolTipTitle or _ScreenTip companion that shares the label's stem. The interface fixes only
 * which keys exist, so a missing key shows up as a compile error rather than a blank label.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IRibbonStringProvider
    {
        #region Menu items
        /// <summary>
        /// Login and LogOut each pair a label with a tooltip; the same stem_ToolTip pattern runs
        /// through most entries below.
        /// </summary>
        string Ribbon_LoginBtn { get; }
        string Ribbon_LoginBtn_ToolTip { get; }
        string Ribbon_LogOutBtn { get; }
        string Ribbon_LogOutBtn_ToolTip { get; }
        string Ribbon_Help { get; }
        string Ribbon_Help_ToolTip { get; }
        string Ribbon_About { get; }
        string Ribbon_About_ToolTip { get; }
        /// <summary>
        /// Settings is one of the few entries with a third text, a ToolTipTitle, alongside its
        /// label and tooltip.
        /// </summary>
        string Ribbon_Settings { get; }
        string Ribbon_Settings_ToolTip { get; }
        string Ribbon_Settings_ToolTipTitle { get; }

        /// <summary>
        /// A label only, with no tooltip member.
        /// </summary>
        string Ribbon_ReadWriteConnectionBtn { get; }

        string Ribbon_PivotAndFilter { get; }
        string Ribbon_PivotAndFilter_ToolTip { get; }

        string Ribbon_Preview { get; }
        string Ribbon_Preview_ToolTip { get; }

        string Ribbon_CreateConnection { get; }
        /// <summary>
        /// A separate key from Ribbon_CreateConnection; the create-connection tooltip texts sit
        /// further down, at Ribbon_CreateConnection_ToolTipTitle and
        /// Ribbon_CreateConnection_ToolTip.
        /// </summary>
        string Ribbon_CreateConnection2 { get; }

        /// <summary>
        /// Has a ToolTipTitle but no plain tooltip.
        /// </summary>
        string Ribbon_CreateWritableConnection { get; }
        string Ribbon_CreateWritableConnection_ToolTipTitle { get; }

        /// <summary>
        /// Clone carries all three texts: label, tooltip and tooltip title.
        /// </summary>
        string Ribbon_CloneConnection { get; }
        string Ribbon_CloneConnection_ToolTip { get; }
        string Ribbon_CloneConnection_ToolTipTitle { get; }

        string Ribbon_Obsaza { get; }

        string Ribbon_SendAndRefresh { get; }

        string Ribbon_OnlineUserGuide { get; }
        string Ribbon_OnlineUserGuide_ToolTip { get; }

        string Ribbon_DorriliaExtensionsInfo { get; }

        string Ribbon_ExtensionsTraining { get; }

        string Ribbon_AskTheCommunity { get; }

        string Ribbon_RefreshBtn { get; }
        string Ribbon_RefreshBtn_ToolTip { get; }
        string Ribbon_RefreshSheetBtn { get; }
        string Ribbon_RefreshSheetBtn_ToolTip { get; }
        string Ribbon_RefreshAllBtn { get; }
        string Ribbon_RefreshAllBtn_ToolTip { get; }

        string Ribbon_Updates { get; }
        string Ribbon_UpdatesDisabled_ToolTip { get; }

        /// <summary>
        /// TabNameDebug and TabName are separate keys, so each can hold its own text.
        /// </summary>
        string Ribbon_TabNameDebug { get; }
        string Ribbon_TabName { get; }
        /// <summary>
        /// Group names share the GrpName suffix; Ribbon_DevGrpName sits apart near the end.
        /// </summary>
        string Ribbon_UserGrpName { get; }
        string Ribbon_ConnectionGrpName { get; }
        string Ribbon_SyncGrpName { get; }
        string Ribbon_MoreGrpName { get; }
        string Ribbon_OtherGrpName { get; }
        string Ribbon_CreateConnection_ToolTipTitle { get; }
        string Ribbon_CreateConnection_ToolTip { get; }
        /// <summary>
        /// Show and Hide each have their own label and tooltip, four keys in all.
        /// </summary>
        string Ribbon_ShowChanges { get; }
        string Ribbon_HideChanges { get; }
        string Ribbon_ShowChanges_ToolTip { get; }
        string Ribbon_HideChanges_ToolTip { get; }
        string Ribbon_SendAndRefresh_ToolTip { get; }
        /// <summary>
        /// DataSourceQuickSwap has only a tooltip and no label key.
        /// </summary>
        string Ribbon_DataSourceQuickSwap_ToolTip { get; }
        string Ribbon_DataSource { get; }
        string Ribbon_DataSource_ToolTipTitle { get; }
        string Ribbon_DataSource_ToolTip { get; }

        /// <summary>
        /// The toolbar entries have shared ShowHide tooltip texts as well as separate Show and Hide
        /// label and tooltip pairs.
        /// </summary>
        string Ribbon_ShowHideToolbar_ToolTip { get; }
        string Ribbon_ShowHideToolbar_ToolTipTitle { get; }
        string Ribbon_ShowToolbar { get; }
        string Ribbon_ShowToolbar_ToolTip { get; }
        string Ribbon_HideToolbar { get; }
        string Ribbon_HideToolbar_ToolTip { get; }
        string Ribbon_WorkbookUpdate { get; }
        string Ribbon_WorkbookUpdate_ToolTip { get; }
        string Ribbon_WhatsNewMenu { get; }
        string Ribbon_WhatsNewMenu_ToolTip { get; }
        string Ribbon_WhatsNew { get; }
        string Ribbon_WhatsNew_ToolTip { get; }

        /// <summary>
        /// RemapConnectionBtn is the only entry carrying both a _ToolTip and a _ScreenTip.
        /// </summary>
        string Ribbon_RemapConnectionBtn { get; }
        string Ribbon_RemapConnectionBtn_ToolTip { get; }
        string Ribbon_RemapConnectionBtn_ScreenTip { get; }

        #region Feedback
        /// <summary>
        /// The Feedback region nests inside Menu items; regions only fold the editor view and have
        /// no effect on the interface.
        /// </summary>
        string Ribbon_ProvideFeedback { get; }
        string Ribbon_ProvideFeedback_ToolTip { get; }

        /// <summary>
        /// ShareFeedback, SuggestIdeas and UserResearch have labels only.
        /// </summary>
        string Ribbon_ShareFeedback { get; }
        string Ribbon_SuggestIdeas { get; }
        string Ribbon_UserResearch { get; }

        string Ribbon_Test { get; }
        string Ribbon_Test_ToolTip { get; }
        string Ribbon_EmailSupport { get; }
        string Ribbon_EmailSupport_ToolTip { get; }
        #endregion

        /// <summary>
        /// The only key without the Ribbon_ prefix, though it is still declared in the Menu items
        /// region.
        /// </summary>
        string MessageDlg_StopCellEditing { get; }
        string Ribbon_DevGrpName { get; }

        #endregion
    }
}
