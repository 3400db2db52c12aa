/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Dorrilia.Office.AddIn.UserControls
{
	[ExcludeFromCodeCoverage] // no testable code
	public partial class ConnectionControl : UserControl
	{
		#region Constructors

		public ConnectionControl()
		{
			InitializeComponent();
		}
		#endregion


	}
}
