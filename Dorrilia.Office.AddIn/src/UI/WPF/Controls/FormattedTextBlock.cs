/*
 * A TextBlock that builds its Inlines from a small angle-bracket markup held in the FormattedText
 * dependency property. Each change to the property calls ParseInput. ParseInput clears the inlines
 * and walks the pieces in order, keeping bold, link and colour state from one piece to the next.
 * Tag pieces change that state or add a newline. Other pieces become Runs, or Hyperlinks through
 * ParseLink, while ParseColour turns "c=" tags into brushes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    public class FormattedTextBlock : TextBlock
    {
        public FormattedTextBlock()
        {
            VerticalAlignment = VerticalAlignment.Center;
        }

        public string FormattedText
        {
            get => (string) GetValue(FormattedTextProperty);
            set => SetValue(FormattedTextProperty, value);
        }

        /// <summary>
        /// The default is null, and the callback rebuilds the content on each change.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.Register("FormattedText", typeof(string), typeof(FormattedTextBlock),
                                        new FrameworkPropertyMetadata(null, OnFormattedTextPropertyChanged));

        private static void OnFormattedTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as FormattedTextBlock).ParseInput((sender as FormattedTextBlock).FormattedText);
        }

        private void ParseInput(string input)
        {
            // Inlines.Clear comes after this return, so setting the property to null leaves the
            // earlier content in place.
            if (input == null) return;
            // Splitting on both brackets makes tag names and text alternate. For example, "a
            // <b>bold</b> x" gives "a ", "b", "bold", "/b", " x". Adjacent tags yield empty
            // pieces, which become empty Runs. A literal "<" or ">" in the text is always treated
            // as a separator.
            var splitList = input.Split(separator:new String[]{"<", ">"}, options:StringSplitOptions.None);

            bool isBold = false;
            bool isLink = false;
            // Captured once, so "/c" goes back to the control's foreground as it was when parsing
            // began, not to a previous "c=" colour.
            Brush originalColor = this.Foreground;
            Brush colour = this.Foreground;
            this.Inlines.Clear();

            foreach (var str in splitList)
            {
                string outputString = str;
                // Only a piece that is exactly "&gt;" becomes ">"; the entity inside longer text
                // is kept as typed.
                if (str == "&gt;")
                    outputString = ">";
                switch (str)
                {
                    case "b":
                        isBold = true;
                        break;
                    case "/b":
                        isBold = false;
                        break;
                    // The C# literal is a backslash followed by n, so the markup must contain
                    // those two characters inside brackets to add a line break.
                    case "\\n":
                        Inlines.Add(Environment.NewLine);
                        break;
                    case "/c":
                        colour = originalColor;
                        break;
                    case "a":
                        isLink = true;
                        break;
                    case "/a":
                        isLink = false;
                        break;
                    default:
                        if (str.StartsWith("c="))
                            colour = this.ParseColour(str);
                        else
                        {
                            // Link pieces must be in the form "text|uri". They take neither the
                            // current bold nor the colour, and they use the raw piece, so "&gt;"
                            // is not converted here.
                            if (isLink)
                            {
                                var link = this.ParseLink(str);
                                this.Inlines.Add(link);
                            }
                            else
                            {
                                var text = new Run(outputString)
                                {
                                    FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal,
                                    Foreground = colour
                                };
                                Inlines.Add(text);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// For "c=255,0,0", Substring(2) gives "255,0,0", which becomes bytes 255, 0 and 0, a red
        /// brush. Fewer than three parts throw IndexOutOfRangeException. A value above 255 throws
        /// OverflowException, and a non-numeric value throws FormatException. Parts after the third
        /// are ignored.
        /// </summary>
        private Brush ParseColour(string input)
        {
            var inputArray = input.Substring(2).Split(',');

            var r = Convert.ToByte(inputArray[0]);
            var g = Convert.ToByte(inputArray[1]);
            var b = Convert.ToByte(inputArray[2]);

            return new SolidColorBrush(Color.FromRgb(r, g, b));

        }

        private Hyperlink ParseLink(string input)
        {
            // A piece without "|" throws when parts[1] is read. A string that is not an absolute
            // URI makes new Uri throw. Parts after the second are ignored.
            var parts = input.Split('|');

            var run = new Run(parts[0]);
            var link = new Hyperlink() { Inlines = { run }, NavigateUri = new Uri(parts[1])  };
            // When the link is followed, the URI text is passed to Process.Start.
            link.RequestNavigate += (sender, args) => { Process.Start(parts[1]); };
            return link;
        }
    }
}
