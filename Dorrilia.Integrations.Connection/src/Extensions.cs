/*
 * Provides independent extension helpers for packing a long into a Guid and back, and for
 * combining Guids byte by byte. They also build per-connection range names from the connection ID
 * and pick a format's subtype. A further group expands page dimensions into member combinations or
 * an ID lookup. Those page-dimension methods share one guard, which returns an empty result when
 * any dimension's member list is null or empty.
 */
namespace Dorrilia.Integrations.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dorrilia.CoreLib.Linq2d;
    using Dorrilia.Plugins.Data;
    using Dorrilia.Plugins.Data.Models;
    using Dorrilia.Plugins.Data.Models.Formatting;

    public static class Extensions
    {
        public static Guid ToGuid(this long value)
        {
            // The long's eight bytes, in BitConverter's order, fill the first half of the Guid and
            // the rest stays zero, which is the only layout ToLong accepts.
            byte[] bytes = new byte[16];
            Array.Copy(BitConverter.GetBytes(value), bytes, 8);
            return new Guid(bytes);
        }

        public static long ToLong(this Guid guid)
        {
            // Any non-zero byte in the upper half means the value cannot fit in a long, so the
            // method throws rather than truncating it.
            if (BitConverter.ToInt64(guid.ToByteArray(), 8) != 0)
            {
                throw new OverflowException("Value was either too large or too small for an Int64.");
            }
            return BitConverter.ToInt64(guid.ToByteArray(), 0);
        }

        public static Guid Xor(this Guid guid1, Guid guid2)
        {
            byte[] bytes = new byte[16];
            byte[] guid1Bytes = guid1.ToByteArray();
            byte[] guid2Bytes = guid2.ToByteArray();

            // Bytes are XORed position by position, so applying Xor twice with the same second
            // Guid restores the first.
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(guid1Bytes[i] ^ guid2Bytes[i]);
            }

            return new Guid(bytes);
        }

        private static string RowRangeName = "DorriliaRowHeader_{0}";
        /// <summary>
        /// Dashes in the connection ID become underscores, so one connection gets the same name on
        /// every call, e.g. "DorriliaRowHeader_" followed by the ID with "_" between its groups.
        /// </summary>
        public static string GetRowRangeName(this DorriliaConnection connection) => string.Format(RowRangeName, connection.ID.ToString().Replace("-", "_"));

        /// <summary>
        /// Uses the same dash-to-underscore scheme as the row name, and the distinct prefix keeps a
        /// connection's three names apart.
        /// </summary>
        private static string ColumnRangeName = "DorriliaColHeader_{0}";
        public static string GetColumnRangeName(this DorriliaConnection connection) => string.Format(ColumnRangeName, connection.ID.ToString().Replace("-", "_"));

        private static string DescriptionRangeName = "DorriliaDescription_{0}";
        public static string GetDescriptionRangeName(this DorriliaConnection connection) => string.Format(DescriptionRangeName, connection.ID.ToString().Replace("-", "_"));

        public static IEnumerable<IDictionary<long, IDimensionMetaData>> GetAllSelectedPageMemberCombinations(this DorriliaConnection connection) =>
            connection.PageDimensions == null || !connection.PageDimensions.Any() || connection.PageDimensions.Any(v => v.Value == null) || connection.PageDimensions.Any(v => !v.Value.Any())
                ? (IEnumerable<IDictionary<long, IDimensionMetaData>>)new IDictionary<long, IDimensionMetaData>[0]
                : connection.PageDimensions
                        .Keys
                        .Select(p => connection.PageDimensions[p].Where(d => d.IsSelected).Select(d => (p.ID, d)))
                        .CartesianProduct()
                        .Select(t => t.ToDictionary(d => d.Item1, d => d.Item2));

        public static IEnumerable<IDictionary<long, IDimensionMetaData>> GetAllPageMemberCombinations(this DorriliaConnection connection) =>
            connection.PageDimensions == null || !connection.PageDimensions.Any() || connection.PageDimensions.Any(v => v.Value == null) || connection.PageDimensions.Any(v => !v.Value.Any())
                ? (IEnumerable<IDictionary<long, IDimensionMetaData>>)new IDictionary<long, IDimensionMetaData>[0]
                : connection.PageDimensions
                        .Keys
                        .Select(p => connection.PageDimensions[p].Select(d => (p.ID, d)))
                        .CartesianProduct()
                        .Select(t => t.ToDictionary(d => d.Item1, d => d.Item2));

        public static IDictionary<long, long> GetAllPageMemberIds(this DorriliaConnection connection) =>
            connection.PageDimensions == null || !connection.PageDimensions.Any() || connection.PageDimensions.Any(v => v.Value == null) || connection.PageDimensions.Any(v => !v.Value.Any())
                ? new Dictionary<long, long>()
                : connection.PageDimensions
                        .Keys
                        .SelectMany(i => connection.PageDimensions[i].Select(d => (i.ID, d.ID)))
                        .ToDictionary(d => d.Item2, d => d.Item1);
        
        public static long? GetSubType(this LineItemFormat format)
        {
            switch (format.DataType)
            {
                case DataType.Number: return (long?)format.NumberType;
                // Datetime and Date both report TimespanType, and any data type not listed returns
                // null.
                case DataType.Datetime: return (long?)format.TimespanType;
                case DataType.Date: return (long?)format.TimespanType;
                case DataType.Text: return (long?)format.TextType;
                case DataType.Dimension: return format.DimensionAid;

                default: return null;
            }
        }

        /// <summary>
        /// Splits a dimension entry into the dimension's id and its member list.
        /// </summary>
        public static void Deconstruct(this KeyValuePair<IPivotable, IList<IDimensionMetaData>> entry, out long id, out IList<IDimensionMetaData> members)
        {
            // Allows tuple deconstruction such as foreach (var (id, members) in dims), and a null
            // Key throws when ID is read.
            id = entry.Key.ID;
            members = entry.Value;
        }
    }
}
