namespace Dorrilia.Plugins.Data.Models.Formatting
{
    using System;

    /// <summary>
    /// Zero means no type is set. Values are numbered in declaration order, so new members must be
    /// added at the end.
    /// </summary>
    public enum DataType
    {
        None = 0,
        Number,
        /// <summary>
        /// Kept so that its numeric value stays reserved. Use List in new code.
        /// </summary>
        [Obsolete("Use List")]
        Entity,
        List,
        Date,
        Datetime,
        Text,
        Boolean,
        Dimension,
        // Names Dorrilia.Plugins.Business LineItemFormatConverter decodes persisted formats with (another version).
        Time_Period, Line_Item_Subset, Time = Datetime, Undefined = None
    }
}
