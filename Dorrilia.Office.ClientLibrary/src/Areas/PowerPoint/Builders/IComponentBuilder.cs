using System;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders
{
    /// <summary>
    /// Enum class to dictate the current type of component the builder is working on
    /// </summary>
    public enum ComponentType
    {
        /// <summary>
        /// None is the unset value. Chart kinds come before Table and Text.
        /// </summary>
        None,
        Chart,
        LineChart,
        BarChart,
        ColumnChart,
        PieChart,
        AreaChart,
        XyScatterChart,
        StockChart,
        SurfaceChart,
        DoughnutChart,
        BubbleChart,
        RadarChart,
        Table,
        Text,
        UnsupportedChart,
        // Short names used by the chart picker and wizards.
        Line = LineChart, Bar = BarChart, Column = ColumnChart, Pie = PieChart, Area = AreaChart, XyScatter = XyScatterChart,
        Stock = StockChart, Surface = SurfaceChart, Doughnut = DoughnutChart, Bubble = BubbleChart, Radar = RadarChart,
        TextBox = Text, Unsupported = UnsupportedChart,
        UnsupportedDorriliaObject
    }

    /// <summary>
    /// Interface for all ComponentBuilder implementations
    /// </summary>
    public interface IComponentBuilder
    {
        /// <summary>
        /// This is the kind of component the builder is working on.
        /// </summary>
        ComponentType ComponentType { get; set; }

        Microsoft.Office.Interop.PowerPoint.Slide CurrentSlide { get; set; }

        /// <summary>
        /// Construct a new shape in the PowerPoint presentation, or use existing target shape if refreshing
        /// </summary>
        /// <param name="constructRequest">The data required to create the shape</param>
        /// <param name="selectedObject">Object representing the shape selected in PowerPoint. Null if constructing a new shape</param>
        /// <param name="progressDialog">Parent UI element for progress monitoring, may be null</param>
        void Construct(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog = null);

        /// <summary>
        /// Refresh existing shape - CurrentShape must be set either through refresh only constructor, or base method SetCurrentShape
        /// </summary>
        /// <param name="constructRequest">The data, formatting to construct the shape with</param>
        void Refresh(BuilderConstructRequest constructRequest);
    }
}
