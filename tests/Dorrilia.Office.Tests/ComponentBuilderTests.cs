/*
 * Table and text components are built on a blank slide of a real PowerPoint application from a
 * hand-made ViewDataTable and one locked page dimension. The shape that results is then read back:
 * cell text, header bolding, and the DorriliaShapeTag serialized into its first tag. SalesView
 * gives a header row and two product rows; its first column holds row ids and its second holds
 * labels. Region supplies page dimension 5 with member 51, North.
 */
using System.Collections.Generic;
using System.Data;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace Dorrilia.Office.Tests
{
    [Collection("powerpoint")] // one PowerPoint application (Globals) for all
    public class ComponentBuilderTests
    {
        private static Slide NewSlide() => new Application().Presentations.Add().Slides.Add(1, PpSlideLayout.ppLayoutBlank);

        /// <summary>
        /// The selected member 51 and IsLocked come back in the tag's page entry, and "Region:
        /// North" becomes the original title.
        /// </summary>
        private static SyncDimensionViewModel Region() => new SyncDimensionViewModel(new ModelDimension
        {
            Id = 5, Name = "Region", ListItems = { new ModelDimensionListItem { Key = 51, Value = "North" } }
        }, 51) { IsLocked = true };

        /// <summary>One list on rows (id + label columns), one on columns: header row, then a row per product.</summary>
        private static ViewDataTable SalesView()
        {
            var table = new DataTable();
            foreach (var name in new[] { "RowLongEntityIds0", "Product", "Jan", "Feb" }) table.Columns.Add(name);
            // Column id 10 marks Jan; the text test's cell template addresses it by this id.
            table.Columns["Jan"].ExtendedProperties["EntityLongId0"] = 10L;
            // The header row leaves the id and label cells empty.
            table.Rows.Add(null, "", "Jan", "Feb");
            table.Rows.Add("1", "Apples", "10", "20");
            table.Rows.Add("2", "Pears", "30", "40");
            return new ViewDataTable
            {
                ConnectionId = 7, DataTable = table, NumberOfDataRows = 2, NumberOfDataColumns = 2, NumberOfListsOnColumns = 1, NumberOfListsOnRows = 1,
                HiddenDimensions = new List<long[]> { new long[] { 3, 4 } },
                ViewFormatStrings = new[,] { { "", "", "", "" }, { "", "", "#,##0", "#,##0" }, { "", "", "#,##0", "#,##0" } }
            };
        }

        [Fact]
        public void TableComponentIsBuiltOnTheSlideAndTaggedWithItsSource()
        {
            var slide = NewSlide();

            new ComponentTableBuilder(slide).Construct(new BuilderConstructRequest(SalesView(), new[] { Region() }, false, false), null, null);

            var shape = slide.Shapes[1];
            // Three rows are the header and two products; three columns remain because the row-id
            // column is not shown.
            Assert.Equal(3, shape.Table.Rows.Count);
            Assert.Equal(3, shape.Table.Columns.Count);
            // Row 3, column 1 is the Pears label; row 3, column 3 is Pears under Feb, 40.
            Assert.Equal("Pears", shape.Table.Cell(3, 1).Shape.TextFrame.TextRange.Text);
            Assert.Equal("40", shape.Table.Cell(3, 3).Shape.TextFrame.TextRange.Text);
            // Only the header row is bold.
            Assert.Equal(MsoTriState.msoTrue, shape.Table.Cell(1, 2).Shape.TextFrame.TextRange.Font.Bold);
            Assert.Equal(MsoTriState.msoFalse, shape.Table.Cell(2, 2).Shape.TextFrame.TextRange.Font.Bold);

            // The tag is stored as a serialized string in the shape's first tag.
            var tag = SerialisationHelper.DeserialiseFromString<DorriliaShapeTag>(shape.Tags.Value(1));
            Assert.Equal(7, tag.Tag.DorriliaSourceId);
            // The shape id joins the slide id and the shape id with a dash.
            Assert.Equal($"{slide.SlideID}-{shape.Id}", tag.Tag.ShapeId);
            Assert.Equal(new long[] { 3, 4 }, tag.HiddenDimensions[0].Ids);
            Assert.Equal(51, tag.ShapePages[0].CurrentPageID);
            Assert.True(tag.ShapePages[0].IsLocked);
            Assert.Equal("Region: North", tag.OriginalTitle);
        }

        [Fact]
        public void TextComponentFillsItsTemplateFromPageAndCell()
        {
            var slide = NewSlide();
            // The cell template with row id 1 and column id 10 hits Apples under Jan; row id 9 has
            // no row, so its "n/a" fallback is used.
            var template = "Apples in " + CreateTextTemplatingHelper.GetPageDimensionTemplate(5) + ": "
                + CreateTextTemplatingHelper.GetCellTemplate(new List<long> { 1 }, new List<long> { 10 }, "n/a")
                + ", cherries: " + CreateTextTemplatingHelper.GetCellTemplate(new List<long> { 9 }, new List<long> { 10 }, "n/a");

            new ComponentTextBuilder(new DocumentCache(), slide)
                .Construct(new BuilderConstructTextRequest(SalesView(), new[] { Region() }, template, null, null), null, null);

            var shape = slide.Shapes[1];
            // Page template → North, Apples/Jan → 10, missing row → n/a.
            Assert.Equal("Apples in North: 10, cherries: n/a", shape.TextFrame.TextRange.Text);
            // The template is stored unchanged in the tag, placeholders and all.
            Assert.Equal(template, SerialisationHelper.DeserialiseFromString<DorriliaShapeTag>(shape.Tags.Value(1)).Tag.TextboxTemplate);
        }
    }
}
