/*
 * Hosts a single WPF control inside a COM-visible Windows Forms user control. AddChild checks the
 * control, wraps it in an ElementHost that fills the host, and records the display's DPI scale
 * factors. The host's native window is created with popup rather than child style.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    /// <summary>
    /// CustomTaskPaneWpfHost
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class CustomTaskPaneWpfHost : UserControl
    {
        /// <summary>
        /// WpfControl
        /// </summary>
        public IDockableControl WpfControl { get; private set; }

        /// <summary>
        /// Wpf
        /// </summary>
        /// <param name="userControl"></param>
        public void AddChild(IDockableControl userControl)
        {
            // Only one child may be hosted, so a second call throws before anything changes.
            if (WpfControl != null)
            {
                throw new Exception("already contains child wpf");
            }

            if (userControl == null)
            {
                throw new ArgumentNullException($"{nameof(userControl)}");
            }

            // The control must also be a WPF UIElement, because ElementHost can only hold
            // elements.
            var element = userControl as System.Windows.UIElement;
            if (element == null)
            {
                throw new ArgumentException($"{nameof(userControl)} is not a UIElement");
            }

            // This is set only after every check passes, so a rejected call leaves the host empty.
            WpfControl = userControl;

            var elementHost = new ElementHost {Dock = DockStyle.Fill};
            elementHost.HostContainer.Children.Add(element);
            Controls.Add(elementHost);

            Matrix t;

            // A temporary HwndSource supplies the device transform and is disposed once it has
            // been read.
            using (var source = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
            {
                t = source.CompositionTarget.TransformToDevice;
            }

            // M11 and M22 are the horizontal and vertical scale factors, so 144 DPI gives 1.5.
            DpiX = t.M11;
            DpiY = t.M22;
        }

        /// <summary>
        /// Gets or sets Dpi scaling factor
        /// </summary>
        public double DpiX { get; set; }

        /// <summary>
        /// Gets or sets Dpi scaling factor
        /// </summary>
        public double DpiY { get; set; }

        /// <summary>
        /// CreateParams
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.Style &= ~0x40000000; // WS_CHILD
                // int.MinValue has only the top bit set (0x80000000).
                cp.Style |= int.MinValue; // WS_POPUP
                return cp;
            }
        }
    }
}
