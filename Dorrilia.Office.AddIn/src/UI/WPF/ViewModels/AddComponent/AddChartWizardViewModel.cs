/*
 * Sets up the add-component wizard for charts. It hands the base a ComponentChartBuilder for the
 * slide that carries the original chart type. Whether a selected object was passed switches it
 * between create and edit. On Create, the base gathers the pages step's view data, and this class
 * adds the title settings before the builder constructs the chart.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Interfaces;
using IApplicationSettings = Dorrilia.Integrations.Common.Settings.Interfaces.IApplicationSettings;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.Resources;
using Microsoft.Office.Core;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    /// <summary>
    /// Wizard for adding or editing a slide chart. A new chart is drawn on the slide as the chosen chart
    /// type; an edited one is rebuilt in its own shape (the builder takes it from the selected object),
    /// keeping its title settings, and an unsupported type keeps the original chart type.
    /// </summary>
    public class AddChartWizardViewModel : AddComponentWizardViewModel
    {
        public AddChartWizardViewModel(object slide,
            DocumentCache documentCache,
            ComponentType componentType,
            DorriliaObject selectedObject,
            XlChartType originalChartType,
            IDorriliaDataSource dataSource,
            IApplicationSettings settings)
            : base(new ComponentChartBuilder(slide, componentType) { OriginalChartType = originalChartType },
                documentCache, selectedObject, componentType, dataSource, settings)
        {
            // Edit mode depends only on whether a selected object was passed, and it picks both
            // the button text and the dialog title.
            _editMode = selectedObject != null;
            OriginalChartType = originalChartType;

            CreateText = _editMode ? LocalisedResource.btnUpdate : LocalisedResource.btnCreate;
            // A new chart gets a title by its component type, while an edited chart uses one
            // shared edit title.
            DialogTitle = _editMode ? LocalisedResource.EditComponentChartTitle : GetAddTitle(componentType);
            // Setting WizardType stores the value on the pages step; see the base property.
            WizardType = WizardType.Chart;
        }

        public XlChartType OriginalChartType { get; }

        protected override BuilderConstructRequest PrepareBuilderRequest()
        {
            BuilderConstructRequest request = base.PrepareBuilderRequest();
            // An edited chart with a shape tag keeps its stored original title and auto-title
            // flag. Without a tag, IsAutoTitle is set true and OriginalTitle keeps whatever the
            // base request holds.
            if (_selectedObject?.ShapeTag != null)
            {
                request.OriginalTitle = _selectedObject.ShapeTag.OriginalTitle;
                request.IsAutoTitle = _selectedObject.ShapeTag.AutoTitle;
            }
            else
            {
                request.IsAutoTitle = true;
            }

            return request;
        }

        /// <summary>
        /// Types other than Bar, Column, Line and Pie fall back to the generic chart title.
        /// </summary>
        private static string GetAddTitle(ComponentType componentType)
        {
            switch (componentType)
            {
                case ComponentType.Bar: return LocalisedResource.AddComponentBarChartTitle;
                case ComponentType.Column: return LocalisedResource.AddComponentColumnChartTitle;
                case ComponentType.Line: return LocalisedResource.AddComponentLineChartTitle;
                case ComponentType.Pie: return LocalisedResource.AddComponentPieChartTitle;
                default: return LocalisedResource.AddComponentChartTitle;
            }
        }
    }
}
