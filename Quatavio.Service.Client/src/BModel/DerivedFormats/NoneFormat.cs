/*
 * Defines the NONE derived format, which has no settings, so one shared instance built by the
 * static constructor serves callers.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class NoneFormat : DerivedFormat
    {
        public static NoneFormat DEFAULT_INSTANCE { get; }

        static NoneFormat()
        {
            DEFAULT_INSTANCE = new NoneFormat();
        }

        private NoneFormat()
            : base(DataType.NONE)
        {
        }
    }
}
