// Stand-in for PowerPoint's chart object model (Microsoft.Office.Interop.PowerPoint.Chart and its parts) and
// the office.dll (Microsoft.Office.Core) shape/chart enums and TextFrame2 types it uses. A chart's data
// lives in a workbook of the in-memory Excel, with one table (ListObject) on its first sheet.
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoShapeType { msoShapeTypeMixed = -2, msoAutoShape = 1, msoChart = 3, msoGroup = 6, msoPicture = 13, msoPlaceholder = 14, msoTextBox = 17, msoTable = 19 }
    public enum MsoTextOrientation { msoTextOrientationHorizontal = 1, msoTextOrientationUpward = 2, msoTextOrientationDownward = 3 }
    public enum MsoFillType { msoFillMixed = -2, msoFillSolid = 1, msoFillPatterned = 2, msoFillGradient = 3, msoFillTextured = 4, msoFillBackground = 5, msoFillPicture = 6 }
    public enum MsoTextUnderlineType { msoUnderlineMixed = -2, msoNoUnderline = 0, msoUnderlineSingleLine = 2 }
    public enum XlChartType
    {
        /// <summary>
        /// xlPie is -4102 here, while in Office xlPie is 5 and -4102 is xl3DPie.
        /// </summary>
        xlColumnClustered = 51, xlBarClustered = 57, xlLine = 4, xlLineMarkers = 65, xlPie = -4102, xlArea = 1, xlAreaStacked = 76,
        xlXYScatter = -4169, xlStockHLC = 88, xlSurface = 83, xlDoughnut = -4120, xlBubble = 15, xlRadar = -4151, xlRadarMarkers = 81, xlRadarFilled = 82, xlTreemap = 117
    }

    public class ColorFormat { public int RGB { get; set; } }
    public class FillFormat { public ColorFormat BackColor { get; } = new ColorFormat(); public ColorFormat ForeColor { get; } = new ColorFormat(); }
    public class ShadowFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        public float Size { get; set; }
        public float Transparency { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
    }
    public class Font2
    {
        public string Name { get; set; } = "Calibri";
        public MsoTriState Bold { get; set; }
        public MsoTriState Italic { get; set; }
        public FillFormat Fill { get; } = new FillFormat();
        public MsoTextUnderlineType UnderlineStyle { get; set; }
        public ColorFormat UnderlineColor { get; } = new ColorFormat();
        public float Spacing { get; set; }
        public float Size { get; set; } = 18;
        public ShadowFormat Shadow { get; } = new ShadowFormat();
        public MsoTriState DoubleStrikeThrough { get; set; }
        public MsoTriState StrikeThrough { get; set; }
        public MsoTriState Superscript { get; set; }
        public MsoTriState Subscript { get; set; }
        public MsoTriState Smallcaps { get; set; }
        public MsoTriState Allcaps { get; set; }
        public MsoTriState Equalize { get; set; }
        public float BaselineOffset { get; set; }
    }
    public class TextRange2 { public string Text { get; set; } = string.Empty; public Font2 Font { get; } = new Font2(); }
    public class TextFrame2 { public TextRange2 TextRange { get; } = new TextRange2(); }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Chart
    {
        private readonly Excel.ApplicationClass _excel;
        private ChartTitle _title;

        internal Chart(Shape parent, XlChartType type, Excel.ApplicationClass excel)
        {
            Parent = parent;
            ChartType = type;
            _excel = excel;
            ChartData = new ChartData(this);
        }

        public object Parent { get; }
        public XlChartType ChartType { get; set; }
        public XlRowCol PlotBy { get; set; } = XlRowCol.xlColumns;
        public object ChartStyle { get; set; } = 201;
        public ChartData ChartData { get; }
        public Legend Legend { get; } = new Legend();
        /// <summary>Turning the title off and on again gives a fresh title, as in PowerPoint.</summary>
        public bool HasTitle
        {
            get => _title != null;
            set => _title = value ? (_title ?? new ChartTitle()) : null;
        }
        public ChartTitle ChartTitle => _title ?? throw new System.Runtime.InteropServices.COMException("This object has no title.");
        /// <summary>The sheet range last given to SetSourceData, e.g. "Sheet1!$A$1:$C$4".</summary>
        public string SourceData { get; private set; }
        public int RefreshCount { get; private set; }

        private readonly Dictionary<(XlAxisType, XlAxisGroup), Axis> _axes = new Dictionary<(XlAxisType, XlAxisGroup), Axis>();
        private readonly Dictionary<object, Series> _series = new Dictionary<object, Series>();

        /// <summary>
        /// Makes and keeps an axis for any type and group, whatever ChartType is; the real chart
        /// raises an error for an axis it lacks, as on a pie chart.
        /// </summary>
        public Axis Axes(object Type, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary)
        {
            var key = ((XlAxisType)Type, AxisGroup);
            if (!_axes.TryGetValue(key, out var axis)) _axes[key] = axis = new Axis();
            return axis;
        }

        /// <summary>
        /// Any index yields a series, made on first request; the real collection raises an error
        /// for an index past its series.
        /// </summary>
        public dynamic SeriesCollection(object Index)
        {
            if (!_series.TryGetValue(Index, out var series)) _series[Index] = series = new Series();
            return series;
        }

        /// <summary>
        /// Only stores the range string and PlotBy, whereas the real call rebinds the chart's
        /// series to that range.
        /// </summary>
        public void SetSourceData(string Source, object PlotBy = null)
        {
            SourceData = Source;
            if (PlotBy is XlRowCol plotBy) this.PlotBy = plotBy;
        }

        /// <summary>
        /// Empty here; the real method clears formatting so the chart matches its style.
        /// </summary>
        public void ClearToMatchStyle() { }
        /// <summary>
        /// Only counts calls; the real chart redraws from its data.
        /// </summary>
        public void Refresh() => RefreshCount++;

        internal Excel.Workbook CreateDataWorkbook()
        {
            var workbook = _excel.Workbooks.Add();
            var sheet = (Excel.WorksheetClass)workbook.Worksheets[1];
            sheet.ListObjects.Add(sheet.Range["A1", "D5"]);
            return workbook;
        }
    }

    /// <summary>The chart's data sheet: Activate opens its workbook in the chart's Excel.</summary>
    public class ChartData
    {
        private readonly Chart _chart;
        private Excel.Workbook _workbook;
        internal ChartData(Chart chart) { _chart = chart; }
        public bool IsLinked => false;
        public void Activate()
        {
            // Once the earlier workbook is closed, Activate makes a new one through the chart, so
            // values set in the old one are not seen again; PowerPoint reopens the chart's stored
            // data instead.
            if (_workbook == null || !((Excel.ApplicationClass)_workbook.Application).OpenWorkbooks.Contains((Excel.WorkbookClass)_workbook)) _workbook = _chart.CreateDataWorkbook();
        }
        public object Workbook => _workbook ?? throw new System.Runtime.InteropServices.COMException("The chart data is not activated.");
    }

    public class Legend
    {
        public XlLegendPosition Position { get; set; } = XlLegendPosition.xlLegendPositionRight;
        public ChartFont Font { get; } = new ChartFont();
    }

    public class ChartFont
    {
        public object Bold { get; set; } = false;
        public object Size { get; set; } = 10;
    }

    public class ChartTitle
    {
        public string Text { get; set; } = string.Empty;
        public string Caption { get => Text; set => Text = value; }
        public ChartFont Font { get; } = new ChartFont();
        public ChartFormat Format { get; } = new ChartFormat();
        public ChartBorder Border { get; } = new ChartBorder();
        public Interior Interior { get; } = new Interior();
    }

    public class ChartFormat
    {
        public FillFormat Fill { get; } = new FillFormat();
        public TextFrame2 TextFrame2 { get; } = new TextFrame2();
    }

    public class ChartBorder
    {
        public object Weight { get; set; }
        public object LineStyle { get; set; }
        public object Color { get; set; }
    }

    public class Interior
    {
        public object Color { get; set; }
        public object ColorIndex { get; set; }
        public object Pattern { get; set; }
        public object PatternColor { get; set; }
        public object PatternColorIndex { get; set; }
    }

    public class Axis
    {
        public bool ReversePlotOrder { get; set; }
        public XlAxisCrosses Crosses { get; set; } = XlAxisCrosses.xlAxisCrossesAutomatic;
        public TickLabels TickLabels { get; } = new TickLabels();
    }

    public class TickLabels { public ChartFont Font { get; } = new ChartFont(); }

    public class Series
    {
        public object BubbleSizes { get; set; }
        public ChartBorder Border { get; } = new ChartBorder();
    }
}
