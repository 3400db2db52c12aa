/*
 * Code-behind for a view control that loads its XAML and, when a dimension combo box loses focus
 * with its drop-down closed, clears the filter on the box's bound pivot object.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows;
using Dorrilia.Office.AddIn.Interfaces;

namespace Dorrilia.Office.AddIn.UserControls
{
	[ExcludeFromCodeCoverage] // no testable code
	public partial class ViewControl : UserControl
	{
		#region Constructors

		public ViewControl()
		{
			InitializeComponent();
		}
		#endregion
		#region Events

		private void DimensionCombo_LostFocus(object sender, RoutedEventArgs e)
		{
			var cb = sender as ComboBox;
			if (cb == null) return;
			if (cb.IsDropDownOpen) return;

			var obj = cb.DataContext as IPivotObject;
			if (obj == null) return;

			obj.ClearFilter();
		}
		#endregion
	}
}
