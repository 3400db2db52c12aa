namespace Dorrilia.Addins.Excel.Utils
{
    public static class Common
    {
        /// <summary>
        /// Indent of flat row labels (the first level, as RangeProperty's default indent).
        /// </summary>
        public const int RowColumnLabelsIndentLevel = 1;
    }
}
