/*
 * Sets up the wizard view model that adds a table component to a slide or edits an existing one.
 * The constructor hands a ComponentTableBuilder for the given slide to the base wizard and then
 * sets the dialog's title and action button text to suit adding or editing.
 */
#region

using System.Drawing;
using System.Windows.Media;
using Dorrilia.FeatureToggle;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Providers;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Request;
using Dorrilia.Office.Resources;
using Color = System.Drawing.Color;

#endregion

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class AddTableWizardViewModel : AddComponentWizardViewModel
    {
        #region Constructor & Properties

        public AddTableWizardViewModel(object slide, DocumentCache documentCache, DorriliaObject selectedObject,
            ComponentType componentType, IDorriliaDataSource dataSource, IApplicationSettings settings)
            : base(new ComponentTableBuilder(slide), documentCache, selectedObject, componentType, dataSource, settings)
        {
            // A non-null selected object means an existing table is being edited, and a null one
            // means a new table is being added; this constructor only ever sets the flag to true.
            if (selectedObject != null)
                _editMode = true;

            // Both labels come from the same flag, so an edit shows the Update button with the
            // edit title, and an add shows the Create button with the add title.
            CreateText = _editMode ? LocalisedResource.btnUpdate : LocalisedResource.btnCreate;
            DialogTitle = _editMode ? LocalisedResource.EditComponentTableTitle : LocalisedResource.AddComponentTableTitle;

            WizardType = WizardType.Table;
        }

        #endregion Constructor
    }
}
