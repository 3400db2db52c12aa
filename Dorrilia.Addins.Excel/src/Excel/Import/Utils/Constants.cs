namespace Dorrilia.Addins.Excel.Import.Utils
{
    public static class Constants
    {
        /// <summary>
        /// Header the server's session travels in; the client sends it back on every request.
        /// </summary>
        public const string SESSION_HEADER_NAME = "JSESSIONID";
    }
}
