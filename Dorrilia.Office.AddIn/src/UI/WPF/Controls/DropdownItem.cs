/*
 * Wraps any object together with a DropdownType for display in a dropdown. Name and ToString read
 * the wrapped object's Name member, which is bound at runtime through dynamic.
 */
using Dorrilia.Office.AddIn.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    public class DropdownItem
    {
        public DropdownItem(dynamic original, DropdownType type)
        {
            thisItem = original;
            dropdownType = type;
        }

        public dynamic thisItem { get; set; }

        public DropdownType dropdownType { get; set; }

        public override string ToString()
        {
            // Resolved at runtime, so an object without a Name member throws a
            // RuntimeBinderException here.
            return thisItem.Name;
        }

        public string Name => thisItem.Name;
    }
}
