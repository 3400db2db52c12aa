namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    /// <summary>
    /// Kind of number format. Zero means a plain number.
    /// </summary>
    public enum NumberType
    {
        None = 0,
        Currency,
        Percentage,
        Custom,
        // Names Dorrilia.Plugins.Business LineItemFormatConverter decodes persisted formats with (another version).
        Integer, Date_Day_or_Time_Span_D, General = None
    }
}
