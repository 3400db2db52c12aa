/*
 * Describes one chart type for display. It holds a name, a description, and pack URIs for a
 * preview image and an icon, with the URIs built from the ComponentType name. Only
 * IsCompatibleWithData raises change notifications through ReactiveUI. The other properties are
 * plain, so bindings see only the values present when they first read them.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.Resources;
using ReactiveUI;

namespace Dorrilia.Office.AddIn.UI.WPF.Models
{
    public class ChartTypeModel : ReactiveObject
    {
        private string _name;
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public Uri ChartImage { get; set; }

        public Uri IconImage { get; set; }

        private string _description;
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        private bool _isCompatibleWithData;
        public bool IsCompatibleWithData
        {
            get => _isCompatibleWithData;
            // RaiseAndSetIfChanged notifies only when the new value differs from the current one.
            set => this.RaiseAndSetIfChanged(ref _isCompatibleWithData, value);
        }

        private ComponentType _chartType;
        public ComponentType ChartType
        {
            get => _chartType;
            set => _chartType = value;
        }

        /// <summary>
        /// Example: ComponentType.Bar gives the image Resources/Charts/Bar.png, the icon
        /// Resources/Charts/BarIcon.png and the name "Bar". Unsupported uses
        /// UnsupportedChartType.png for the image but still builds its icon path from its own name.
        /// </summary>
        public ChartTypeModel(ComponentType chartType, bool isCompatibleWithData = true)
        {
            IsCompatibleWithData = isCompatibleWithData;
            ChartType = chartType;
            // No assembly is passed, so GetCallingAssembly inside LoadBitmapFromResource resolves
            // to the assembly containing this constructor.
            ChartImage = (ChartType == ComponentType.Unsupported) ? 
                    LoadBitmapFromResource("Resources/Charts/UnsupportedChartType.png") : 
                    LoadBitmapFromResource($"Resources/Charts/{chartType}.png");
            IconImage = LoadBitmapFromResource($"Resources/Charts/{chartType}Icon.png");
            // The out arguments write straight into the backing fields, bypassing the setters.
            GetChartDetails(chartType, out _name, out _description);
        }

        /// <summary>
        /// Names are fixed English strings, while descriptions for known chart types come from
        /// LocalisedResource. Unsupported gets an empty description, and any other value gets fixed
        /// placeholder text for both the name and the description.
        /// </summary>
        public void GetChartDetails(ComponentType chartType, out string name, out string description)
        {
            switch(chartType)
            {
                case ComponentType.Area:
                    name = "Area";
                    description = LocalisedResource.AreaChartDescription;
                    return;
                case ComponentType.Bar:
                    name = "Bar";
                    description = LocalisedResource.BarChartDescription;
                    return;
                case ComponentType.Bubble:
                    name = "Bubble";
                    description = LocalisedResource.BubbleChartDescription;
                    return;
                case ComponentType.Column:
                    name = "Column";
                    description = LocalisedResource.ColumnChartDescription;
                    return;
                case ComponentType.Doughnut:
                    name = "Doughnut";
                    description = LocalisedResource.DoughnutChartDescription;
                    return;
                case ComponentType.Line:
                    name = "Line";
                    description = LocalisedResource.LineChartDescription;
                    return;
                case ComponentType.Pie:
                    name = "Pie";
                    description = LocalisedResource.PieChartDescription;
                    return;
                case ComponentType.Radar:
                    name = "Radar";
                    description = LocalisedResource.RadarChartDescription;
                    return;
                case ComponentType.Stock:
                    name = "Stock";
                    description = LocalisedResource.StockChartDescription;
                    return;
                case ComponentType.Surface:
                    name = "Surface";
                    description = LocalisedResource.SurfaceChartDescription;
                    return;
                case ComponentType.XyScatter:
                    name = "XY (Scatter)";
                    description = LocalisedResource.XyScatterChartDescription;
                    return;
                case ComponentType.Unsupported:
                    name = "Selected Chart not Available";
                    description = String.Empty;
                    return;
                default:
                    name = "No Name";
                    description = "No description";
                    return;
            }
        }

        public static Uri LoadBitmapFromResource(string pathInApplication, Assembly assembly = null)
        {
            if (assembly == null)
            {
                // GetCallingAssembly is the assembly whose code called this method, so a caller in
                // another assembly gets URIs pointing into its own resources.
                assembly = Assembly.GetCallingAssembly();
            }

            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }

            return new Uri(@"pack://application:,,,/" + assembly.GetName().Name + ";component/" + pathInApplication, UriKind.Absolute);
        }

    }
}
