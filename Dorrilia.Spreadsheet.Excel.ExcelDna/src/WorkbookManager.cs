/*
 * Names numeric codes as enums: document kinds, and the option numbers used when querying a
 * document or a cell. Each member's value is the code itself.
 */
namespace Dorrilia.Spreadsheet.Excel.ExcelDna
{
    internal enum DocumentType
    {
        Worksheet = 1,
        Chart = 2,
        MacroSheet = 3,
        InfoWindow = 4,
        Reserved = 5,
        Module = 6,
        Dialog = 7
    }

    internal enum GetDocumentOptions
    {
        DocumentType = 3,
        ActiveSheetName = 76
    }

    internal enum GetCellOptions
    {
        Formula = 6,
        Format = 7,
        FormulaLocal = 41,
        DisplayedContent = 53
    }
}
