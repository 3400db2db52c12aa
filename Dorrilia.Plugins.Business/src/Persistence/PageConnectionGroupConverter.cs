/*
 * Lets Json.NET read and write PageConnectionGroup. Writing copies the group's key, dimension
 * name, selected member id and name, and its tuple elements into the private KeyValuesGroup and
 * serializes that. Reading deserializes KeyValuesGroup and rebuilds the group through its
 * constructor. Both directions match the exact type, so a subclass is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Business.Persistence
{
    public class PageConnectionGroupConverter : JsonConverter
    {
        private class KeyValuesGroup
        {
            public long Key { get; set; }
            public virtual string DimensionName { get; set; }
            public virtual long SelectedMemberId { get; set; }
            public virtual string SelectedMemberName { get; set; }
            /// <summary>
            /// Tuple element names are not part of the runtime type, so Json.NET sees the fields as
            /// Item1 to Item4; reordering the elements changes what stored JSON means.
            /// </summary>
            public IEnumerable<(long pivotableId, bool lineItemSubset, int? switchingListIndex, long? switchingMemberId)> Values { get; set; }

            /// <summary>
            /// Json.NET needs this constructor to create the object before setting its properties
            /// while reading.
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
                // The group is enumerated once into an array so the serialized values are fixed at
                // this point.
                Values = group.ToArray();
            }

            public object ToPageConnectionGroup()
            {
                return new PageConnectionGroup(Key, DimensionName, SelectedMemberId, SelectedMemberName, Values);
            }
        }
        public override bool CanRead => true;
        public override bool CanWrite => true;

        public override bool CanConvert(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            // Exact type equality means a type derived from PageConnectionGroup is not claimed by
            // this converter.
            return objectType == typeof(PageConnectionGroup);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            if (objectType == null) throw new ArgumentNullException(nameof(objectType));
            if (serializer == null) throw new ArgumentNullException(nameof(serializer));
            if (objectType != typeof(PageConnectionGroup))
                throw new ArgumentException($"{objectType.Name} is not a {nameof(PageConnectionGroup)}");

            // A JSON null or a payload that doesn't deserialize to KeyValuesGroup gives null here,
            // and null is then returned.
            return (serializer.Deserialize(reader, typeof(KeyValuesGroup)) as KeyValuesGroup)?.ToPageConnectionGroup();
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            if (serializer == null) throw new ArgumentNullException(nameof(serializer));
            // Matches the exact runtime type, the same rule CanConvert and ReadJson use.
            if (value.GetType() != typeof(PageConnectionGroup))
                throw new ArgumentException($"{value.GetType().Name} is not a {nameof(PageConnectionGroup)}");

            var toSerialize = new KeyValuesGroup((PageConnectionGroup) value);
            serializer.Serialize(writer, toSerialize);
        }
    }
}
