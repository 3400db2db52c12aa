/*
 * Maps an enum value to the member of another enum that has the same integer value.
 */
using System;
using System.Linq;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    /// <summary>
    /// Helps to convert  value from one enum to another
    /// </summary>
    public static class EnumProjector<TFrom, TTo> where TFrom: struct, IConvertible
                                                  where TTo : struct, IConvertible {
        public static TTo Project(TFrom from) {
            if (!typeof(TTo).IsEnum) {
                throw new ArgumentException($"{typeof(TTo).Name} is not an enum");
            }

            if (!typeof(TFrom).IsEnum) {
                throw new ArgumentException($"{typeof(TFrom).Name} is not an enum");
            }

            // Values are compared as integers, not names: the source is read through ToInt32, each
            // target member is unboxed as int, and Single throws unless exactly one target member
            // matches. Example: a source value of 2 maps to the target member whose value is 2.
            return (TTo) Enum.GetValues(typeof(TTo)).Cast<object>().Single(x => (int) x == from.ToInt32(null));
        }
    }
}
