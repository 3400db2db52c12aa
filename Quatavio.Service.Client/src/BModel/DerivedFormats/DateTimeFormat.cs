/*
 * Defines the DATETIME derived format, which records a PeriodType, so each instance is built with
 * its own period type instead of sharing one.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class DateTimeFormat : DerivedFormat
    {
        [DataMember]
        public PeriodType periodType;

        private DateTimeFormat()
            : base(DataType.DATETIME)
        {
        }

        public DateTimeFormat(PeriodType periodType)
            : this()
        {
            this.periodType = periodType;
        }
    }
}
