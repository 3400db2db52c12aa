using System.Windows;

using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for NotificationDialog.xaml
    /// </summary>
    public partial class NotificationDialog : DorriliaWindow
    {
        /// <summary>
        /// The XAML binds to this through a RelativeSource to the DorriliaWindow ancestor, so the
        /// property name must match.
        /// </summary>
        public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register(
            "MessageText",
            typeof(string),
            typeof(NotificationDialog),
            new PropertyMetadata(null));

        /// <summary>
        /// The default is the first value of NotificationTypes.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty = DependencyProperty.Register(
            "IconType",
            typeof(NotificationTypes),
            typeof(NotificationDialog),
            new PropertyMetadata(default(NotificationTypes)));

        /// <summary>
        /// The title text block binds to this. It stays null, and the title stays empty, until a
        /// caller sets it.
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register(
            "WindowTitle",
            typeof(string),
            typeof(NotificationDialog),
            new PropertyMetadata(null));

        /// <summary>
        ///     Initializes a new instance of the <see cref="NotificationDialog" /> class.
        /// </summary>
        public NotificationDialog(string messageText)
        {
            InitializeComponent();

            // Set after InitializeComponent, so the binding on the notification control picks up
            // the value.
            MessageText = messageText;
        }

        public string MessageText { get { return (string)GetValue(MessageTextProperty); } set { SetValue(MessageTextProperty, value); } }

        public NotificationTypes IconType { get { return (NotificationTypes)GetValue(IconTypeProperty); } set { SetValue(IconTypeProperty, value); } }

        public string WindowTitle { get { return (string)GetValue(WindowTitleProperty); } set { SetValue(WindowTitleProperty, value); } }
    }
}
