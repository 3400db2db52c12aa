/*
 * Defines the BOOLEAN derived format, which has no settings, so one shared instance built by the
 * static constructor serves callers.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class BooleanFormat : DerivedFormat
    {
        public static BooleanFormat DEFAULT_INSTANCE { get; }

        static BooleanFormat()
        {
            DEFAULT_INSTANCE = new BooleanFormat();
        }

        private BooleanFormat()
            : base(DataType.BOOLEAN)
        {
        }
    }
}
