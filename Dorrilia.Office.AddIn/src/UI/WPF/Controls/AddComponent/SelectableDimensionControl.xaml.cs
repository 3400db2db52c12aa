/*
 * Code-behind for a user control that does nothing beyond loading its XAML layout when it is
 * constructed.
 */
using System.Windows.Controls;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls.AddComponent
{
    /// <summary>
    /// Interaction logic for SelectableDimensionControl.xaml
    /// </summary>
    public partial class SelectableDimensionControl : UserControl
    {
        public SelectableDimensionControl()
        {
            InitializeComponent();
        }
    }
}
