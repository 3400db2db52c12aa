using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorrilia.CoreLib
{
    /// <summary>
    /// Encapsulates the string value
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class StringValueAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StringValueAttribute(string value)
        {
            // Null is accepted; ToStringValue then falls back to the field name.
            Value = value;
        }

        /// <summary>
        /// The value
        /// </summary>
        public string Value { get; }
    }
}
