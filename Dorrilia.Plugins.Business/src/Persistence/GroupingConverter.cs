/*
 * Lets Json.NET read and write any type that implements IGrouping<TKey,TElement>. Writing copies
 * the grouping's key and elements into a generic KeyValuesGroup closed at runtime and serializes
 * that. Reading deserializes the same closed type and turns it back into a Grouping.
 * TryGetIGrouping finds the closed IGrouping interface, whose generic arguments drive both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorrilia.CoreLib;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Business.Persistence
{
    public class GroupingConverter : JsonConverter
    {
        /// <summary>
        /// The non-generic base lets the converter call the conversion methods on an instance whose
        /// generic arguments are only known at runtime.
        /// </summary>
        private abstract class KeyValuesGroup
        {
            public abstract object ToIGrouping();

            public abstract void PopulateFromIGrouping(object grouping);
        }

        private class KeyValuesGroup<TKey, TElement> : KeyValuesGroup
        {
            public TKey Key { get; set; }
            public IEnumerable<TElement> Values { get; set; }

            public override object ToIGrouping()
            {
                return new Grouping<TKey, TElement>(Key, Values);
            }

            public override void PopulateFromIGrouping(object grouping)
            {
                Key = ((IGrouping<TKey, TElement>) grouping).Key;
                // ToArray takes the elements once into a concrete array, so the serializer writes
                // a fixed sequence rather than re-enumerating the grouping.
                Values = ((IGrouping<TKey, TElement>) grouping).ToArray();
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

            return TryGetIGrouping(objectType, out _);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            if (objectType == null) throw new ArgumentNullException(nameof(objectType));
            if (serializer == null) throw new ArgumentNullException(nameof(serializer));

            if (!TryGetIGrouping(objectType, out var groupingType))
                throw new ArgumentException($"{objectType.Name} is not an {typeof(IGrouping<,>).Name}");


            // For an IGrouping<string, int>, the arguments string and int give
            // KeyValuesGroup<string, int> as the type to deserialize.
            var groupType = typeof(KeyValuesGroup<,>).MakeGenericType(groupingType.GetGenericArguments());
            // A JSON null deserializes to null, and null is then returned instead of a grouping.
            return (serializer.Deserialize(reader, groupType) as KeyValuesGroup)?.ToIGrouping();
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            if (serializer == null) throw new ArgumentNullException(nameof(serializer));

            if (!TryGetIGrouping(value.GetType(), out var groupingType))
                throw new ArgumentException($"{value.GetType().Name} is not an {typeof(IGrouping<,>).Name}");

            // The type is built from the value's runtime interface, so it is created through
            // reflection with its parameterless constructor.
            var toSerialize = Activator.CreateInstance(typeof(KeyValuesGroup<,>).MakeGenericType(groupingType.GetGenericArguments()));
            (toSerialize as KeyValuesGroup).PopulateFromIGrouping(value);
            serializer.Serialize(writer, toSerialize);
        }

        private bool TryGetIGrouping(Type fromType, out Type groupingType)
        {
            // FindInterfaces only lists interfaces a type implements, not the type itself, so a
            // requested IGrouping interface type has to be matched here first.
            if (fromType.IsInterface && fromType.IsGenericType && fromType.GetGenericTypeDefinition() == typeof(IGrouping<,>))
            {
                groupingType = fromType;
                return true;
            }
            var interfaces = fromType.FindInterfaces(
                (type, _) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IGrouping<,>), null);
            // No match gives null and false; a type implementing IGrouping with two different
            // argument pairs makes SingleOrDefault throw.
            groupingType = interfaces.SingleOrDefault();
            return groupingType != null;
        }
    }
}
