using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Persistence
{
    /// <summary>
    /// Implements methods for converting uint representation of <see cref="Dorrilia.Plugins.Data.Models.LineItem"/> formats to nullable types
    /// </summary>
    public static class LineItemFormatConverter
    {
        /// <summary>
        /// Retrieves associated formatting for a line item
        /// </summary>
        /// <param name="persistedType">Numeric value representing the data type</param>
        /// <param name="persistedSubtype">Numeric value representing the sub type</param>
        /// <returns></returns>
        public static (DataType? type, NumberType? numberType, TextType? textType, TimespanType? timespanType, long? dateType) GetLineItemFormats(int? persistedType, long? persistedSubtype)
        {
            // A null type, or a value that matches no case, gives all-null formats.
            if (persistedType.HasValue)
            {
                switch (persistedType.Value)
                {
                    case (int)DataType.Boolean:
                        return (DataType.Boolean, null, null, null, null);
                    
                    //Represents a value stored in hours, minutes and seconds.Seconds are stored in fractional format.
                    //Milliseconds and microseconds are represented as this subtype (value 4) combined with a specific numberformat part. 
                    //Microseconds are considered to be the smallest unit of time by the system.
                    case (int)DataType.Time:
                        return (DataType.Time, null, null, GetTimeSpanType(persistedSubtype), null);
                    
                    //Numeric
                    case (int)DataType.Number:
                        return (DataType.Number, GetNumberType(persistedSubtype), null, null, null);
                    
                    case (int)DataType.Text:
                        return (DataType.Text, null, GetTextType(persistedSubtype), null, null);
                    
                    case (int)DataType.List:
                        // List items reuse the timespan subtype mapping, so a List format comes
                        // back in the timespanType slot.
                        return (DataType.List, null, null, GetTimeSpanType(persistedSubtype), null);

                    //DateType holds a subtype (custom formatId of the date)
                    case (int)DataType.Date:
                        // A null subtype becomes 0 here, so Date always has a non-null dateType.
                        return (DataType.Date, null, null, null, persistedSubtype.GetValueOrDefault());

                    case (int)DataType.Time_Period:
                        return (DataType.Time_Period, null, null, null, null);

                    case (int)DataType.Line_Item_Subset:
                        return (DataType.Line_Item_Subset, null, null, null, null);
                    
                    case (int)DataType.Undefined:
                        return (DataType.Undefined, null, null, null, null);
                }
            }
            return (null, null, null, null, null);
        }

        private static NumberType? GetNumberType(long? persistedSubtype)
        {
            if (persistedSubtype.HasValue)
            {
                // Only subtypes 0 to 3 map to a type. Any other value, or null, gives null.
                switch (persistedSubtype.Value)
                {
                    case 0: return NumberType.General;
                    case 1: return NumberType.Integer;
                    case 2: return NumberType.Percentage;
                    case 3: return NumberType.Date_Day_or_Time_Span_D;
                }
            }
            return null;
        }

        private static TextType? GetTextType(long? persistedSubtype)
        {
            if (persistedSubtype.HasValue)
            {
                switch (persistedSubtype.Value)
                {
                    case 0: return TextType.Plain;
                    case 1: return TextType.HTML;
                    case 2: return TextType.Dorrilia_Formula;
                    case 3: return TextType.Combination;
                }
            }
            return null;
        }

        private static TimespanType? GetTimeSpanType(long? persistedSubtype)
        {
            if (persistedSubtype.HasValue)
            {
                // Only subtypes 0 to 5 map to a type. Anything else gives null.
                switch (persistedSubtype.Value)
                {
                    case 0: return TimespanType.Hour_Minute;
                    case 1: return TimespanType.Hour_Minute_Second;
                    case 2: return TimespanType.Decimal_Hours;
                    case 3: return TimespanType.Decimal_Minutes;
                    case 4: return TimespanType.Decimal_Seconds;
                    case 5: return TimespanType.Custom;
                }
            }
            return null;
        }
    }
}
