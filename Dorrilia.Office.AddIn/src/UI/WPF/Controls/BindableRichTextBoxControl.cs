/*
 * Keeps two bindable properties in step with what the user types: BindingDocument, a FlowDocument,
 * and ContentText, the document as plain text. Each text change raises a counter and starts a
 * timer. The timer fires at once on a thread-pool thread, stops itself, and hands the update back
 * to the dispatcher, which pushes Document and its text into the two properties. When a
 * BindingDocument change arrives while the counter is above zero, the change callback counts it
 * down and copies nothing. When the counter is zero, the callback treats the change as coming from
 * outside and replaces the control's blocks with those of the new document.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    public class BindableRichTextBoxControl : UnformatedRichTextBoxControl
    {
        private Timer _updateTimer;
        /// <summary>
        /// Number of pending updates started by the control itself that the BindingDocument
        /// callback has not yet counted down.
        /// </summary>
        private int _remainingInternalBindings;
        public static readonly DependencyProperty BindingDocumentProperty =
            DependencyProperty.Register("BindingDocument", typeof(FlowDocument),
                typeof(BindableRichTextBoxControl),
                new FrameworkPropertyMetadata(null,
                    BindingDocumentChanged));

        public FlowDocument BindingDocument
        {
            get => (FlowDocument)GetValue(BindingDocumentProperty);
            set
            {
                SetValue(BindingDocumentProperty, value);
                // Raises a second notification after SetValue, and it always reports null as the
                // old value.
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(BindingDocumentProperty, null, BindingDocument));
            }
        }

        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText", typeof(string),
                typeof(BindableRichTextBoxControl),
                new FrameworkPropertyMetadata(null));

        public string ContentText
        {
            get => (string)GetValue(ContentTextProperty);
            set
            {
                SetValue(ContentTextProperty, value);
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(ContentTextProperty, null, ContentText));
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            TextChanged += TextRTB_TextChanged;
            base.OnInitialized(e);
        }

        private void TextRTB_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            _remainingInternalBindings++;
            // A due time of 0 runs RefreshPropertiesTimer right away with the current Document as
            // its state; every text change stores a new Timer in the field.
            _updateTimer = new Timer(RefreshPropertiesTimer, Document, 0, 1000);
        }

        private void RefreshPropertiesTimer(object state)
        {
            // Stops any further firing, so each timer delivers a single update instead of one
            // every 1000 ms.
            _updateTimer.Change(-1, -1);
            // Timer callbacks run off the UI thread, and dependency properties must be set on the
            // dispatcher thread.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                BindingDocument = state as FlowDocument;
                DocumentBindingChanged();
            }));
        }

        private void DocumentBindingChanged()
        {
            var doc = Document;
            // A range from ContentStart to ContentEnd covers the whole document, so Text gives all
            // of its plain text.
            var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
            ContentText = textRange.Text;
        }

        private static void BindingDocumentChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is BindableRichTextBoxControl control)) return;
            try
            {
                if (control._remainingInternalBindings == 0)
                {
                    if (e.NewValue != null)
                    {
                        var flowDocument = e.NewValue as FlowDocument;
                        // Snapshots the blocks into an array before the control's own collection
                        // is cleared and refilled.
                        Block[] blocks = new Block[flowDocument.Blocks.Count];
                        flowDocument.Blocks.CopyTo(blocks, 0);
                        control.Document.Blocks.Clear();
                        control.Document.Blocks.AddRange(blocks);
                    }
                }
                else
                {
                    control._remainingInternalBindings--;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
