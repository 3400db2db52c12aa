using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    ///  Base Dimension DataType
    /// </summary>
    public interface IDimensionDataType : IComparable<IDimensionDataType>, IEquatable<IDimensionDataType>
    {
        /// <summary>
        /// Dimension DataType ID 
        /// </summary>
        long ID { get; }

        /// <summary>
        /// Base DataType
        /// </summary>
        DataType? DataType { get; }

        /// <summary>
        /// Number DataType
        /// </summary>
        NumberType? NumberType { get; }

        /// <summary>
        /// Text DataType
        /// </summary>
        TextType? TextType { get; }

        /// <summary>
        /// Timespan DataType
        /// </summary>
        TimespanType? TimespanType { get; }

        /// <summary>
        /// Dimension ID
        /// </summary>
        long? DimensionAid { get; }
    }
}
