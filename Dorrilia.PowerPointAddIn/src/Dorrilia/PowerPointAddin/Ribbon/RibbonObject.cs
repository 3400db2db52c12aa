/*
 * Base model for ribbon items: label, screen tip, super tip, and enabled and visible flags. It
 * also holds one scale factor for the whole process, used to choose image sizes. The label is read
 * through the virtual GetLabel, so subclasses can replace it, and the base version lets OnGetLabel
 * handlers rewrite it on each read.
 */
using System.Windows.Interop;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    /// <summary>
    /// Handlers get the item and the label by ref. With several handlers, each sees the value left
    /// by the one before.
    /// </summary>
    public delegate void GetLabelEvent(RibbonObject ribbonObject, ref string label);

    public class RibbonObject
    {
        public event GetLabelEvent OnGetLabel;

        private static double? _screenDPI = null;

        public static double ScreenDPI
        {
            get
            {
                // Measured once through a temporary HwndSource and then cached for the process, so
                // later display-scale changes are not seen. M11 is the horizontal device scale:
                // 1.0 at 96 DPI, 1.5 at 144 DPI.
                if (!_screenDPI.HasValue)
                {
                    using (var source = new HwndSource(new HwndSourceParameters()))
                    {
                        _screenDPI = source.CompositionTarget.TransformToDevice.M11;
                    }
                }

                return _screenDPI.Value;
            }
        }

        public static ScreenDPISpan EasyScreenDPI
        {
            get
            {
                // Bands are: up to 1.0 Small, up to 1.5 Medium, up to 2.0 Large, and Default above
                // that. For example, 1.75 maps to Large.
                if (ScreenDPI <= 1.0)
                {
                    return ScreenDPISpan.Small;
                }
                else if (ScreenDPI <= 1.5)
                {
                    return ScreenDPISpan.Medium;
                }
                else if (ScreenDPI <= 2.0)
                {
                    return ScreenDPISpan.Large;
                }
                return ScreenDPISpan.Default;
            }
        }

        private string _label = string.Empty;
        public string ScreenTip { get; protected set; } = string.Empty;
        public string SuperTip { get; protected set; } = string.Empty;
        public EnabledFlags EnabledStates { get; protected set; }
        public VisibleFlags VisibleStates { get; protected set; }
        public string Label { get { return GetLabel(); } }
        public bool IsVisible { get { return GetVisible(); } }

        public RibbonObject()
            : this("label", "screenTip", "superTip")
        { }

        public RibbonObject(string label)
            : this(label, "screenTip", "superTip", EnabledFlags.None, VisibleFlags.Visible)
        { }

        public RibbonObject(string label, string screenTip, string superTip)
            : this(label, screenTip, superTip, EnabledFlags.None, VisibleFlags.Visible)
        { }

        public RibbonObject(string label, string screenTip, string superTip,
            EnabledFlags enabledStates, VisibleFlags visibleStates)
        {
            _label = label;
            ScreenTip = screenTip;
            SuperTip = superTip;
            EnabledStates = enabledStates;
            VisibleStates = visibleStates;
        }

        protected virtual string GetLabel()
        {
            // A copy is passed by ref, so handlers change only the returned text and never _label.
            string label = _label;
            OnGetLabel?.Invoke(this, ref label);
            return label;
        }

        protected virtual bool GetVisible()
        {
            return true;
        }
    }

}
