/*
 * Sets the message and pairs an "Ok" button with DialogResult.OK and a "Cancel" button with
 * DialogResult.Cancel on the base window.
 */
using System.Windows.Forms;

namespace Dorrilia.Installer.Helpers
{
    public class BasicOkCancelWindow : BasicWindow
    {
        public BasicOkCancelWindow(string text)
        {
            this.SetText(text);
            this.SetButton1("Ok", DialogResult.OK);
            this.SetButton2("Cancel", DialogResult.Cancel);
        }
    }
}
