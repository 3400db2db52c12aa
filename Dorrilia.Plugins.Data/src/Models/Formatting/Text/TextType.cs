namespace Dorrilia.Plugins.Data.Models.Formatting.Text
{
    /// <summary>
    /// How text is treated: plain, a link or an email address. Zero means none is set.
    /// </summary>
    public enum TextType
    {
        None = 0,
        Text,
        Link,
        Email,
        // Names Dorrilia.Plugins.Business LineItemFormatConverter decodes persisted formats with (another version).
        HTML, Dorrilia_Formula, Combination, Plain = Text
    }
}
