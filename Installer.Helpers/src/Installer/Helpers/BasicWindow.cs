/*
 * Wraps a small WinForms dialog with one message label and up to three buttons, whose captions and
 * DialogResult values can be reassigned; the subclasses only preset these. Because each button
 * carries a DialogResult, clicking one closes a modal dialog and ShowDialog returns that value.
 */
using System.Windows.Forms;

namespace Installer.Helpers
{
    public partial class BasicWindow : Form
    {
        public BasicWindow()
        {
            InitializeComponent();
        }
        public void SetText(string text)
        {
            lblText.Text = text;
        }
        /// <summary>
        /// Button1 is the control named btnYes, the left one of the default visible pair. Button2
        /// is btnNo at the far right.
        /// </summary>
        public void SetButton1(string text, DialogResult result)
        {
            btnYes.Text = text;
            btnYes.DialogResult = result;
        }
        public void SetButton2(string text, DialogResult result)
        {
            btnNo.Text = text;
            btnNo.DialogResult = result;
        }
        public void SetButton3(string text, DialogResult result)
        {
            btn3.Text = text;
            btn3.DialogResult = result;
        }
        public void SetButton3Visibility(bool visible)
        {
            // Only shows the third button. Passing false leaves it as it is, and it starts hidden
            // by default.
            if(visible == true)
            {
                btn3.Visible = true;
            }
        }
    }
    public class BasicYesNoWindow : BasicWindow
    {
        public BasicYesNoWindow(string text)
        {
            SetText(text);
            SetButton1("Yes", DialogResult.Yes);
            SetButton2("No", DialogResult.No);
        }
    }
    public class BasicOkCancelWindow : BasicWindow
    {
        public BasicOkCancelWindow(string text)
        {
            SetText(text);
            SetButton1("Ok", DialogResult.OK);
            SetButton2("Cancel", DialogResult.Cancel);
        }
    }
    public class BasicYesLaterCancelWindow : BasicWindow
    {
        public BasicYesLaterCancelWindow(string text)
        {
            SetButton3Visibility(true);
            this.Refresh();
            SetText(text);
            SetButton1("Yes", DialogResult.Yes);
            SetButton2("No", DialogResult.No);
            // Choosing Download Only ends the dialog with DialogResult.Retry.
            SetButton3("Download Only", DialogResult.Retry);
        }
    }
}
