// Stand-in for the MahApps.Metro controls the XAML names (ProgressRing, MetroProgressBar): plain WPF controls.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class ProgressRing : Control
    {
        public bool IsActive { get; set; }
    }

    public class MetroProgressBar : ProgressBar
    {
    }
}
