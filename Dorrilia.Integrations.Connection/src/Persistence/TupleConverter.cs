/*
 * Json.NET converter that stores a Tuple or ValueTuple of simple item types as one JSON string,
 * items serialized in order and joined by '|', with '|' inside strings escaped as '\|'. Each item
 * type maps to a SymetricParser registered in the static constructor, and CanConvert admits only
 * tuples whose type arguments all have one. Per tuple type a TupleHelper compiles a constructor
 * and item getters once and caches them, so reading splits the string and constructs, while
 * writing calls the getters and joins.
 */
namespace Dorrilia.Integrations.Connection.Persistence
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Newtonsoft.Json;

    public class TupleConverter : JsonConverter
    {
        /// <summary>
        /// EscapedStringParser keeps its own copies of these two characters; splitting here and
        /// escaping there only agree while they match.
        /// </summary>
        private const char Separator = '|';

        private const char Escape = '\\';

        /// <summary>
        /// Both caches are static and shared by all instances and threads; Parsers is filled only
        /// in the static constructor and read afterwards.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TupleHelper> TupleHelpers = new ConcurrentDictionary<Type, TupleHelper>();
        private static readonly ConcurrentDictionary<Type, SymetricParser> Parsers = new ConcurrentDictionary<Type, SymetricParser>();

        static TupleConverter()
        {
            Parsers.TryAdd(typeof(byte), new StandardParser<byte>());
            Parsers.TryAdd(typeof(char), new StandardParser<char>());
            Parsers.TryAdd(typeof(short), new StandardParser<short>());
            Parsers.TryAdd(typeof(int), new StandardParser<int>());
            Parsers.TryAdd(typeof(long), new StandardParser<long>());
            Parsers.TryAdd(typeof(float), new StandardParser<float>());
            Parsers.TryAdd(typeof(double), new StandardParser<double>());
            Parsers.TryAdd(typeof(decimal), new StandardParser<decimal>());
            Parsers.TryAdd(typeof(ushort), new StandardParser<ushort>());
            Parsers.TryAdd(typeof(uint), new StandardParser<uint>());
            Parsers.TryAdd(typeof(ulong), new StandardParser<ulong>());
            Parsers.TryAdd(typeof(Guid), new StandardParser<Guid>());
            Parsers.TryAdd(typeof(DateTime), new StandardParser<DateTime>());
            Parsers.TryAdd(typeof(TimeSpan), new StandardParser<TimeSpan>());
            Parsers.TryAdd(typeof(bool), new TFBooleanParser());
            Parsers.TryAdd(typeof(string), new EscapedStringParser());
            Parsers.TryAdd(typeof(int?), new NullableParser<int>());
            Parsers.TryAdd(typeof(long?), new NullableParser<long>());
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;

        public override bool CanConvert(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            if (!objectType.IsGenericType)
            {
                return false;
            }

            // Matches by interface name the ITuple interface that Tuple and ValueTuple types
            // implement; (long, bool, int?, long?) passes because all four item types have
            // parsers.
            if (!objectType.GetInterfaces().Select(x => x.Name).Contains("ITuple"))
            {
                return false;
            }

            return objectType.GetGenericArguments().All(x => Parsers.Keys.Contains(x));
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

            if (!CanConvert(objectType))
            {
                throw new ArgumentException(objectType.Name + " is not a " + nameof(System.Tuple) + " or " + nameof(ValueTuple));
            }

            // A concurrent race can build a second helper, but TryAdd keeps the first and the
            // indexer below reads that one.
            if (!TupleHelpers.ContainsKey(objectType))
            {
                TupleHelpers.TryAdd(objectType, new TupleHelper(objectType));
            }

            var helper = TupleHelpers[objectType];

            var tupleValue = serializer.Deserialize<string>(reader);

            // Zipping the string with itself shifted right by one pairs each character with the
            // one before it, so a '|' breaks only when not preceded by '\'. For "5|a\|b|T" the
            // breaks are at 1 and 6, giving [-1, 1, 6, 8] with the sentinels.
            var breakPoints = tupleValue
                .Zip(" " + tupleValue, (@char, previousChar) => @char == Separator && previousChar != Escape)
                .Select((isBreakPoint, index) => new { IsBreakPoint = isBreakPoint, Index = index })
                .Where(x => x.IsBreakPoint)
                .Select(x => x.Index)
                .Prepend(-1)
                .Append(tupleValue.Length)
                .ToArray();

            // Takes the text between neighbouring breakpoints and parses it with the parser for
            // the matching type argument; Zip stops at the shorter side. The example gives "5",
            // "a\|b" and "T", parsed as 5, "a|b" and true.
            var values = breakPoints
                .Skip(1)
                .Zip(breakPoints, (current, previous) => tupleValue.Substring(previous + 1, current - previous - 1))
                .Zip(objectType.GetGenericArguments(), (value, type) => Parsers[type].Deserialise(value))
                .ToArray();

            //Handle ValueTuple with length > 7
            //ValueTuple construction with 8+ element, need to be done in a special way.
            var arguments = objectType.GetGenericArguments();
            // With fewer segments than type arguments, trailing items get Activator's default
            // instance for value types (null for a nullable) and null for reference types.
            if (objectType.GetGenericArguments().Length != values.Length)
            {
                var defaultArguments = Enumerable.Range(values.Length, arguments.Length - values.Length)
                    .Select(i => arguments[i].IsValueType ? Activator.CreateInstance(arguments[i]) : null)
                    .ToArray();

                values = values.Concat(defaultArguments).ToArray();
            }

            return helper.Construct(values);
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

            var valueType = value.GetType();

            if (!CanConvert(value.GetType()))
            {
                throw new ArgumentException(value.GetType().Name + " is not a " + nameof(System.Tuple));
            }

            if (!TupleHelpers.ContainsKey(valueType))
            {
                TupleHelpers.TryAdd(valueType, new TupleHelper(valueType));
            }

            // Pairs the cached getters with the type arguments by position and serializes each
            // item with its type's parser.
            IEnumerable<string> stringValues = TupleHelpers[valueType].Getters
                .Zip(valueType.GetGenericArguments(), (getter, type) => new { Getter = getter, Type = type })
                .Select(x => Parsers[x.Type].Serialise(x.Getter(value)));

            // (7L, true, null, 3L) typed (long, bool, int?, long?) becomes "7|T||3".
            serializer.Serialize(writer, string.Join(Separator.ToString(), stringValues));
        }

        /// <summary>
        /// Compiled once per tuple type: a delegate building the tuple from an object[] of boxed
        /// items, and one getter per item returning it boxed.
        /// </summary>
        private class TupleHelper
        {
            private const string TuplePropertyFormat = "Item{0}";

            public TupleHelper(Type tupleType)
            {
                var genericArguments = tupleType.GetGenericArguments();

                var tupleConstructor = tupleType.GetConstructor(genericArguments);

                var arrayParam = Expression.Parameter(typeof(object[]));
                var constructorArguments = genericArguments
                    .Select((argType, index) =>
                    {
                        var constantIndex = Expression.Constant(index);
                        return Expression.Convert(Expression.ArrayAccess(arrayParam, constantIndex), argType);
                    });

                // Each array slot is cast to its item type inside the expression, so a slot of the
                // wrong type fails when the delegate runs.
                var convertCtorLambda = Expression.Lambda<Func<object[], object>>(Expression.Convert(Expression.New(tupleConstructor, constructorArguments), typeof(object)), arrayParam);
                Construct = convertCtorLambda.Compile();

                var instance = Expression.Parameter(typeof(object));
                var tupleInstance = Expression.Convert(instance, tupleType);

                MemberExpression[] properties;
                // Reference tuples expose Item1, Item2 and so on as properties and value tuples as
                // public fields, so this interface name picks property or field access.
                if (tupleType.GetInterfaces().Select(x => x.Name).Contains("ITupleInternal"))
                {
                    properties = genericArguments.Select((_, index) =>
                    {
                        var propertyinfo = tupleType.GetProperty(string.Format(TuplePropertyFormat, index + 1));
                        return Expression.Property(tupleInstance, propertyinfo);
                    }).ToArray();
                }
                else
                {
                    properties = genericArguments.Select((_, index) =>
                    {
                        var fieldinfo = tupleType.GetField(string.Format(TuplePropertyFormat, index + 1));
                        return Expression.Field(tupleInstance, fieldinfo);
                    }).ToArray();
                }

                var getters = properties
                    .Select(x => Expression.Convert(x, typeof(object)))
                    .Select(prop => Expression.Lambda<Func<object, object>>(prop, instance))
                    .ToArray();

                Getters = getters
                    .Select(x => x.Compile())
                    .ToArray();
            }

            public Func<object[], object> Construct { get; }

            public Func<object, object>[] Getters { get; }
        }

        private abstract class SymetricParser
        {
            public abstract Type OfType { get; }
            public abstract object Deserialise(string value);

            public abstract string Serialise(object value);
        }

        /// <summary>
        /// Converts to and from strings through the component model's TypeConverter for T.
        /// </summary>
        private class StandardParser<T> : SymetricParser
        {
            private TypeConverter typeConverter;

            public StandardParser()
            {
                typeConverter = TypeDescriptor.GetConverter(typeof(T));
            }

            public override Type OfType => typeof(T);

            public override string Serialise(object value) => typeConverter.ConvertTo(value, typeof(string)) as string;

            public override object Deserialise(string value) => typeConverter.ConvertFrom(value);
        }

        /// <summary>
        /// Writes "T" or "F"; on read any text other than "T", an empty segment included, is false.
        /// </summary>
        private class TFBooleanParser : SymetricParser
        {
            public override Type OfType => typeof(bool);

            public override string Serialise(object value)
            {
                if (!(bool)value)
                {
                    return "F";
                }

                return "T";
            }

            public override object Deserialise(string value) => value == "T" ? true : false;
        }

        /// <summary>
        /// A null string is written as an empty segment and reads back as an empty string, not
        /// null.
        /// </summary>
        private class EscapedStringParser : SymetricParser
        {
            private static readonly string Separator = '|'
                .ToString();

            private static readonly string Escaped = new string(new[] { '\\', '|' });

            public override Type OfType => typeof(string);

            public override string Serialise(object value) => ((string)value)?.Replace(Separator, Escaped);

            public override object Deserialise(string value) => value.Replace(Escaped, Separator);
        }

        /// <summary>
        /// Null becomes an empty segment and other values their JSON text, e.g. 42 as "42", which
        /// reading parses back as T.
        /// </summary>
        private class NullableParser<T> : SymetricParser
            where T : struct
        {
            public override Type OfType => typeof(T?);

            public override object Deserialise(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                return JsonConvert.DeserializeObject(value, typeof(T));
            }

            public override string Serialise(object value)
            {
                if (value == null)
                {
                    return string.Empty;
                }

                return JsonConvert.SerializeObject((T)value);
            }
        }
    }
}
