/*
 * A RichTextBox that keeps its content unformatted. Its static constructor registers class-level
 * command bindings. These swallow the bold, italic, underline, script, font-size and list
 * commands, and they replace copy, cut and paste with plain-text clipboard handling. Each instance
 * turns drops away. After every text change it clears all properties over the whole document, then
 * puts back the Tag of each inline read from the top-level blocks. Inline UI containers also get a
 * hand-cursor drag-feedback handler on each pass.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    public class UnformatedRichTextBoxControl : RichTextBox
    {
        /// <summary>
        /// Each command listed here is bound to a handler that marks it handled without acting on
        /// the text, so none of these formatting operations reach the content.
        /// </summary>
        private static readonly RoutedUICommand[] _formattingCommands;

        static UnformatedRichTextBoxControl()
        {
            _formattingCommands = new []
            {
                EditingCommands.ToggleBold,
                EditingCommands.ToggleItalic,
                EditingCommands.ToggleUnderline,
                EditingCommands.ToggleSubscript,
                EditingCommands.ToggleSuperscript,
                EditingCommands.IncreaseFontSize,
                EditingCommands.DecreaseFontSize,
                EditingCommands.ToggleBullets,
                EditingCommands.ToggleNumbering
            };
            // Must run after the array is filled, because RegisterCommandHandlers iterates
            // _formattingCommands.
            RegisterCommandHandlers();
        }

        /// <summary>
        /// Holds a pair of text positions, copied in the constructor with fixed gravity.
        /// </summary>
        private class Word
        {
            private readonly TextPointer _wordStart;
            private readonly TextPointer _wordEnd;

            public Word(TextPointer wordStart, TextPointer wordEnd)
            {
                // An offset of zero gives a pointer at the same spot; the start leans forward and
                // the end leans backward.
                _wordStart = wordStart.GetPositionAtOffset(0, LogicalDirection.Forward);
                _wordEnd = wordEnd.GetPositionAtOffset(0, LogicalDirection.Backward);
            }


            public TextPointer Start
            {
                get { return _wordStart; }
            }

            public TextPointer End
            {
                get { return _wordEnd; }
            }
        }

        /// <summary>
        /// Class bindings are registered once for the type and apply to every instance.
        /// </summary>
        private static void RegisterCommandHandlers()
        {
            foreach (var command in _formattingCommands)
                CommandManager.RegisterClassCommandBinding(typeof(UnformatedRichTextBoxControl),
                    new CommandBinding(command, OnFormattingCommand, OnCanExecuteFormattingCommand));
            CommandManager.RegisterClassCommandBinding(typeof(UnformatedRichTextBoxControl),
                new CommandBinding(ApplicationCommands.Copy, OnCopy, OnCanExecuteCopy));
            CommandManager.RegisterClassCommandBinding(typeof(UnformatedRichTextBoxControl),
                new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanExecutePaste));
            CommandManager.RegisterClassCommandBinding(typeof(UnformatedRichTextBoxControl),
                new CommandBinding(ApplicationCommands.Cut, OnCut, OnCanExecuteCut));
        }

        public UnformatedRichTextBoxControl()
        {
            TextChanged += TextChangedEventHandler;
            AllowDrop = false;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// Rejecting the drop in the preview phase, together with AllowDrop = false in the
        /// constructor, stops dragged content of any format from entering.
        /// </summary>
        protected override void OnPreviewDrop(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnFormattingCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            var box = (UnformatedRichTextBoxControl) sender;
            var selection = box.Selection;
            // Only the selection's plain Text goes to the clipboard, so formatting is never
            // exported.
            Clipboard.SetText(selection.Text);
            e.Handled = true;
        }

        private static void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            var box = (UnformatedRichTextBoxControl) sender;
            var selection = box.Selection;
            var text = selection.Text;
            // The text was captured first, so emptying the selection before writing the clipboard
            // loses nothing.
            selection.Text = string.Empty;
            Clipboard.SetText(text);
            e.Handled = true;
        }

        private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            var box = (UnformatedRichTextBoxControl) sender;
            // Plain text only
            if (Clipboard.ContainsText())
            {
                // Pasting through the Text setter inserts characters only. When the clipboard
                // holds no text, nothing is inserted, yet the command is still marked handled.
                box.Selection.Text = Clipboard.GetText();
            }
            e.Handled = true;
        }

        private static void OnCanExecuteFormattingCommand(object target, CanExecuteRoutedEventArgs args)
        {
            // Reporting true lets these commands execute, and OnFormattingCommand then consumes
            // them.
            args.CanExecute = true;
        }

        private static void OnCanExecuteCopy(object target, CanExecuteRoutedEventArgs args)
        {
            var box = (UnformatedRichTextBoxControl) target;
            // Selection can be copied if it contains at least one character.
            args.CanExecute = box.IsEnabled && !box.Selection.IsEmpty;
        }

        private static void OnCanExecuteCut(object target, CanExecuteRoutedEventArgs args)
        {
            var box = (UnformatedRichTextBoxControl) target;
            // Selection can be cut if it contains at least one character, and the control is read/write.
            args.CanExecute = box.IsEnabled && !box.IsReadOnly && !box.Selection.IsEmpty;
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            var box = (UnformatedRichTextBoxControl) target;
            // Paste is offered only when the clipboard holds text, matching OnPaste, which ignores
            // other formats.
            args.CanExecute = box.IsEnabled && !box.IsReadOnly && Clipboard.ContainsText();
        }


        /// <summary>
        ///     Normalize unwanted inlineUIContainer styles
        /// </summary>
        private void TextChangedEventHandler(object sender, TextChangedEventArgs e)
        {
            var fullRange = new TextRange(Document.ContentStart, Document.ContentEnd);
            if (Document != null && Document.Blocks.Count > 0)
            {
                var inlines = new List<Inline>();
                foreach (
                    var block in Document.Blocks)
                {
                    // Only the direct inlines of each top-level block, read as a Paragraph, are
                    // collected; inlines nested inside spans are not.
                    inlines.AddRange((block as Paragraph).Inlines);
                }
                // Preserve any inline user tags
                var tagDict = new Dictionary<Inline, object>();

                foreach (
                    var inline in inlines)
                {
                    if (inline.Tag != null)
                    {
                        // Tags are recorded before the clear and reassigned afterwards, so
                        // clearing properties cannot drop them. Inlines with a null Tag are
                        // skipped.
                        tagDict.Add(inline, inline.Tag);
                    }
                    if (inline is InlineUIContainer)
                    {
                        // Removing the handler before adding it keeps a single subscription, even
                        // though this handler runs on every text change.
                        inline.GiveFeedback -= inline_GiveFeedback;
                        inline.GiveFeedback += inline_GiveFeedback;
                    }
                }
                // Clear all formatting
                fullRange.ClearAllProperties();
                // Restore user tags
                foreach (
                    var inline in inlines)
                {
                    object tag = null;
                    // Only inlines that had a non-null Tag before the clear get one restored.
                    if (tagDict.TryGetValue(inline, out tag))
                    {
                        inline.Tag = tag;
                    }
                }
            }
        }

        protected void inline_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Shows a hand cursor during drag feedback from an inline UI container. Marking the
            // event handled stops the default cursor from replacing it.
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }
    }
}
