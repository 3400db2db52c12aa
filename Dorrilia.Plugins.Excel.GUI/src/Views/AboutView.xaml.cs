/*
 * Code-behind for an about panel that only builds its XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    [ExcludeFromCodeCoverage]
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
