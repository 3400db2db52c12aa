/*
 * Json.NET converter for PageConnectionGroup that writes it as a flat object with Key,
 * DimensionName, SelectedMemberId, SelectedMemberName and Values, and rebuilds the group through
 * its constructor on read. The private KeyValuesGroup is the shape the serializer actually reads
 * and writes. IsComplete is computed, so it is not stored.
 */
namespace Dorrilia.Integrations.Connection.Persistence
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Newtonsoft.Json;

    public class PageConnectionGroupConverter : JsonConverter
    {
        private class KeyValuesGroup
        {
            /// <summary>
            /// Lets the serializer create an empty instance and then fill its properties on read.
            /// </summary>
            public KeyValuesGroup()
            {
            }

            public KeyValuesGroup(PageConnectionGroup group)
            {
                Key = group.Key;
                DimensionName = group.DimensionName;
                SelectedMemberId = group.SelectedMemberId;
                SelectedMemberName = group.SelectedMemberName;
                // Enumerates the group's elements once into an array for serialization.
                Values = group.ToArray();
            }

            public long Key { get; set; }
            public virtual string DimensionName { get; set; }
            public virtual long SelectedMemberId { get; set; }
            public virtual string SelectedMemberName { get; set; }
            public IEnumerable<(long MemberId, bool IsSelected, int? TableId, long? ParentId)> Values { get; set; }

            public object ToPageConnectionGroup()
            {
                return new PageConnectionGroup(Key, DimensionName, SelectedMemberId, SelectedMemberName, Values);
            }
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;

        /// <summary>
        /// Matches the exact type only, so a class derived from PageConnectionGroup is not taken by
        /// this converter, and WriteJson rejects one if called directly.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            return objectType == typeof(PageConnectionGroup);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            if (objectType != typeof(PageConnectionGroup))
            {
                throw new ArgumentException(objectType.Name + " is not a PageConnectionGroup");
            }

            // A JSON null yields null and the method returns null; otherwise the group is rebuilt
            // from the stored key, names, selected id and elements.
            var keyedGroup = serializer.Deserialize(reader, typeof(KeyValuesGroup)) as KeyValuesGroup;

            // and construct our grouping from that
            return keyedGroup?.ToPageConnectionGroup();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            if (value.GetType() != typeof(PageConnectionGroup))
            {
                throw new ArgumentException(value.GetType().Name + " is not a PageConnectionGroup");
            }

            var keyedGroup = new KeyValuesGroup((PageConnectionGroup)value);

            // ...which then serializes much like a standard Tuple
            serializer.Serialize(writer, keyedGroup);
        }
    }
}
