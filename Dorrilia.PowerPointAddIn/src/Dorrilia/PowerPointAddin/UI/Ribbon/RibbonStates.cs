using System.Collections.Generic;
using System.Drawing;

namespace Dorrilia.PowerPointAddIn.UI.Ribbon
{
    /// <summary>A ribbon entry of the resource-driven ribbon (RibbonHelper): texts and image read from LocalisedResource.</summary>
    public class RibbonButton
    {
        public string Label { get; set; }
        public string ToolTip { get; set; }
        public string ScreenTip { get; set; }
        public Bitmap Image { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>The buttons RibbonHelper has built, by control id.</summary>
    public class RibbonButtonContainer
    {
        public Dictionary<string, RibbonButton> Container { get; } = new Dictionary<string, RibbonButton>();
    }

    /// <summary>Signed in: every button is enabled.</summary>
    public class LoggedInState : IRibbonState
    {
        private readonly RibbonButtonContainer _buttons;

        public LoggedInState(RibbonButtonContainer buttons)
        {
            _buttons = buttons;
        }

        public virtual void StateChanged()
        {
            foreach (var button in _buttons.Container)
            {
                button.Value.Enabled = IsEnabled(button.Key);
            }
        }

        protected virtual bool IsEnabled(string controlId) => true;
    }

    /// <summary>Signed out: only sign-in, help and about stay enabled.</summary>
    public class LoggedOutState : LoggedInState
    {
        public LoggedOutState(RibbonButtonContainer buttons) : base(buttons) { }

        protected override bool IsEnabled(string controlId)
        {
            return controlId.StartsWith("btnLogIn") || controlId.StartsWith("btnHelp") || controlId == "btnAbout";
        }
    }
}
