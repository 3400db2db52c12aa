namespace Dorrilia.WPF.UI
{
    /// <summary>Ribbon strings of the PowerPoint add-in (its string resources are not in the tree; English text written from the key names).</summary>
    public static class UIStrings
    {
        public static string Ribbon_About => "About";
        public static string Ribbon_About_Super => "Version and product information.";
        public static string Ribbon_About_Tip => "About";
        public static string Ribbon_AddChart => "Add Chart";
        public static string Ribbon_AddChart_Super => "Add a chart of a connection's data to the slide.";
        public static string Ribbon_AddChart_Tip => "Add chart";
        public static string Ribbon_AddTable => "Add Table";
        public static string Ribbon_AddTable_Super => "Add a table of a connection's data to the slide.";
        public static string Ribbon_AddTable_Tip => "Add table";
        public static string Ribbon_AddText => "Add Text";
        public static string Ribbon_AddText_Super => "Add a text box with values from a connection to the slide.";
        public static string Ribbon_AddText_Tip => "Add text";
        public static string Ribbon_ChangeDataSource_Super => "Switch to another data source.";
        public static string Ribbon_ChangeDataSource_Tip => "Change data source";
        public static string Ribbon_ComponentGroup => "Components";
        public static string Ribbon_ConnectionGroup => "Connection";
        public static string Ribbon_DataSourcesSplit => "Data Sources";
        public static string Ribbon_DataSourcesSplit_Super => "Choose the server to connect to.";
        public static string Ribbon_DataSourcesSplit_Tip => "Data sources";
        public static string Ribbon_DebugTabName => "Dorrilia (Debug)";
        public static string Ribbon_DevGroup => "Developer";
        public static string Ribbon_Edit => "Edit";
        public static string Ribbon_Edit_Super => "Edit the selected table, chart or text box.";
        public static string Ribbon_Edit_Tip => "Edit component";
        public static string Ribbon_Help => "Help";
        public static string Ribbon_HelpGroup => "Help";
        public static string Ribbon_HelpMenu => "More";
        public static string Ribbon_HelpSplit => "Help";
        public static string Ribbon_HelpSplit_Super => "Help, support and product information.";
        public static string Ribbon_HelpSplit_Tip => "Help";
        public static string Ribbon_Help_Super => "Open the online help.";
        public static string Ribbon_Help_Tip => "Help";
        public static string Ribbon_Login => "Log In";
        public static string Ribbon_Login_Super => "Log in to the planning server to use its data in this presentation.";
        public static string Ribbon_Login_Tip => "Log in";
        public static string Ribbon_Logout => "Log Out {0}";
        public static string Ribbon_Logout_Super => "Log out from the planning server.";
        public static string Ribbon_Logout_Tip => "Log out";
        public static string Ribbon_ManageConnections => "Manage Connections";
        public static string Ribbon_ManageConnections_Super => "Create, edit and remove the connections this presentation uses.";
        public static string Ribbon_ManageConnections_Tip => "Manage connections";
        public static string Ribbon_Obsaza => "Community";
        public static string Ribbon_Obsaza_Super => "Open the user community.";
        public static string Ribbon_Obsaza_Tip => "Community";
        public static string Ribbon_Refresh => "Refresh";
        public static string Ribbon_RefreshGroup => "Refresh";
        public static string Ribbon_Refresh_Super => "Refresh the data of the components in this presentation.";
        public static string Ribbon_Refresh_Tip => "Refresh data";
        public static string Ribbon_Support => "Contact Support";
        public static string Ribbon_Support_Super => "Write an email to support.";
        public static string Ribbon_Support_Tip => "Contact support";
        public static string Ribbon_TabName => "Dorrilia";
        public static string Ribbon_TalktoGuru => "Share Feedback";
        public static string Ribbon_TalktoGuru_Super => "Tell us what you think of the add-in.";
        public static string Ribbon_TalktoGuru_Tip => "Share feedback";
        public static string Ribbon_Test => "Test";
        public static string Ribbon_Test_Super => "Developer test action.";
        public static string Ribbon_Test_Tip => "Test";
        public static string Ribbon_Updates => "Check for Updates";
    }
}
