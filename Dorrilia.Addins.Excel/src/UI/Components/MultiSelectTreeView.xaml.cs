/*
 * Wraps a tree control so that all selected items share one runtime type, and reports the first
 * selected item to subscribers. The preview handler vetoes additions of a different type, and
 * after each change SelectionChangedEvent carries that item.
 */
using System;
using System.Windows.Controls;

namespace Dorrilia.Addins.UI.Components {

	/// <summary>
	/// Multi select tree view - wraper for Windows control
	/// </summary>
	public partial class MultiSelectTreeView : UserControl {

		public class MultiSelectTreeEventArgs : EventArgs {

			public Excel.Components.Model.ReduxTreeItem SelectedItem { get; set; }

			public MultiSelectTreeEventArgs(Excel.Components.Model.ReduxTreeItem selected) {
				SelectedItem = selected;
			}
		}

		public event EventHandler SelectionChangedEvent;

		public MultiSelectTreeView() {
            InitializeComponent();
		}

		private void TheTreeView_PreviewSelectionChanged(object sender, PreviewSelectionChangedEventArgs e) {
            // Deselection and the first pick are never vetoed; only added items are compared with
            // the first selected item's type.
            if (e.Selecting && TheTreeView.SelectedItems.Count > 0) {
                e.CancelThis = (e.Item as object).GetType() != TheTreeView.SelectedItems[0].GetType();
            }
		}

		private void TheTreeView_SelectionChanged(object sender, EventArgs e) {
			// Nothing is raised when the selection becomes empty.
			if (TheTreeView.SelectedItems != null && TheTreeView.SelectedItems.Count > 0) {
				// The first item arrives as null if it is not a ReduxTreeItem.
				MultiSelectTreeEventArgs args = new MultiSelectTreeEventArgs(TheTreeView.SelectedItems[0] as Excel.Components.Model.ReduxTreeItem);
				SelectionChangedEvent?.Invoke(this, args);
			}
		}
	}
}
