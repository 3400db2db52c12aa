/*
 * Json.NET converter that writes any IGrouping<TKey, TElement> as an object with its key and an
 * array of its elements, and reads that object back into a CoreLib.Grouping. Both directions find
 * the closed IGrouping interface of the type at hand and close the private KeyValuesGroup<,> over
 * its type arguments, so the serializer handles a plain class with Key and Values properties.
 * Elements go through the same serializer, so any converters registered on it apply to them.
 */
namespace Dorrilia.Integrations.Connection.Persistence
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using Newtonsoft.Json;

    public class GroupingConverter : JsonConverter
    {
        /// <summary>
        /// Accepts the type itself when it is a closed IGrouping&lt;,&gt;, else the single such
        /// interface among those it implements; a type implementing two different closed IGrouping
        /// interfaces makes SingleOrDefault throw instead of returning false.
        /// </summary>
        private bool TryGetIGrouping(Type fromType, out Type groupingType)
        {
            // ...is the type that we're converting a grouping already
            if (fromType.IsInterface &&
                fromType.IsGenericType &&
                fromType.GetGenericTypeDefinition() == typeof(IGrouping<,>))
            {
                groupingType = fromType;
                return true;
            }

            // ...if not, search the types that it inherits
            var interfaces = fromType.FindInterfaces((type, _) =>
                type.IsGenericType &&
                type.GetGenericTypeDefinition() == typeof(IGrouping<,>), null);

            // ...if we can't find one... well, that sucks
            groupingType = interfaces.SingleOrDefault();
            return groupingType != null;
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;

        /// <summary>
        /// PageConnectionGroup derives from Grouping and passes this check too, so when both
        /// converters are registered their order in the serializer's converters list decides which
        /// one handles it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            return TryGetIGrouping(objectType, out var _);
        }

        /// <summary>
        /// For IGrouping&lt;long, (long, bool, int?, long?)&gt; this reads an object such as
        /// {"Key": 12, "Values": [...]}. A JSON null gives null; otherwise the result is always a
        /// plain CoreLib.Grouping, whatever concrete type was written.
        /// </summary>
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

            // if our type isn't a grouping, something's gone horribly wrong
            if (!TryGetIGrouping(objectType, out var groupingType))
            {
                throw new ArgumentException(objectType.Name + " is not an " + typeof(IGrouping<,>).Name);
            }

            // we can take advantage of the fact that a grouping is essentially a Tuple<TKey, IEnumerable<T>>
            var keyedGroupType = typeof(KeyValuesGroup<,>).MakeGenericType(groupingType.GetGenericArguments());
            var keyedGroup = serializer.Deserialize(reader, keyedGroupType) as KeyValuesGroup;

            // and construct our grouping from that
            return keyedGroup?.ToIGrouping();
        }

        /// <summary>
        /// The check uses the runtime type of value, so derived grouping types are accepted and
        /// written in the same two-property shape.
        /// </summary>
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

            // if our type isn't a grouping, something's gone horribly wrong
            var valueType = value.GetType();
            if (!TryGetIGrouping(valueType, out var groupingType))
            {
                throw new ArgumentException(valueType.Name + " is not an " + typeof(IGrouping<,>).Name);
            }

            // populate our special object...
            var keyedGroupType = typeof(KeyValuesGroup<,>).MakeGenericType(groupingType.GetGenericArguments());
            // The closed KeyValuesGroup is created through its parameterless constructor and
            // filled afterwards.
            var keyedGroup = Activator.CreateInstance(keyedGroupType) as KeyValuesGroup;
            keyedGroup!.PopulateFromIGrouping(value);

            // ...which then serializes much like a standard Tuple
            serializer.Serialize(writer, keyedGroup);
        }

        /// <summary>
        /// The non-generic base lets the converter call the conversions on a type closed through
        /// reflection without knowing TKey or TElement at compile time.
        /// </summary>
        private abstract class KeyValuesGroup
        {
            public abstract object ToIGrouping();

            public abstract void PopulateFromIGrouping(object grouping);
        }

        private class KeyValuesGroup<TKey, TElement> : KeyValuesGroup
        {
            public TKey Key { get; set; }
            public System.Collections.Generic.IEnumerable<TElement> Values { get; set; }

            public override object ToIGrouping()
            {
                return new CoreLib.Grouping<TKey, TElement>(Key, Values);
            }

            public override void PopulateFromIGrouping(object grouping)
            {
                var keyedGrouping = (IGrouping<TKey, TElement>)grouping;
                Key = keyedGrouping.Key;
                // Enumerates the grouping once, so Values is a finished array when serialized.
                Values = keyedGrouping.ToArray();
            }
        }
    }
}
