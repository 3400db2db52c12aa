/*
 * Reflection helpers for enums and aggregate exceptions: ToStringValue renders an enum value as
 * the StringValueAttribute text or member name of each matching member, and
 * TryParseStringValueAttribute maps such text or a member name back to a value, both reading the
 * attribute from the enum's fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace Dorrilia.CoreLib
{
    public static class Extensions
    {
        public static Exception ToFlattened(this AggregateException ex)
        {
            var flatten = ex.Flatten();
            // The flattened aggregate is kept as the inner exception, so every original failure
            // remains reachable.
            return new Exception(flatten.Message, flatten);
        }

        /// <summary>
        /// Returns the string representation of an enum where the string will be specified in the format
        /// </summary>
        /// <returns>
        /// One known value: <see cref="StringValueAttribute"/>. 
        /// Otherwise the value from <see cref="Enum.ToString()"/> if any
        /// </returns>
        public static string ToStringValue(this Enum @enum, string separator = null)
        {
            if (@enum == null) throw new ArgumentNullException("enum");

            separator = separator ?? string.Empty;
            var isFlagged = @enum.GetType().GetCustomAttributes(typeof(FlagsAttribute), false).Any();

            var tmp = Enum.GetValues(@enum.GetType()).Cast<Enum>();
            // Flags enums keep each member whose bits are all set in the value, and a zero member
            // only for a zero value; other enums keep members with an equal value. Example: A=1,
            // B=2, C=4, value 3 and separator "|" give "A|B"; a value matching no member gives an
            // empty string.
            var enums = tmp.Where(enumValue => isFlagged
                ? @enum.AsInt32() != 0 || enumValue.AsInt32() != 0
                    ? enumValue.AsInt32() != 0
                        ? (@enum.AsInt32() & enumValue.AsInt32()) == enumValue.AsInt32()
                        : false
                    : true
                : @enum.AsInt32() == enumValue.AsInt32());
            
            var values = enums.Select(ToStringValue);

            var result = string.Join(separator, values);
            return result;
        }

        private static string ToStringValue(this Enum @enum)
        {
            // With no field of the ToString name, fi is null and the plain name is returned.
            var fi = @enum.GetType().GetField(@enum.ToString());
            var value = fi?.GetCustomAttributes(typeof(StringValueAttribute), false).Cast<StringValueAttribute>().FirstOrDefault()?.Value;
            return value ?? @enum.ToString();
        }

        private static int AsInt32(this Enum @enum)
        {
            // Throws OverflowException for members outside the Int32 range.
            return Convert.ToInt32(@enum);
        }

        public static bool TryParseStringValueAttribute<T>(this string name, out T result)
            where T : struct
        {
            if (name == null) throw new ArgumentNullException("name");

            var type = typeof(T);
            if (!type.IsEnum) throw new InvalidOperationException();

            // Attribute text is matched first and case-sensitively, so it wins over a member whose
            // name equals it.
            var value = (
                from field in type.GetFields()
                let attr = Attribute.GetCustomAttribute(field, typeof(StringValueAttribute)) as StringValueAttribute
                where attr?.Value == name
                select field).FirstOrDefault();

            // If masked value wasn't found, try straight
            value = value ?? (from field in type.GetFields() where field.Name == name select field).FirstOrDefault();

            if (value != null)
            {
                result = (T)value.GetValue(null);
                return true;
            }

            result = default(T);
            return false;
        }
    }
}
