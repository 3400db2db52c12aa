/*
 * Three checks on shared libraries. A PositionedCell's stored position is invalidated by any
 * change to its sheet. A sheet reports only the modifications made since ClearModifications while
 * its Version keeps counting. Proxy settings survive a round trip through the ProxyResolver
 * XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Extensions.ProxyResolver.Enum;
using Dorrilia.Extensions.ProxyResolver.Serializers;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using Xunit;

namespace Dorrilia.Logging.Tests
{
    public class SharedTests
    {
        [Fact]
        public void PositionedCellPositionBecomesInvalidOnceTheSheetIsModified()
        {
            var sheet = new Sheet("Sheet1", "Book1");
            var cell = new PositionedCell(new NullCell(sheet), new ImmutableVector(2, 3));
            Assert.Equal(new ImmutableVector(2, 3), cell.Position);

            // A one-cell insert at the origin is enough; the cell at (2,3) cannot trust its stored
            // position afterwards.
            sheet.Insert(new ImmutableRectangle(0, 0, 1, 1), ModificationDirection.Vertical);

            Assert.False(cell.IsValidPosition);
            // Reading Position now throws rather than returning the old (2,3).
            Assert.Throws<InvalidOperationException>(() => cell.Position);
        }

        [Fact]
        public void SheetReturnsOnlyModificationsMadeSinceTheLastClear()
        {
            var sheet = new Sheet("Sheet1", "Book1");
            sheet.Insert(new ImmutableRectangle(0, 0, 1, 1), ModificationDirection.Vertical);
            sheet.ClearModifications();
            Assert.False(sheet.HasModifications);

            sheet.Delete(new ImmutableRectangle(1, 1, 2, 1), ModificationDirection.EntireRows);

            var modification = Assert.Single(sheet.GetModifications());
            Assert.Equal(new ImmutableRectangle(1, 1, 2, 1), modification.Shape);
            Assert.True(sheet.HasModifications);
            // Version counts the cleared insert and the later delete: 1 + 1 = 2.
            Assert.Equal(2, sheet.Version);
        }

        [Fact]
        public void ProxySettingsRoundTripThroughXmlUnderProxySupportRoot()
        {
            // This is the ProxyResolver serializer, not System.Xml.Serialization, which is not
            // imported here.
            var serializer = new XmlSerializer();
            var settings = new ProxyResolverSettings
            {
                SelectedProxy = SelectedProxy.Override,
                SelectedOverrideProxyName = "office",
                OverrideProxies = new List<ProxySetting> { new ProxySetting { Name = "office", Address = "http://proxy", Port = 8080, BypassList = new[] { "*.local" } } }
            };

            var xml = serializer.SerializeToXml(settings);
            var read = serializer.DeserializeFromXml(xml);

            // The root element is ProxySupport, and the proxy's Name is written as an attribute.
            Assert.StartsWith("<ProxySupport>", xml);
            Assert.Contains("Name=\"office\"", xml);
            Assert.Equal(SelectedProxy.Override, read.SelectedProxy);
            Assert.Equal("office", read.SelectedOverrideProxyName);
            var proxy = Assert.Single(read.OverrideProxies);
            // Address, port and the single bypass entry are compared as one tuple.
            Assert.Equal(("http://proxy", 8080, "*.local"), (proxy.Address, proxy.Port, proxy.BypassList.Single()));
        }
    }
}
