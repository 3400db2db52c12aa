/*
 * Four inline element kinds; the last three match the placeholders the text builder replaces.
 */
namespace Dorrilia.Office.ClientLibrary.Enums
{
    public enum InlineElementTypes
    {
        Text,
        CellTemplate,
        PageDimension,
        CustomField
    }
}
