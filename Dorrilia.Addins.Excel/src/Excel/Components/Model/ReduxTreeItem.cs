using System.Collections.Generic;

namespace Dorrilia.Addins.Excel.Components.Model
{
    /// <summary>
    /// A node of a member tree (id, label, children) with its ticked and open flags.
    /// </summary>
    public class ReduxTreeItem
    {
        public ReduxTreeItem(string id, string label, ReduxTreeItem parent = null)
        {
            Id = id;
            Label = label;
            Parent = parent;
            parent?.Children.Add(this);
        }

        public string Id { get; }
        public string Label { get; }
        public ReduxTreeItem Parent { get; }
        public List<ReduxTreeItem> Children { get; } = new List<ReduxTreeItem>();
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
    }
}
