namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Cell display styles. The heading and summary levels number 1 to 6 in declaration order.
    /// </summary>
    public enum Style
    {
        Normal = 0,
        Heading1,
        Heading2,
        Heading3,
        Summary1,
        Summary2,
        Summary3,
        // Names Dorrilia.Plugins.Business CellStyling uses (another version; mapping by font size/borders, a guess).
        Bold = Heading1, Time = Heading2, Italic = Heading3, Formula = Summary1, TextTime = Summary2, ForceCellText = Summary3
    }
}
