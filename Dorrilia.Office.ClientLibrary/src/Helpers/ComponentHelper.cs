/*
 * Converts between the library's ComponentType values and Office XlChartType values in both
 * directions, using two switch-based extension methods. The mapping is not a strict round trip:
 * several Office types collapse into one component type, while each component type maps back to a
 * single representative Office type.
 */
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using System.Diagnostics.CodeAnalysis;

namespace Dorrilia.Office.ClientLibrary.Helpers
{
  using Office = Microsoft.Office.Core;

  [ExcludeFromCodeCoverage]
  public static class ComponentHelper
  {
    public static Office.XlChartType ToChartType(this ComponentType componentType)
    {
      switch (componentType)
      {
        // Each component type picks one clustered, stacked or marker variant. For example
        // LineChart yields xlLineMarkers, so a plain xlLine chart that is read and then converted
        // back becomes a line chart with markers.
        case ComponentType.BarChart:
          return Office.XlChartType.xlBarClustered;
        case ComponentType.ColumnChart:
          return Office.XlChartType.xlColumnClustered;
        case ComponentType.LineChart:
          return Office.XlChartType.xlLineMarkers;
        case ComponentType.PieChart:
          return Office.XlChartType.xlPie;
        case ComponentType.AreaChart:
          return Office.XlChartType.xlAreaStacked;
        case ComponentType.XyScatterChart:
          return Office.XlChartType.xlXYScatter;
        case ComponentType.StockChart:
          return Office.XlChartType.xlStockHLC;
        case ComponentType.SurfaceChart:
          return Office.XlChartType.xlSurface;
        case ComponentType.DoughnutChart:
          return Office.XlChartType.xlDoughnut;
        case ComponentType.BubbleChart:
          return Office.XlChartType.xlBubble;
        case ComponentType.RadarChart:
          return Office.XlChartType.xlRadar;
        // Component types with no case of their own, such as UnsupportedChart, become a pie chart
        // here instead of failing.
        default:
          return Office.XlChartType.xlPie;
      }
    }

    public static ComponentType ToComponentType(this Office.XlChartType chartType)
    {
      switch (chartType)
      {
        case Office.XlChartType.xlColumnClustered:
          return ComponentType.ColumnChart;
        // Plain and marker lines both map to LineChart, and the same grouping applies below to
        // area (plain and stacked) and to radar (plain, markers and filled).
        case Office.XlChartType.xlLine:
        case Office.XlChartType.xlLineMarkers:
          return ComponentType.LineChart;
        case Office.XlChartType.xlPie:
          return ComponentType.PieChart;
        case Office.XlChartType.xlArea:
        case Office.XlChartType.xlAreaStacked:
          return ComponentType.AreaChart;
        case Office.XlChartType.xlBarClustered:
          return ComponentType.BarChart;
        case Office.XlChartType.xlXYScatter:
          return ComponentType.XyScatterChart;
        case Office.XlChartType.xlStockHLC:
          return ComponentType.StockChart;
        case Office.XlChartType.xlSurface:
          return ComponentType.SurfaceChart;
        case Office.XlChartType.xlDoughnut:
          return ComponentType.DoughnutChart;
        case Office.XlChartType.xlBubble:
          return ComponentType.BubbleChart;
        case Office.XlChartType.xlRadar:
        case Office.XlChartType.xlRadarMarkers:
        case Office.XlChartType.xlRadarFilled:
          return ComponentType.RadarChart;
        // Office types not listed, such as stacked bar or 3-D variants, return UnsupportedChart,
        // so callers can tell them apart from the mapped types.
        default:
          return ComponentType.UnsupportedChart;
      }
    }
  }
}
