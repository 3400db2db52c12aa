/*
 * Sets the message and pairs "Yes" and "No" buttons with DialogResult.Yes and DialogResult.No.
 */
using System.Windows.Forms;

namespace Dorrilia.Installer.Helpers
{
    public class BasicYesNoWindow : BasicWindow
    {
        public BasicYesNoWindow(string text)
        {
            this.SetText(text);
            this.SetButton1("Yes", DialogResult.Yes);
            this.SetButton2("No", DialogResult.No);
        }
    }
}
