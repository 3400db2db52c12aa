/*
 * Lists time-span formats. Week through Year each carry a StringValue marker string from
 * Dorrilia.CoreLib. None and the hour, decimal and custom members carry no marker.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Timespan
{
    using Dorrilia.CoreLib;

    public enum TimespanType
    {
        None = 0,
        [StringValue("__WEEK__")] Week,
        [StringValue("__MONTH__")] Month,
        [StringValue("__QUARTER__")] Quarter,
        [StringValue("__HALFYEAR__")] Half_Year,
        [StringValue("__YEAR__")] Year,
        // Names Dorrilia.Plugins.Business LineItemFormatConverter decodes persisted formats with (another version).
        Hour_Minute, Hour_Minute_Second, Decimal_Hours, Decimal_Minutes, Decimal_Seconds, Custom
    }
}
