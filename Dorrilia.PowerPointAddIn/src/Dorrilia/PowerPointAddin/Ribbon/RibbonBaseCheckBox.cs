/*
 * Models a ribbon checkbox. IsPressed reads the virtual GetPressed, which returns false here, and
 * Pressed is an empty hook that subclasses override to handle clicks.
 */
namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public class RibbonBaseCheckBox : RibbonObject
    {

        public bool IsPressed { get { return GetPressed(); } }

        public RibbonBaseCheckBox() : base () { }

        public RibbonBaseCheckBox(string label)
            : this(label, string.Empty, string.Empty) { }

        public RibbonBaseCheckBox(string label, string screenTip, string superTip)
            : base(label, screenTip, superTip) { }

        public virtual void Pressed() { }

        protected virtual bool GetPressed() { return false; }
    }
}
