namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet
{
    /// <summary>
    /// Names of the ranges an import defines on its sheet (the Importer names them on a first import).
    /// </summary>
    public static class SheetRanges
    {
        public const string RowLabelsRange = "RowLabelsRange";
        public const string ColumnLabelsRange = "ColumnLabelsRange";
    }
}
