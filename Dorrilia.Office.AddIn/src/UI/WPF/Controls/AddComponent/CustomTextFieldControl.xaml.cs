/*
 * Code-behind for a user control whose only logic is loading its XAML layout when it is
 * constructed.
 */
using System.Windows.Controls;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls.AddComponent
{
    /// <summary>
    /// Interaction logic for CustomTextFieldControl.xaml
    /// </summary>
    public partial class CustomTextFieldControl : UserControl
    {
        public CustomTextFieldControl()
        {
            InitializeComponent();
        }
    }
}
