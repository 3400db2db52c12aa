/*
 * Exposes the ribbon's texts as static properties over GUIStringsRes. Each property is
 * expression-bodied, so every read goes to GUIStringsRes again and nothing is cached here;
 * whatever GUIStringsRes returns at the moment of the read is what the caller gets. Most controls
 * come as a triplet: the bare name, a _Super entry and a _Tip entry, most of them mapped to the
 * GUIStringsRes member with the same name.
 */
namespace Dorrilia.WPF.UI
{
    /// <summary>Ribbon strings of the PowerPoint add-in, read from GUIStringsRes.</summary>
    public static class UIStrings
    {
        /// <summary>
        /// This is the triplet pattern: Ribbon_About is the label, and Ribbon_About_Super and
        /// Ribbon_About_Tip are its two longer texts; the Add entries below repeat it.
        /// </summary>
        public static string Ribbon_About => GUIStringsRes.Ribbon_About;
        public static string Ribbon_About_Super => GUIStringsRes.Ribbon_About_Super;
        public static string Ribbon_About_Tip => GUIStringsRes.Ribbon_About_Tip;
        public static string Ribbon_AddChart => GUIStringsRes.Ribbon_AddChart;
        public static string Ribbon_AddChart_Super => GUIStringsRes.Ribbon_AddChart_Super;
        public static string Ribbon_AddChart_Tip => GUIStringsRes.Ribbon_AddChart_Tip;
        public static string Ribbon_AddTable => GUIStringsRes.Ribbon_AddTable;
        public static string Ribbon_AddTable_Super => GUIStringsRes.Ribbon_AddTable_Super;
        public static string Ribbon_AddTable_Tip => GUIStringsRes.Ribbon_AddTable_Tip;
        public static string Ribbon_AddText => GUIStringsRes.Ribbon_AddText;
        public static string Ribbon_AddText_Super => GUIStringsRes.Ribbon_AddText_Super;
        public static string Ribbon_AddText_Tip => GUIStringsRes.Ribbon_AddText_Tip;
        /// <summary>
        /// Only the _Super and _Tip texts exist for ChangeDataSource; no bare property is defined
        /// for it here.
        /// </summary>
        public static string Ribbon_ChangeDataSource_Super => GUIStringsRes.Ribbon_ChangeDataSource_Super;
        public static string Ribbon_ChangeDataSource_Tip => GUIStringsRes.Ribbon_ChangeDataSource_Tip;
        /// <summary>
        /// Entries ending in Group stand alone and have no _Super or _Tip counterparts.
        /// </summary>
        public static string Ribbon_ComponentGroup => GUIStringsRes.Ribbon_ComponentGroup;
        public static string Ribbon_ConnectionGroup => GUIStringsRes.Ribbon_ConnectionGroup;
        /// <summary>
        /// Split entries carry the full triplet, like the buttons do.
        /// </summary>
        public static string Ribbon_DataSourcesSplit => GUIStringsRes.Ribbon_DataSourcesSplit;
        public static string Ribbon_DataSourcesSplit_Super => GUIStringsRes.Ribbon_DataSourcesSplit_Super;
        public static string Ribbon_DataSourcesSplit_Tip => GUIStringsRes.Ribbon_DataSourcesSplit_Tip;
        /// <summary>
        /// Like Ribbon_TabName further down, these two entries have no companions.
        /// </summary>
        public static string Ribbon_DebugTabName => GUIStringsRes.Ribbon_DebugTabName;
        public static string Ribbon_DevGroup => GUIStringsRes.Ribbon_DevGroup;
        public static string Ribbon_Edit => GUIStringsRes.Ribbon_Edit;
        public static string Ribbon_Edit_Super => GUIStringsRes.Ribbon_Edit_Super;
        public static string Ribbon_Edit_Tip => GUIStringsRes.Ribbon_Edit_Tip;
        /// <summary>
        /// Entries are in ordinal order, where an underscore sorts after letters; that is why
        /// Ribbon_Help_Super and Ribbon_Help_Tip come only after the HelpGroup, HelpMenu and
        /// HelpSplit entries.
        /// </summary>
        public static string Ribbon_Help => GUIStringsRes.Ribbon_Help;
        public static string Ribbon_HelpGroup => GUIStringsRes.Ribbon_HelpGroup;
        public static string Ribbon_HelpMenu => GUIStringsRes.Ribbon_HelpMenu;
        public static string Ribbon_HelpSplit => GUIStringsRes.Ribbon_HelpSplit;
        public static string Ribbon_HelpSplit_Super => GUIStringsRes.Ribbon_HelpSplit_Super;
        public static string Ribbon_HelpSplit_Tip => GUIStringsRes.Ribbon_HelpSplit_Tip;
        public static string Ribbon_Help_Super => GUIStringsRes.Ribbon_Help_Super;
        public static string Ribbon_Help_Tip => GUIStringsRes.Ribbon_Help_Tip;
        public static string Ribbon_Login => GUIStringsRes.Ribbon_Login;
        public static string Ribbon_Login_Super => GUIStringsRes.Ribbon_Login_Super;
        public static string Ribbon_Login_Tip => GUIStringsRes.Ribbon_Login_Tip;
        public static string Ribbon_Logout => GUIStringsRes.Ribbon_Logout;
        public static string Ribbon_Logout_Super => GUIStringsRes.Ribbon_LogOut_Super;
        public static string Ribbon_Logout_Tip => GUIStringsRes.Ribbon_Logout;
        public static string Ribbon_ManageConnections => GUIStringsRes.Ribbon_ManageConnections;
        public static string Ribbon_ManageConnections_Super => GUIStringsRes.Ribbon_ManageConnections_Super;
        public static string Ribbon_ManageConnections_Tip => GUIStringsRes.Ribbon_ManageConnections_Tip;
        /// <summary>
        /// Ribbon_Obsaza follows the same triplet pattern as the entries around it.
        /// </summary>
        public static string Ribbon_Obsaza => GUIStringsRes.Ribbon_Obsaza;
        public static string Ribbon_Obsaza_Super => GUIStringsRes.Ribbon_Obsaza_Super;
        public static string Ribbon_Obsaza_Tip => GUIStringsRes.Ribbon_Obsaza_Tip;
        public static string Ribbon_Refresh => GUIStringsRes.Ribbon_Refresh;
        /// <summary>
        /// Ribbon_RefreshGroup sits between Ribbon_Refresh and its _Super entry for the same
        /// ordinal-ordering reason as the Help entries.
        /// </summary>
        public static string Ribbon_RefreshGroup => GUIStringsRes.Ribbon_RefreshGroup;
        public static string Ribbon_Refresh_Super => GUIStringsRes.Ribbon_Refresh_Super;
        public static string Ribbon_Refresh_Tip => GUIStringsRes.Ribbon_Refresh_Tip;
        public static string Ribbon_Support => GUIStringsRes.Ribbon_Support;
        public static string Ribbon_Support_Super => GUIStringsRes.Ribbon_Support_Super;
        public static string Ribbon_Support_Tip => GUIStringsRes.Ribbon_Support_Tip;
        public static string Ribbon_TabName => GUIStringsRes.Ribbon_TabName;
        public static string Ribbon_TalktoGuru => GUIStringsRes.Ribbon_TalktoGuru;
        public static string Ribbon_TalktoGuru_Super => GUIStringsRes.Ribbon_TalktoGuru_Super;
        public static string Ribbon_TalktoGuru_Tip => GUIStringsRes.Ribbon_TalktoGuru_Tip;
        public static string Ribbon_Test => GUIStringsRes.Ribbon_Test;
        public static string Ribbon_Test_Super => GUIStringsRes.Ribbon_Test_Super;
        public static string Ribbon_Test_Tip => GUIStringsRes.Ribbon_Test_Tip;
        /// <summary>
        /// Ribbon_Updates has only the bare property; no _Super or _Tip exists for it here.
        /// </summary>
        public static string Ribbon_Updates => GUIStringsRes.Ribbon_Updates;
    }
}
