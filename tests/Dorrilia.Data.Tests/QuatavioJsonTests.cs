/*
 * Deserialises hand-written server JSON into the server model classes. The tests check how the
 * models map positional arrays, nested paths and uppercase format names onto the program's own
 * data enums. Only Newtonsoft and the models are involved; no server is contacted.
 */
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Newtonsoft.Json;
using Xunit;
using Quatavio = Dorrilia.Plugins.Data.Quatavio.Models;

namespace Dorrilia.Data.Tests
{
    public class QuatavioJsonTests
    {
        [Fact]
        public void Cell_data_arrays_give_index_writable_and_an_optional_value()
        {
            // Each cell is a positional array: index, writable flag, then an optional value. The
            // second cell has only two elements, so its Value must come back null.
            var cells = JsonConvert.DeserializeObject<Quatavio.CellData[]>("[[5,true,12.5],[6,false]]");

            Assert.Equal(5, cells[0].Index);
            Assert.True(cells[0].IsWritable);
            Assert.Equal(12.5, cells[0].Value);
            Assert.False(cells[1].IsWritable);
            Assert.Null(cells[1].Value);
        }

        [Fact]
        public void Query_status_reads_nested_paths()
        {
            // code 107 must map to QueryCode.Waiting, and resultTotalSize fills CellDataCount.
            // cellCount sits inside metric, so the model has to read a nested path for
            // CellTotalCount. formats fills Messages.
            var status = JsonConvert.DeserializeObject<Quatavio.QueryStatus>(
                "{\"code\":107,\"resultTotalSize\":4,\"metric\":{\"cellCount\":9,\"errorCount\":2},\"formats\":[\"WAIT_FOR_ALL_TASKS_OPEN\"]}");

            Assert.Equal(QueryCode.Waiting, status.QueryCode);
            Assert.Equal(4, status.CellDataCount);
            Assert.Equal(9, status.CellTotalCount);
            Assert.Equal(new[] { "WAIT_FOR_ALL_TASKS_OPEN" }, status.Messages);
        }

        [Fact]
        public void Line_item_format_names_map_onto_the_data_enums()
        {
            // The JSON uses uppercase, underscored names: FULL_STOP must become DecimalMarker.Dot
            // and SPACE ThousandsMarker.Space, so plain name matching would not do. The dataType
            // inside format also sets the line item's own DataType.
            var lineItem = JsonConvert.DeserializeObject<Quatavio.LineItem>(
                "{\"id\":7,\"name\":\"Revenue\",\"style\":\"HEADING1\",\"dimensions\":[{\"id\":3,\"name\":\"Time\",\"memberCount\":12}]," +
                "\"format\":{\"dataType\":\"NUMBER\",\"decimalSeparator\":\"FULL_STOP\",\"groupingSeparator\":\"SPACE\",\"negativeNumberNotation\":\"MINUS_SIGN\",\"unitsDisplayType\":\"CURRENCY_SYMBOL\"}}");

            Assert.Equal(Style.Heading1, lineItem.Style);
            // The dimensions array must deserialise as the concrete DimensionInfo and keep its
            // memberCount.
            Assert.IsType<Quatavio.DimensionInfo>(lineItem.DimensionInfos[0]);
            Assert.Equal(12, lineItem.DimensionInfos[0].MemberCount);
            Assert.Equal(DecimalMarker.Dot, lineItem.Format.DecimalMarker);
            Assert.Equal(ThousandsMarker.Space, lineItem.Format.ThousandsMarker);
            Assert.Equal(NegativeMarker.Minus_Sign, lineItem.Format.NegativeMarker);
            Assert.Equal(DisplayType.CurrencySymbol, lineItem.Format.NumberDisplayType);
            Assert.Equal(Dorrilia.Plugins.Data.Models.Formatting.DataType.Number, lineItem.DataType);
        }

        [Fact]
        public void Module_lists_its_dimensions_and_views()
        {
            // lineItemCount is read into MemberCount, so a module counts its line items as its
            // members.
            var module = JsonConvert.DeserializeObject<Quatavio.Module>(
                "{\"id\":11,\"name\":\"Sales\",\"lineItemCount\":4,\"dimensions\":[{\"id\":3,\"name\":\"Time\"}],\"views\":[{\"id\":21,\"name\":\"Default\"}]}");

            Assert.Equal(4, module.MemberCount);
            Assert.IsType<Quatavio.DimensionInfo>(module.Dimensions[0]);
            // Assert.IsType returns the object cast to ModuleView, so Name is read from the typed
            // view.
            Assert.Equal("Default", Assert.IsType<Quatavio.ModuleView>(module.Views[0]).Name);
        }
    }
}
