using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for ExceptionMessageDialog.xaml
    /// </summary>
    public partial class ExceptionMessageDialog : DorriliaWindow
    {
        /// <summary>
        /// Null when the parameterless constructor is used. The handlers below cope with that case.
        /// </summary>
        private Exception ExceptionSet { get; set; }


        /// <summary>
        ///     Initializes a new instance of the <see cref="ExceptionMessageDialog" /> class.
        /// </summary>
        public ExceptionMessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ExceptionMessageDialog" /> class.
        /// </summary>
        /// <param name="ex">An exception object.</param>
        public ExceptionMessageDialog(Exception ex)
        {
            InitializeComponent();
            ExceptionSet = ex;
        }

        /// <summary>
        ///     Shows the specified exception in a dialog.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void Show(Exception ex)
        {
            // The dialog is built and shown on its own STA thread with its own dispatcher, so it
            // does not depend on the caller's thread.
            ExceptionMessageDialog dialog = null;
            var t = new Thread(
                () =>
                    {
                        dialog = new ExceptionMessageDialog(ex);
                        dialog.ShowDialog();
                    });

            // WPF windows need an STA thread.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // This runs while the new thread is still starting up, so the new dialog is not yet
            // open when it runs.
            CloseIfOpen();

            // Wait up to ten seconds for the dialog thread.
            t.Join(new TimeSpan(0, 0, 10));
        }

        /// <summary>
        ///     The email support button on click event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The event arguments.
        /// </param>
        private void EmailSupportButton_OnClick(object sender, RoutedEventArgs e)
        {
            var mailString = new StringBuilder();

            // Standard support address.
            mailString.Append("mailto:support@vendor.example?subject=PowerPoint Add-In&body=");

            // DistillError returns a placeholder text when there is no exception, so a mail can
            // still be composed.
            var error = DistillError(ExceptionSet);

            // The details go through ViewManager.ErrorDumpEmail before being put into the mailto
            // body.
            mailString.Append(
                ViewManager.ErrorDumpEmail(
                    string.Format("Exception details:{0}{0}{1}", System.Environment.NewLine, error)));

            try
            {
                // Starting a mailto URI opens the default mail client. It throws if no handler is
                // registered, and that case is caught below.
                Process.Start(mailString.ToString());
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);

                System.Windows.Forms.MessageBox.Show("Unable to send Mail.", "Mail error.");
            }
            finally
            {
                // The dialog closes whether the mail client opened or not.
                Close();
            }
        }

        /// <summary>
        ///     The copy to clipbord button on click event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The event arguments.
        /// </param>
        private void CopyToClipbordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ExceptionSet != null)
                {
                    // Nothing is copied when there is no exception, but the dialog still closes in
                    // the finally block.
                    System.Windows.Forms.Clipboard.SetText(DistillError(ExceptionSet));
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);

                System.Windows.Forms.MessageBox.Show(
                    "Unable to copy text to clipboard.",
                    "Copy error.");
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        ///     The continue button on click event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The event arguments.
        /// </param>
        private void ContinueButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     Creates a string information relating to an error, this if for supporting when an exception has been raised.
        /// </summary>
        /// <param name="error">The error that was obtain to provide detailed level information.</param>        
        /// <param name="nestLevel">The current level of error info we are looking at.</param>
        /// <returns>
        ///     A string of the expections message.
        /// </returns>
        private static string DistillError(Exception error, int nestLevel = 0)
        {
            // Also stops the recursion when the innermost exception is reached.
            if (error == null)
            {
                return "No error data available.";
            }

            // Each level starts with a blank line and its depth number. For example, an exception
            // with one inner exception gives blocks for level 0 and level 1.
            var output = "  \r\n" + "\r\n" + "level: " + nestLevel + " \r\n" + "message: " + error.Message + " \r\n"
                         + "  trace: " + error.StackTrace;

            if (error.InnerException != null)
            {
                // Recurses once per InnerException, so the depth of the output matches the length
                // of the exception chain.
                output = output + "\r\n" + DistillError(error.InnerException, nestLevel + 1);
            }

            return output;
        }

        /// <summary>
        ///     Borders the mouse left button down.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so the state is checked first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
