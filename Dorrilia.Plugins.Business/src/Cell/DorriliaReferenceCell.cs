/*
 * Represents a spreadsheet cell that points at a dimension member by ID. The cell is stored as an
 * Excel formula of the form =CHOOSE(2, "id", "label"), so Excel shows the label while the ID can
 * still be read back from the formula text. TryParse reverses this: it takes the ID from between
 * the first pair of quotes and resolves it against a lookup of known members. The constructor
 * builds the formula from the member's ID and label.
 */
namespace Dorrilia.Plugins.Business.Cell
{
    using Dorrilia.Plugins.Data.Models;
    using Dorrilia.Spreadsheet.Cell;
    using Dorrilia.Spreadsheet.Cell.Styling;
    using Dorrilia.Spreadsheet.Excel.Cell;
    using Dorrilia.Spreadsheet.Sheet;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public class DorriliaReferenceCell : ValueCellBase<long>, IFormulaCell
    {
        /// <summary>
        /// Matches only the start of the formula GetFormula writes, up to the quoted, optionally
        /// negative integer ID; the label part is never checked.
        /// </summary>
        internal static Regex ReferencePattern = new Regex(@"^=CHOOSE\(2, ""-?\d+"",", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        const string _Format = @"General";
        const CellType _cellType = CellType.Reference;

        public static bool TryParse(ISheet sheet, object value, string format, IDictionary<long, IDimensionMetaData> validIDs, out DorriliaReferenceCell cell)
        {
            if (sheet == null) { throw new ArgumentNullException(nameof(sheet)); }
            if (validIDs == null) { throw new ArgumentNullException(nameof(validIDs)); }

            cell = null;

            if (!(value is string) || value == null) { return false; }

            // Values under the "@" text format stay plain text. Example: =CHOOSE(2, "42", "Sales")
            // gives refIDStr "42".
            if (format != "@" && ReferencePattern.IsMatch((string)value))
            {
                var refIDStartPosition = ((string)value).IndexOf('"') + 1;
                var refIDEndPosition = ((string)value).IndexOf('"', refIDStartPosition);
                var refIDStr = ((string)value).Substring(refIDStartPosition, (refIDEndPosition - refIDStartPosition));
                var refID = long.Parse(refIDStr);

                // IDs of zero or below skip the lookup and get a bare member carrying only the ID,
                // so such a cell parses even when the ID is absent from validIDs.
                if (refID <= 0)
                {
                    cell = new DorriliaReferenceCell(sheet, new DimensionMember
                    {
                        ID = refID,
                    });

                    return true;
                }

                // A positive ID not in validIDs makes the parse fail with cell still null.
                if (!validIDs.ContainsKey(refID)) { return false; }

                cell = new DorriliaReferenceCell(sheet, validIDs[refID]);

                return true;
            }

            return false;
        }

        public DorriliaReferenceCell(ISheet sheet, IDimensionMetaData metaData)
            : base(sheet, metaData?.ID ?? -1)
        {
            if (metaData == null) { throw new ArgumentNullException(nameof(metaData)); }

            this.MetaData = metaData;
            this.DisplayName = metaData.Label ?? metaData.Name;
            this.Style = CellStyle.Default;
            // Must follow the DisplayName assignment, since GetFormula reads it.
            this.Formula = this.GetFormula();
        }

        public string DisplayName { get; set; }

        public string Format { get { return _Format; } }

        public override byte GetCellType { get { return (byte)_cellType; } }

        public override bool HasWritable { get { return false; } }

        public override bool HasFormula { get { return true; } }

        public CellStyle Style { get; set; }

        internal IDimensionMetaData MetaData { get; }

        private string GetFormula()
        {
            // Double quotes are doubled, as Excel string literals require, before the length is
            // measured, so the limit counts the escaped text.
            string displayName = this.DisplayName?.Replace("\"", "\"\"");

            const int cellLimit = 255;
            // With Value 42 the fixed part is 20 characters, leaving 235 for the label. A null
            // label makes the sum null and the comparison false, so no truncation happens.
            var calculatedCellLength = $"=CHOOSE(2, \"{Value}\", \"\")".Length + displayName?.Length;
            if (calculatedCellLength > cellLimit)
            {
                displayName = displayName.Substring(0, cellLimit - $"=CHOOSE(2, \"{Value}\", \"\")".Length);
            }

            return $"=CHOOSE(2, \"{Value}\", \"{displayName}\")";
        }


        #region ExcelValue

        /// <summary>
        /// Excel receives the formula text rather than the bare ID.
        /// </summary>
        public override object GetExcelValue => Formula;

        #endregion

        #region DorriliaValue

        public override object GetDorriliaValue() => throw new NotImplementedException();

        #endregion
    }
}
