/*
 * Describes how a numeric value is shown: significant digits, decimal places, separators, negative
 * notation, units, how zero appears, and whether an increase counts as good. The full constructor
 * copies each argument into a settable property and passes DataType.NUMBER to DerivedFormat. The
 * protected parameterless constructor chains to it with fixed defaults, and the static constructor
 * builds one shared DEFAULT_INSTANCE from those defaults. Only the members marked [DataMember]
 * take part in data-contract serialization.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class NumberFormat : DerivedFormat
    {
        /// <summary>
        /// Built once by the static constructor. Its properties stay settable, so a change made
        /// through it is seen by every caller that reads DEFAULT_INSTANCE.
        /// </summary>
        public static NumberFormat DEFAULT_INSTANCE { get; }

        static NumberFormat()
        {
            DEFAULT_INSTANCE = new NumberFormat();
        }

        /// <summary>
        /// Defaults are 4 minimum significant digits, DecimalPlaces of -1, full stop decimal and
        /// comma grouping separators, and a minus sign for negatives. There are no units, with null
        /// currency code and custom units. Zero is shown as zero, and an increase is rated Good.
        /// </summary>
        protected NumberFormat()
            : this(
                4,
                -1,
                DecimalSeparator.FullStop,
                GroupingSeparator.Comma,
                NegativeNumberNotation.MinusSign,
                UnitsType.None,
                UnitsDisplayType.None,
                null,
                null,
                ZeroFormat.Zero,
                ComparisonFavourability.Good)
        {
        }

        /// <summary>
        /// No argument is checked: nulls and any int values, negative ones included, are stored
        /// exactly as given.
        /// </summary>
        public NumberFormat(
            int minimumSignificantDigits,
            int decimalPlaces,
            DecimalSeparator decimalSeparator,
            GroupingSeparator groupingSeparator,
            NegativeNumberNotation negativeNumberNotation,
            UnitsType unitsType,
            UnitsDisplayType unitsDisplayType,
            string currencyCode,
            string customUnits,
            ZeroFormat zeroFormat,
            ComparisonFavourability comparisonIncrease)
            : base(DataType.NUMBER)
        {
            MinimumSignificantDigits = minimumSignificantDigits;
            DecimalPlaces = decimalPlaces;
            DecimalSeparator = decimalSeparator;
            GroupingSeparator = groupingSeparator;
            NegativeNumberNotation = negativeNumberNotation;
            UnitsType = unitsType;
            UnitsDisplayType = unitsDisplayType;
            CurrencyCode = currencyCode;
            CustomUnits = customUnits;
            ZeroFormat = zeroFormat;
            ComparisonIncrease = comparisonIncrease;
        }

        [DataMember]
        public int MinimumSignificantDigits { get; set; }
        [DataMember]
        public int DecimalPlaces { get; set; }
        [DataMember]
        public DecimalSeparator DecimalSeparator { get; set; }
        [DataMember]
        public GroupingSeparator GroupingSeparator { get; set; }
        [DataMember]
        public NegativeNumberNotation NegativeNumberNotation { get; set; }
        [DataMember]
        public UnitsType UnitsType { get; set; }
        [DataMember]
        public UnitsDisplayType UnitsDisplayType { get; set; }
        [DataMember]
        public string CurrencyCode { get; set; }
        [DataMember]
        public string CustomUnits { get; set; }
        [DataMember]
        public ZeroFormat ZeroFormat { get; set; }
        [DataMember]
        public ComparisonFavourability ComparisonIncrease { get; set; }
    }
}
