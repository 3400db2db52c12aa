// Stand-in for VSTO's Microsoft.Office.Tools (CustomTaskPane, CustomTaskPaneCollection) and the
// Microsoft.Office.Tools.Ribbon namespace: a task pane is a WinForms control with a title and visibility.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        internal CustomTaskPane(UserControl control, string title, object window) { Control = control; Title = title; Window = window; }
        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        public bool Visible { get; set; }
        public int Width { get; set; } = 300;
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();
        public int Count => _panes.Count;
        public CustomTaskPane this[int index] => _panes[index];
        public CustomTaskPane Add(UserControl control, string title) => Add(control, title, null);
        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            _panes.Add(pane);
            return pane;
        }
        public bool Remove(CustomTaskPane customTaskPane) => _panes.Remove(customTaskPane);
        public IEnumerator<CustomTaskPane> GetEnumerator() => _panes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>Namespace imported by the task pane controller; nothing in it is called.</summary>
    internal static class RibbonNamespace { }
}
