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
        Custom
    }
}
