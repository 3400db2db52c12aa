/*
 * Holds four lists of dropdown entries for an edit view. Each entry wraps an object of any type
 * together with its own dropdown type and its parent's id and type. The lists start empty rather
 * than null.
 */
using System.Collections.Generic;
using Dorrilia.Office.AddIn.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.Entities
{
    public class EditViewAvailableSelections
    {
        public List<EditableDropdownItem> AvailableCustomers = new List<EditableDropdownItem>();
        public List<EditableDropdownItem> AvailableModules = new List<EditableDropdownItem>();
        public List<EditableDropdownItem> AvailableModels = new List<EditableDropdownItem>();
        public List<EditableDropdownItem> AvailableViews = new List<EditableDropdownItem>();
    }

    public class EditableDropdownItem
    {
        /// <summary>
        /// Stores the arguments as given, with no checks, so thisObject and parentId may be null.
        /// </summary>
        public EditableDropdownItem(
            object thisObject,
            string parentId,
            DropdownType thisType,
            DropdownType parentType)
        {
            ThisObject = thisObject;
            ParentId = parentId;
            ParentType = parentType;
            ThisType = thisType;
        }
        
        public object ThisObject { get; set; }
        public string ParentId { get; set; }
        public DropdownType ParentType { get; set; }
        public DropdownType ThisType { get; set; }
    }
}
