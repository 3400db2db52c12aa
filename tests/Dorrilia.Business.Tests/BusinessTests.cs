using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Classes.Legacy;
using Dorrilia.Integrations.Connection.Classes.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Xunit;

namespace Dorrilia.Business.Tests
{
    public class BusinessTests
    {
        private class Properties : IWorkbookPropertyRepository<object>
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public Task<ResultWrapper<object>> TryReadPropertyAsync(string workbookName, string propertyName) =>
                Task.FromResult(Values.TryGetValue(workbookName + "/" + propertyName, out var value) ? new ResultWrapper<object>(true, value) : ResultWrapper<object>.Error);
            public Task<bool> CreateOrUpdatePropertyAsync(string workbookName, string propertyName, object propertyValue)
            {
                Values[workbookName + "/" + propertyName] = propertyValue;
                return Task.FromResult(true);
            }
            public Task<bool> TryDeletePropertyAsync(string workbookName, string propertyName) => Task.FromResult(Values.Remove(workbookName + "/" + propertyName));
        }

        private class NoLogging<T> : ILoggingFactory<T>
        {
            public ILoggingProxy Create() => null;
            public ILoggingProxy Create<TOther>() => null;
        }

        [Fact]
        public async Task ConnectedWorkbookIsSerializedAndReadBack()
        {
            var properties = new Properties();
            var serializer = new ConnectedWorkbookSerializerDeserializer_V1_0(properties, new NoLogging<ConnectedWorkbookSerializerDeserializer_V1_0>());
            var group = Guid.NewGuid();
            Assert.True(await serializer.SerializeAsync(new ConnectedWorkbook_V1_0
            {
                WorkbookSettings = new WorkbookSettings_V1_0 { PreserveExcelFormulas = true, InsertNewMembersOnRefresh = true },
                GroupedConnections = new[] { new MultiSheetGrouping_V1_0 { Id = group, IsSync = true } }
            }, "Book1"));

            Assert.True((await serializer.TryDeserializeAsync("Book1")).TryGetValue(out var read));
            Assert.True(read.WorkbookSettings.PreserveExcelFormulas && read.WorkbookSettings.InsertNewMembersOnRefresh);
            Assert.False(read.WorkbookSettings.ApplyDorriliaStyling);
            Assert.Equal(group, read.GroupedConnections.Single(g => g.IsSync).Id);
            Assert.Equal("\"1.0.0.0\"", properties.Values["Book1/WorkbookVersion"]);
        }

        [Fact]
        public async Task LegacyConnectedWorkbookIsUpgradedToV1_0()
        {
            var properties = new Properties();
            var group = Guid.NewGuid();
            properties.Values["Old/DorriliaSettings"] = "{\"PreserveExcelFormatting\":true,\"DisplayConnectionDetails\":true}";
            properties.Values["Old/DorriliaConnectionGroups"] = "[{\"Id\":\"" + group + "\",\"Name\":\"G\",\"IsSync\":true}]";
            var v1 = new ConnectedWorkbookSerializerDeserializer_V1_0(properties, new NoLogging<ConnectedWorkbookSerializerDeserializer_V1_0>());

            Assert.True((await new ConnectedWorkbookDeserializer_Legacy(properties, new NoLogging<ConnectedWorkbookDeserializer_Legacy>())
                .TryDeserializeAsync("Old")).TryGetValue(out var legacy));
            Assert.True(new ConnectedWorkbookUpgrader_V1_0(v1).TryUpgrade(legacy, "Old", out _));

            Assert.True((await v1.TryDeserializeAsync("Old")).TryGetValue(out var upgraded));
            Assert.True(upgraded.WorkbookSettings.PreserveExcelFormatting && upgraded.WorkbookSettings.DisplayConnectionDetails);
            Assert.False(upgraded.WorkbookSettings.PreserveExcelFormulas);
            Assert.Equal(group, upgraded.GroupedConnections.Single(g => g.IsSync).Id);
            Assert.True(properties.Values.ContainsKey("Old/WorkbookVersion"));
        }

        [Fact]
        public void QuatavioCellIndexMapsToItsRowAndColumnMembers()
        {
            // Two rows (members 1, 2) by three columns (10, 11, 12): Quatavio index 4 is row 1, column 1.
            var shape = new TreeMapGridShape<long>(new[] { new[] { 1L }, new[] { 2L } }, new[] { new[] { 10L }, new[] { 11L }, new[] { 12L } }, 0L);

            Assert.Equal(new[] { 2L, 11L }, shape.GetMetaDataFromQuatavioIndex(4).OrderBy(x => x));
        }

        [Fact]
        public void LineItemNumberFormatBecomesExcelFormat()
        {
            // Euro shown as symbol, 2 decimals, grouped thousands, negatives in parentheses.
            var format = new Plugins.Data.Models.LineItemFormat
            {
                DataType = DataType.Number, DecimalPlaces = 2, ThousandsMarker = ThousandsMarker.Comma, NumberType = NumberType.Currency,
                CurrencyCode = CurrencyCode.EUR, NumberDisplayType = DisplayType.CurrencySymbol, NegativeMarker = NegativeMarker.Parentheses
            };

            Assert.Equal("€ #,##0.00;(€ #,##0.00)", Plugins.Business.Extensions.ToExcelFormat(format));
        }
    }
}
