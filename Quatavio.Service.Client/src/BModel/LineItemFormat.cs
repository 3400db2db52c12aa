/*
 * Holds a line item's format settings as received in JSON and converts them into a typed
 * DerivedFormat. The data type is stored as a DataType enum but exposed as a string property. Text
 * coming in goes through ToDataType, and text going out comes from the enum's ToString.
 * GetDerivedFormat picks the DerivedFormat subclass from that type and copies only the settings
 * that subclass uses.
 */
using System;
using Quatavio.Service.Client.BModel.DerivedFormats;

namespace Quatavio.Service.Client.BModel
{
    public class LineItemFormat
    {
        /// <summary>
        /// Starting at NONE means a format whose DataType is never set yields NoneFormat from
        /// GetDerivedFormat.
        /// </summary>
        public LineItemFormat()
        {
            _dataType = Quatavio.Service.Client.BModel.DataType.NONE;
        }

        public DataType GetDataType()
        {
            return _dataType;
        }

        private DataType _dataType { get; set; }

        public string DataType
        {
            get => _dataType.ToString();
            // Setting "LIST" stores ENTITY, and reading it back gives "ENTITY". Unknown names
            // store NONE. A null value throws inside ToDataType.
            set => _dataType = value.ToDataType();
        }

        public int MinimumSignificantDigits { get; set; }
        public int DecimalPlaces { get; set; }
        /// <summary>
        /// These seven nullable settings are cast to their non-nullable types for NUMBER, so every
        /// one of them must be set: a null one throws InvalidOperationException in
        /// GetDerivedFormat.
        /// </summary>
        public DecimalSeparator? DecimalSeparator { get; set; }
        public GroupingSeparator? GroupingSeparator { get; set; }
        public NegativeNumberNotation? NegativeNumberNotation { get; set; }
        public UnitsType? UnitsType { get; set; }
        public UnitsDisplayType? UnitsDisplayType { get; set; }
        public ZeroFormat? ZeroFormat { get; set; }
        public ComparisonFavourability? ComparisonIncrease { get; set; }
        public PeriodType PeriodType { get; set; }
        public TextType TextType { get; set; }
        public string CurrencyCode { get; set; }
        public string CustomUnits { get; set; }


        public string HierarchyId { get; set; }
        public long HierarchyEntityLongId { get; set; }

        public long DimensionAid { get; set; }

        /// <summary>
        /// Each check converts the DataType string back to the enum, so the choice follows the
        /// stored enum. BOOLEAN, DATE and NONE return shared static instances, while DATETIME,
        /// NUMBER, TEXT and ENTITY build new objects. FORMAT, SUMMARY and the four MULTISELECT
        /// types match no branch and reach the exception.
        /// </summary>
        public DerivedFormat GetDerivedFormat()
        {
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.BOOLEAN) return BooleanFormat.DEFAULT_INSTANCE;
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.DATE) return DateFormat.DEFAULT_INSTANCE;
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.DATETIME) return new DateTimeFormat(this.PeriodType);
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.NONE) return NoneFormat.DEFAULT_INSTANCE;
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.NUMBER) return new NumberFormat(this.MinimumSignificantDigits, this.DecimalPlaces, (DecimalSeparator)this.DecimalSeparator, (GroupingSeparator)this.GroupingSeparator, (NegativeNumberNotation)this.NegativeNumberNotation, (UnitsType)this.UnitsType, (UnitsDisplayType)this.UnitsDisplayType, this.CurrencyCode, this.CustomUnits, (ZeroFormat)this.ZeroFormat, (ComparisonFavourability)this.ComparisonIncrease);
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.TEXT) return new TextFormat(this.TextType);
            // ENTITY uses DimensionAid as the long id; HierarchyId and HierarchyEntityLongId are
            // not read here.
            if (this.DataType.ToDataType() == Quatavio.Service.Client.BModel.DataType.ENTITY) return new EntityLongIdFormat(this.DimensionAid);
            throw new Exception("Unable to get a derived type for dataType:" + this.DataType.ToString());
        }
    }
}
