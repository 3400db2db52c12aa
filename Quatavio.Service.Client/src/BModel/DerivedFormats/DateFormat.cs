/*
 * Defines the DATE derived format, which has no settings, so one shared instance built by the
 * static constructor serves callers.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class DateFormat : DerivedFormat
    {
        public static DateFormat DEFAULT_INSTANCE { get; }

        static DateFormat()
        {
            DEFAULT_INSTANCE = new DateFormat();
        }

        private DateFormat()
            : base(DataType.DATE)
        {
        }
    }
}
