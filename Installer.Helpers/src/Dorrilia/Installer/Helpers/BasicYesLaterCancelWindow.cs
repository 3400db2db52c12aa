/*
 * Builds a three-button prompt in which the third button, "Download Only", is tied to
 * DialogResult.Retry, so callers must read Retry as that choice.
 */
using System.Windows.Forms;

namespace Dorrilia.Installer.Helpers
{
    public class BasicYesLaterCancelWindow : BasicWindow
    {
        public BasicYesLaterCancelWindow(string text)
        {
            this.SetButton3Visibility(true);
            this.Refresh();
            this.SetText(text);
            this.SetButton1("Yes", DialogResult.Yes);
            this.SetButton2("No", DialogResult.No);
            this.SetButton3("Download Only", DialogResult.Retry);
        }
    }
}
