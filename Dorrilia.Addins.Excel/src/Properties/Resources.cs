namespace Dorrilia.Addins.Excel.Properties
{
    /// <summary>
    /// The add-in's texts (the images of its ribbon are not part of this build).
    /// </summary>
    public static class Resources
    {
        public static string About_Version => "Version {0}";
        public static string ConflictView_Title => "Conflicts";
        public static string ConflictView_Summary => "{0} cell(s) were changed both in the sheet and on the server.";
        public static string URL_ForgotPassword => string.Empty;
    }
}
