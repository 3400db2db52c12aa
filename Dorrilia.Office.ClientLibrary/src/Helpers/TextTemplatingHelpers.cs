/*
 * Converts between the wizard's stored text templates and their parts. CreateTextTemplatingHelper
 * writes and recognises three markers: a cell serialised as CellTemplate XML, a page dimension by
 * id, and a custom field by its type's description. FlowDocumentHelper scans a template with one
 * combined pattern to rebuild the preview paragraph. Along the way it deserialises cells and looks
 * up dimensions among the request's selected ones. TextRangeHelper and FormattingHelper put
 * formatting on PowerPoint text, either copied from the wizard's first run or fixed for table
 * cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Serialization;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.UI.Controls;
using Microsoft.Office.Core;

namespace Dorrilia.Office.ClientLibrary.Helpers
{
    /// <summary>
    /// The markers a text template holds: a cell is its serialised CellTemplate element, a page dimension is
    /// "{PageDimension:id}" and a custom field is "{CustomField:guid}"; everything else is plain text.
    /// </summary>
    public static class CreateTextTemplatingHelper
    {
        /// <summary>
        /// The lazy ".*?" stops at the first closing tag, so two cells in one template give two
        /// matches. Singleline lets cell XML that spans lines still match.
        /// </summary>
        public static readonly Regex SerialisedCellTemplateRegex = new Regex(@"(?<Row><CellTemplate>.*?</CellTemplate>)", RegexOptions.Singleline);

        public static readonly Regex PageDimensionTemplateRegex = new Regex(@"\{PageDimension:(?<DimensionId>\d+)\}");

        /// <summary>
        /// Built once and shared by serialising, the CanDeserialize check and deserialising.
        /// </summary>
        private static readonly XmlSerializer CellTemplateSerializer = new XmlSerializer(typeof(CellTemplate));

        /// <summary>Matches the marker of any custom field type; group 1 is the field type's guid.</summary>
        public static Regex GenerateRegexForCustomField()
        {
            // Each description is escaped and joined with "|". For example, descriptions A and B
            // give "\{CustomField:(A|B)\}". IgnoreCase lets guid letters match in either case.
            var guids = Enum.GetValues(typeof(CustomFieldTypes)).Cast<CustomFieldTypes>().Select(t => Regex.Escape(t.GetDescription()));
            return new Regex(@"\{CustomField:(" + string.Join("|", guids) + @")\}", RegexOptions.IgnoreCase);
        }

        public static string GetCellTemplate(List<long> rowEntityLongIds, List<long> columnEntityLongIds, string cellContent)
        {
            var template = new CellTemplate { RowEntityLongIds = rowEntityLongIds, ColumnEntityLongIds = columnEntityLongIds, DefaultValue = cellContent };
            using (var text = new StringWriter())
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // The omitted declaration and the empty namespace set leave a bare <CellTemplate>
                // element with no xmlns attribute. That is the exact opening tag
                // SerialisedCellTemplateRegex looks for.
                CellTemplateSerializer.Serialize(writer, template, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                // Flushes the writer's buffer before the StringWriter is read; otherwise the
                // output could be incomplete.
                writer.Flush();
                return text.ToString();
            }
        }

        /// <summary>
        /// Doubled braces are literal braces, so dimension 42 gives "{PageDimension:42}".
        /// </summary>
        public static string GetPageDimensionTemplate(long dimensionId) => $"{{PageDimension:{dimensionId}}}";

        public static string GetCustomFieldTextTemplate(CustomFieldTypes fieldType) => $"{{CustomField:{fieldType.GetDescription()}}}";

        public static bool CanDeserialiseToCellTemplate(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                try
                {
                    // CanDeserialize only checks whether the reader sits on an element the
                    // serializer can read. The rest of the XML is not validated. Malformed input
                    // that throws XmlException gives false.
                    return CellTemplateSerializer.CanDeserialize(reader);
                }
                catch (XmlException)
                {
                    return false;
                }
            }
        }

        public static CellTemplate DeserialiseToCellTemplate(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // Unlike the check above, failures are not caught here; XmlSerializer.Deserialize
                // reports unfitting input by throwing.
                return (CellTemplate)CellTemplateSerializer.Deserialize(reader);
            }
        }
    }

    public static class TextRangeHelper
    {
        /// <summary>
        /// Gives the shape's text the weight, style and size of the document's first run (WPF units to points).
        /// </summary>
        public static void ApplyFormattingFromFlowDocument(Microsoft.Office.Interop.PowerPoint.TextRange textRange, object document)
        {
            // Takes the first Run of any paragraph in document order, skipping other blocks and
            // inlines. A document that is not a FlowDocument yields null through the as cast.
            var run = (document as FlowDocument)?.Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines).OfType<Run>().FirstOrDefault();
            if (textRange == null || run == null)
            {
                return;
            }

            // Bold from OpenType weight 700 up: SemiBold (600) stays plain, ExtraBold (800) is
            // bold.
            textRange.Font.Bold = run.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight() ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            textRange.Font.Italic = run.FontStyle == FontStyles.Italic ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            // WPF sizes are in 1/96 inch and points are 1/72 inch, so 16 WPF units become 12 pt.
            textRange.Font.Size = (float)(run.FontSize * 0.75);
        }
    }

    public static class FlowDocumentHelper
    {
        /// <summary>
        /// The three patterns become alternatives of one pattern, keeping the Row and DimensionId
        /// names. Singleline covers multi-line cell XML, and IgnoreCase now applies to all three
        /// markers.
        /// </summary>
        private static readonly Regex AnyMarkerRegex = new Regex(
            $"{CreateTextTemplatingHelper.SerialisedCellTemplateRegex}|{CreateTextTemplatingHelper.PageDimensionTemplateRegex}|{CreateTextTemplatingHelper.GenerateRegexForCustomField()}",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Turns a text template back into the wizard's preview paragraph: plain text stays text, each marker
        /// becomes a "[name]" element whose id is listed in the matching out list.
        /// </summary>
        public static Paragraph BuildFlowDocumentParagraph(BuilderConstructTextRequest request, out IList<CellDetails> cells,
            out IList<DimensionDetails> dimensions, out IList<CustomTextFieldMapping> customFields)
        {
            // The out lists always start empty. A template without markers leaves them empty and
            // yields one Run holding the whole text.
            cells = new List<CellDetails>();
            dimensions = new List<DimensionDetails>();
            customFields = new List<CustomTextFieldMapping>();
            var paragraph = new Paragraph();
            var template = request.TextTemplate ?? string.Empty;
            var position = 0;

            foreach (Match match in AnyMarkerRegex.Matches(template))
            {
                // The text between the previous marker's end and this marker becomes a Run; two
                // adjacent markers add an empty Run.
                paragraph.Inlines.Add(new Run(template.Substring(position, match.Index - position)));
                position = match.Index + match.Length;
                // A fresh guid links the preview control, its container's tag and the out-list
                // entry. It is not read from the template, so it differs on every call.
                var id = Guid.NewGuid();
                Guid? reference = null;
                string text;

                if (match.Groups["Row"].Success)
                {
                    var cell = CreateTextTemplatingHelper.DeserialiseToCellTemplate(match.Value);
                    cells.Add(new CellDetails { Id = id, RowEntityLongIds = cell.RowEntityLongIds, ColumnEntityLongIds = cell.ColumnEntityLongIds, DefaultValue = cell.DefaultValue });
                    text = cell.DefaultValue;
                }
                else if (match.Groups["DimensionId"].Success)
                {
                    // Single throws when the id is missing from the request's selected dimensions
                    // or appears more than once. long.Parse throws on digits beyond the long
                    // range.
                    var dimension = request.SelectedDimensions.Single(d => d.Id == long.Parse(match.Groups["DimensionId"].Value));
                    dimensions.Add(new DimensionDetails(dimension.ModelDimension, dimension.SelectedItemId, id));
                    // Empty when the chosen item is not among the list items, which shows as "[]".
                    text = dimension.SelectedItemName;
                }
                else
                {
                    // The custom field's parentheses are the only unnamed group in the combined
                    // pattern. .NET numbers unnamed groups before named ones, so Groups[1] holds
                    // the field type's description.
                    var fieldType = EnumHelper.GetValueFromDescription<CustomFieldTypes>(match.Groups[1].Value);
                    // The description is parsed as a guid, which becomes both CustomFieldId and
                    // the container's reference; Guid.Parse throws on any other text.
                    reference = Guid.Parse(fieldType.GetDescription());
                    customFields.Add(new CustomTextFieldMapping { InstanceId = id, CustomFieldId = reference.Value });
                    text = fieldType.ToString();
                }

                // The control's Tag is the bare id. The container's Tag pairs it with the
                // reference, which stays null for cells and dimensions.
                paragraph.Inlines.Add(new InlineUIContainer(new PreviewAddedTextControl { Text = $"[{text}]", Tag = id })
                {
                    Tag = new InlineElementData(id, reference)
                });
            }

            // Adds the text after the last marker; this is an empty Run when the template ends
            // with a marker.
            paragraph.Inlines.Add(new Run(template.Substring(position)));
            return paragraph;
        }
    }

    public static class FormattingHelper
    {
        /// <summary>
        /// Table cell text: 12pt, headers bold, data cells that have a number format right-aligned.
        /// </summary>
        public static void FormatCells(Microsoft.Office.Interop.PowerPoint.TextFrame textFrame, CellFormatTypes cellFormatType, bool hasFormatString)
        {
            textFrame.TextRange.Font.Size = 12;
            // Only Data is treated as a data cell; every other format type is bold like a header.
            textFrame.TextRange.Font.Bold = cellFormatType == CellFormatTypes.Data ? MsoTriState.msoFalse : MsoTriState.msoTrue;
            // Alignment changes only for data cells with a format string; other cells keep their
            // current alignment.
            if (cellFormatType == CellFormatTypes.Data && hasFormatString)
            {
                textFrame.TextRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.PowerPoint.PpParagraphAlignment.ppAlignRight;
            }
        }
    }
}
