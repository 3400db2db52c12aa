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
        Summary3
    }
}
