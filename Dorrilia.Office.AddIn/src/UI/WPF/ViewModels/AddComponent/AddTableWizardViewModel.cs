/*
 * Sets up the add/edit table dialog: it hands a table builder for the given slide to the shared
 * component wizard base, then sets the button text, dialog title and wizard type depending on
 * whether an existing object is being edited.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.Resources;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class AddTableWizardViewModel : AddComponentWizardViewModel
    {
        public AddTableWizardViewModel(object slide,
            DocumentCache documentCache,
            DorriliaObject selectedObject,
            ComponentType componentType,
            AddIn.Interfaces.IDorriliaDataSource dataSource,
            IApplicationSettings settings) : base(new ComponentTableBuilder(slide), documentCache, selectedObject, componentType, dataSource, settings)
        {
            // A non-null selected object means an existing table component is being edited, so the
            // labels read as an update rather than a create.
            if (selectedObject != null)
            {
                _editMode = true;
            }

            CreateText = _editMode ? LocalisedResource.btnUpdate : LocalisedResource.btnCreate;
            DialogTitle = _editMode ? LocalisedResource.EditComponentTableTitle : LocalisedResource.AddComponentTableTitle;
            WizardType = WizardType.Table;
        }
    }
}
