/*
 * Code-behind for the connection user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.UserControls
{
    [ExcludeFromCodeCoverage]
    public partial class ConnectionControl : UserControl
    {
        public ConnectionControl()
        {
            InitializeComponent();
        }
    }
}
