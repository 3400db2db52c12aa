using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.UI.Controls.CustomFieldTextElements;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders
{
    /// <summary>
    /// Builder class for the Text component type
    /// </summary>
    public class ComponentTextBuilder : ComponentBuilderBase
    {
        private readonly DocumentCache documentCache;

        /// <summary>
        /// Create a new instance, using the slide the shape will be added to
        /// </summary>
        /// <param name="slide">The parent slide of the new shape</param>
        public ComponentTextBuilder(DocumentCache documentCache, object slide)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            CurrentSlide = slide as Microsoft.Office.Interop.PowerPoint.Slide;
            this.documentCache = documentCache;
        }

        /// <summary>
        /// Create a new instance, using the specific shape to target for refreshing
        /// </summary>
        /// <param name="shape">The target shape for refresh</param>
        /// <param name="documentCache">The document cache used by custom fields</param>
        public ComponentTextBuilder(object shape, DocumentCache documentCache)
        {
            if (shape == null)
            {
                throw new ArgumentNullException(nameof(shape));
            }

            CurrentShape = shape as Microsoft.Office.Interop.PowerPoint.Shape;
            this.documentCache = documentCache;
        }

        /// <summary>
        /// Construct a new text shape in the PowerPoint presentation, using the associated textbox template,
        /// or use existing target shape if refreshing
        /// </summary>
        /// <param name="constructRequest">The data required to create the text</param>
        /// <param name="selectedObject">Object representing the shape selected in PowerPoint. Null if constructing a new shape</param>
        /// <param name="progressDialog">Parent UI element for progress monitoring</param>
        /// <returns></returns>
        protected override Microsoft.Office.Interop.PowerPoint.Shape ConstructInternal(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog)
        {
            if (constructRequest == null)
            {
                throw new ArgumentNullException(nameof(constructRequest));
            }

            // Text building needs the template and page selections carried only by
            // BuilderConstructTextRequest.
            if (!(constructRequest is BuilderConstructTextRequest))
            {
                throw new ArgumentException("Invalid request type passed to builder class. Expected: BuilderConstructTextRequest");
            }

            var convertedRequest = (BuilderConstructTextRequest)constructRequest;

            // Two steps of 30 are reported for a text build.
            progressDialog?.SetIncrementAmount(30);
            progressDialog?.IncrementProgress();                

            Microsoft.Office.Interop.PowerPoint.Shape shape;

            if (selectedObject != null)  
            {
                shape = (Microsoft.Office.Interop.PowerPoint.Shape)selectedObject.Shape;
                // The text is replaced before the formatting is applied, so the new text keeps it.
                convertedRequest.TextRange.Text = ParseTextTemplate(convertedRequest);
                TextRangeHelper.ApplyFormattingFromFlowDocument(convertedRequest.TextRange, convertedRequest.Document);
            }
            else                
            {
                // New box spans the width of the slide, below the top edge
                const float defaultHorizontalMargin = 66.23f;
                // The width is the slide width minus this total, with the box placed at the margin
                // and offset.
                const double defaultTotalHorizontalMargin = 122.46;
                const float defaultVerticalOffset = 28.8f;
                const float defaultHeight = 100;

                shape = CurrentSlide.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal,
                                                    defaultHorizontalMargin,
                                                    defaultVerticalOffset,
                                                    (float)(CurrentSlide.Application.ActivePresentation.PageSetup.SlideWidth - defaultTotalHorizontalMargin),
                                                    defaultHeight);

                // Apply default formatting
                Microsoft.Office.Interop.PowerPoint.TextRange shapeTextRange = shape.TextFrame.TextRange;
                // The text is set before bold and size so that the formatting covers the whole
                // range.
                shapeTextRange.Text = ParseTextTemplate(convertedRequest);
                shapeTextRange.Font.Bold = Microsoft.Office.Core.MsoTriState.msoTrue;
                shapeTextRange.Font.Size = 32;

            }

            progressDialog?.IncrementProgress();

            return shape;
        }

        /// <summary>
        /// Construct the DorriliaTag for reporting in moniking
        /// </summary>
        /// <param name="constructRequest">The data, formatting to construct the shape with</param>
        /// <param name="shape">The target shape for refresh</param>
        /// <returns>The populated DorriliaTag</returns>
        protected override DorriliaShapeTag ConstructShapeTag(BuilderConstructRequest constructRequest, Microsoft.Office.Interop.PowerPoint.Shape shape)
        {
            var tag = base.ConstructShapeTag(constructRequest, shape);
            // The cast is unchecked. It relies on callers passing a text request.
            tag.Tag.TextboxTemplate = ((BuilderConstructTextRequest)constructRequest).TextTemplate;
            return tag;
        }

        /// <summary>
        /// Refresh existing text shape - CurrentShape must be set either through refresh only constructor, or base method SetCurrentShape
        /// </summary>
        /// <param name="constructRequest">The data, formatting to construct the shape with</param>
        public override void Refresh(BuilderConstructRequest constructRequest)
        {
            if (constructRequest == null)
            {
                throw new ArgumentNullException(nameof(constructRequest));
            }

            if (!(constructRequest is BuilderConstructTextRequest))
            {
                throw new ArgumentException("Invalid request type passed to builder class. Expected: BuilderConstructTextRequest");
            }

            // Only the text is replaced. Existing range formatting is left to PowerPoint.
            CurrentShape.TextFrame.TextRange.Text = ParseTextTemplate((BuilderConstructTextRequest)constructRequest);
        }

        /// <summary>
        /// Parse template text and identify keywords to translate
        /// </summary>
        /// <param name="constructRequest">The data used to construct the shape, containing the target template</param>
        /// <returns>The formatted text</returns>
        private string ParseTextTemplate(BuilderConstructTextRequest constructRequest)
        {
            string text = constructRequest.TextTemplate;
            Dictionary<string, string> replacementValues = new Dictionary<string, string>();

            // The serialised row XML becomes the replacement key for each cell template.
            foreach (Match match in CreateTextTemplatingHelper.SerialisedCellTemplateRegex.Matches(constructRequest.TextTemplate))
            {
                if (match.Success && !String.IsNullOrWhiteSpace(match.Groups["Row"].Value))
                {
                    string rowXml = match.Groups["Row"].Value;
                    if (CreateTextTemplatingHelper.CanDeserialiseToCellTemplate(rowXml))
                    {
                        CellTemplate cellTemplate = CreateTextTemplatingHelper.DeserialiseToCellTemplate(rowXml);
                        // Find corresponding "row"
                        List<DataColumn> rowColumns = constructRequest.ViewDataTable.DataTable.Columns.Cast<DataColumn>().Where(q => q.ColumnName.StartsWith("RowLongEntityIds")).ToList();
                        DataRow row = null;
                        foreach (var _row in constructRequest.ViewDataTable.DataTable.Rows.Cast<DataRow>())
                        {
                            List<long> _rowIds = new List<long>();
                            rowColumns.ForEach(col => {  
                                if (_row[col] != DBNull.Value)
                                {
									// Cell values are cast to string and parsed, so a non-numeric
									// value throws.
									_rowIds.Add(Int64.Parse((string)_row[col]));
                                }
                            });
                            if (!cellTemplate.RowEntityLongIds.Except(_rowIds).Any() && !_rowIds.Except(cellTemplate.RowEntityLongIds).Any())
                            {
                                row = _row;
                                break;
                            }
                        }

                        // Find corresponding "column"
                        DataColumn column = null;
                        // Columns are matched the same way on their EntityLongId extended
                        // properties. A column without such keys matches an empty id list.
                        foreach (DataColumn col in constructRequest.ViewDataTable.DataTable.Columns.Cast<DataColumn>())
                        {
                            List<long> _colIds = new List<long>();
                            col.ExtendedProperties.Keys.Cast<string>()
                                .Where(q => q.StartsWith("EntityLongId"))
                                .ToList()
                                .ForEach(key => _colIds.Add((long)col.ExtendedProperties[key]));
                            if (!cellTemplate.ColumnEntityLongIds.Except(_colIds).Any() && !_colIds.Except(cellTemplate.ColumnEntityLongIds).Any())
                            {
                                column = col;
                                break;
                            }
                        }

                        if (row != null && column != null)
                        {
                            string replacementText = row[column].ToString();
                            replacementValues[rowXml] = replacementText;
                        }
                        else
                        {
                            // If there is no match, just show the default value
                            replacementValues[rowXml] = cellTemplate.DefaultValue;
                        }
                    }
                }
            }

            foreach (Match match in CreateTextTemplatingHelper.PageDimensionTemplateRegex.Matches(constructRequest.TextTemplate))
            {
                if (match.Success)
                {
                    var dimensionId = long.Parse(match.Groups["DimensionId"].Value);
                    // Single throws unless exactly one selected dimension has this id.
                    var selectedValue = constructRequest.SelectedDimensions.Single(a => a.Id == dimensionId).SelectedItemName;
                    // A key already mapped keeps its first value.
                    if (!replacementValues.ContainsKey(match.Value))
                    {
                        replacementValues.Add(match.Value, selectedValue);
                    }
                }
            }

            foreach (Match match in CreateTextTemplatingHelper.GenerateRegexForCustomField().Matches(constructRequest.TextTemplate))
            {
                if (match.Success)
                {
					string key = string.Empty;
					// key holds the last earlier group value not already used as a key. A GUID
					// group then maps that key to the field's display value.
					foreach (Group group in match.Groups)
                    {
                        if (Guid.TryParse(group.Value, out Guid customFieldId))
                        {
                            // The GUID text is looked up against the Description of
                            // CustomFieldTypes.
                            CustomFieldTypes type = EnumHelper.GetValueFromDescription<CustomFieldTypes>(customFieldId.ToString());
                            ICustomTextField textField = null;

                            switch (type)
                            {
                                case CustomFieldTypes.LastRefreshDate:
                                    textField = new LastRefreshDateField(documentCache);
                                    break;
                            }

                            if (textField != null && !string.IsNullOrWhiteSpace(key))
                            {
                                replacementValues.Add(key, textField.GetDisplayValue());
                            }
                        }

						if (!replacementValues.ContainsKey(group.Value))
                        {
                            key = group.Value;
                        }
                    }
                }
            }

            // Replacements run in insertion order over the whole text, so replacement text
            // containing a later key is replaced again.
            foreach (string key in replacementValues.Keys)
            {
                text = text.Replace(key, replacementValues[key]);
            }

            return text;
        }

    }
}
