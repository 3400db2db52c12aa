/*
 * JSON.NET converter that deserializes a value as one fixed type and can then pass it through a
 * static projection method, for example to map one enum onto another. The projection method is
 * found by reflection and compiled once in the constructor into a delegate, and ReadJson calls
 * that delegate on each value. CanConvert accepts any type, and writing is not supported.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    /// <summary>
    /// Helps to convert JSON data to specified type
    /// </summary>
    public class ChangeTypeConverter : JsonConverter {
        /// <summary>
        /// convertTo is the type the JSON is read as; projector stays null when no projection
        /// method was given.
        /// </summary>
        private Type convertTo;
        private Func<object, object> projector;

        public ChangeTypeConverter(Type convertTo) {
            if(convertTo == null) {
                throw new ArgumentNullException(nameof(convertTo));
            }

            this.convertTo = convertTo;
        }

        /// <summary>
        /// The method must be public, static and take exactly one parameter of type convertTo.
        /// GetMethod is asked for that exact signature, so an overload with another parameter type
        /// is not matched.
        /// </summary>
        public ChangeTypeConverter(Type convertTo, Type projectionMethodDeclaringType, string projectionMethodName) {
            if(convertTo == null) {
                throw new ArgumentNullException(nameof(convertTo));
            }

            if(projectionMethodDeclaringType == null) {
                throw new ArgumentNullException(nameof(projectionMethodDeclaringType));
            }

            if(projectionMethodName == null) {
                throw new ArgumentNullException(nameof(projectionMethodName));
            }

            var projectionMethod = projectionMethodDeclaringType.GetMethod(projectionMethodName,
                                                                           BindingFlags.Static | BindingFlags.Public,
                                                                           null,
                                                                           new[] {convertTo},
                                                                           null);

            if(projectionMethod == null || projectionMethod.GetParameters().Single().ParameterType != convertTo) {
                throw new ArgumentException(
                                            $"Cannot find static method {projectionMethodName} " +
                                            $"in type {projectionMethodDeclaringType.Name} " +
                                            $"with exactly one parameter of type {convertTo.Name}.");
            }

            this.convertTo = convertTo;
            // Builds (object o) => (object) Method((convertTo) o) and compiles it, so each read
            // calls the method through a delegate rather than MethodInfo.Invoke. A value-type
            // result is boxed by the outer Convert.
            var input = Expression.Parameter(typeof(object));
            var convertedInput = Expression.Convert(input, convertTo);
            var projectionCall = Expression.Call(projectionMethod, convertedInput);
            var convertedOutput = Expression.Convert(projectionCall, typeof(object));
            var projection = (Expression<Func<object, object>>) Expression.Lambda(convertedOutput, input);

            this.projector = projection.Compile();
        }

        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType) {
            return true;
        }

        public override object ReadJson(JsonReader reader,
                                        Type objectType,
                                        object existingValue,
                                        JsonSerializer serializer) {
            // The token is read as convertTo whatever objectType is; the member being set receives
            // the projected value, or the raw one when there is no projector.
            var value = serializer.Deserialize(reader, this.convertTo);

            if(this.projector != null) {
                value = this.projector(value);
            }

            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotImplementedException();
        }
    }
}
