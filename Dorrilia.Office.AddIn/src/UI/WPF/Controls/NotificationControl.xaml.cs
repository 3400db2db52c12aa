/*
 * A notification banner whose colours, font size and busy animation follow its dependency
 * properties. IconType chooses a matching pair of foreground and background brushes from the
 * resources. A new MessageText is measured on one line against the width left beside the image,
 * and the estimated line count picks the font size. IsBusy shows or collapses the animation. The
 * constructor applies the Information colours because Information is the default IconType.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dorrilia.Office.ClientLibrary.Enums;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    ///     Interaction logic for NotificationControl.xaml
    /// </summary>
    public partial class NotificationControl
    {
        public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register("MessageText",
            typeof(string),
            typeof(NotificationControl),
            new PropertyMetadata(string.Empty, MessageTextChanged));

        public static readonly DependencyProperty IconTypeProperty =
            DependencyProperty.Register("IconType", typeof(NotificationTypes),
                typeof(NotificationControl),
                new FrameworkPropertyMetadata(NotificationTypes.Information, IconTypeChanged));

        /// <summary>
        /// Starts at 14; MessageTextChanged then sets it to either 14 or 12.
        /// </summary>
        public static readonly DependencyProperty MessageFontSizeProperty =
            DependencyProperty.Register("MessageFontSize", typeof(double),
                typeof(NotificationControl),
                new PropertyMetadata(14.0));

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy",
            typeof(bool), typeof(NotificationControl), new PropertyMetadata(false, IsBusyChanged));

        public static readonly DependencyProperty PadTitleProperty = DependencyProperty.Register("PadTitle",
            typeof(bool), typeof(NotificationControl), new PropertyMetadata(false));

        public NotificationControl()
        {
            InitializeComponent();
            // A property-changed callback does not run for a property's default value, so the
            // colours for the default Information type are set here.
            Foreground = (SolidColorBrush)FindResource("ValidationForegroundDark");
            Background = (SolidColorBrush)FindResource("ValidationBackgroundGrey");
        }

        public string MessageText
        {
            get => (string)GetValue(MessageTextProperty);
            set => SetValue(MessageTextProperty, value);
        }

        public NotificationTypes IconType
        {
            get => (NotificationTypes)GetValue(IconTypeProperty);
            set => SetValue(IconTypeProperty, value);
        }

        public double MessageFontSize
        {
            get => (double)GetValue(MessageFontSizeProperty);
            set => SetValue(MessageFontSizeProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public bool PadTitle
        {
            get => (bool)GetValue(PadTitleProperty);
            set => SetValue(PadTitleProperty, value);
        }

        private static void MessageTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is NotificationControl control)) return;
            if (e.NewValue == null) return;
            // Measures the text as a single unwrapped line in the text block's font to get its
            // total width.
            var formattedText = new FormattedText((string)e.NewValue,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(control.FormattedTextBlock.FontFamily, control.FormattedTextBlock.FontStyle,
                    control.FormattedTextBlock.FontWeight, control.FormattedTextBlock.FontStretch),
                control.FormattedTextBlock.FontSize,
                Brushes.Black);
            // Divides that width by the space left for text: the control's ActualWidth minus the
            // image width and the image and text-block margins. The result depends on the control
            // having been laid out.
            var lines = (int)Math.Ceiling(formattedText.Width /
                        (control.ActualWidth - control.Image.ActualWidth - control.Image.Margin.Left -
                         control.Image.Margin.Right -
                         control.FormattedTextBlock.Margin.Left - control.FormattedTextBlock.Margin.Right));
            // Only exactly two lines keeps 14. For example, with 250 of usable width, text 400
            // wide gives ceil(1.6) = 2, so the size is 14; text 600 wide gives ceil(2.4) = 3, and
            // text 200 wide gives 1, so both get 12.
            if (lines == 2)
                control.MessageFontSize = 14;
            else
                control.MessageFontSize = 12;
        }

        private static void IconTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is NotificationControl control)) return;
            // Each notification type maps to a named foreground and background brush pair.
            switch ((NotificationTypes)e.NewValue)
            {
                case NotificationTypes.Information:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundDark");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundGrey");
                    break;
                case NotificationTypes.Warning:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundRed");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundRed");
                    break;
                case NotificationTypes.Success:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundGreen");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundGreen");
                    break;
                case NotificationTypes.Complete:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundYellow");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundYellow");
                    break;

                case NotificationTypes.Information_Dark:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundBlue");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundBlue");
                    break;
                // Any other value falls back to the Information colours.
                default:
                    control.Foreground = (SolidColorBrush)control.FindResource("ValidationForegroundDark");
                    control.Background = (SolidColorBrush)control.FindResource("ValidationBackgroundGrey");
                    break;
            }
        }

        private static void IsBusyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is NotificationControl control)) return;
            var isBusy = (bool)e.NewValue;
            // Collapsed, rather than hidden, so the animation takes up no layout space when the
            // control is not busy.
            control.aniAnimationControl.Visibility = isBusy ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
