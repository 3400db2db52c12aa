/*
 * Displays a title and a message through two string dependency properties that XAML can bind to.
 * Both default to an empty string, and SetMessage assigns both in one call.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ValidationControl.xaml
    /// </summary>
    public partial class ValidationControl : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so the title takes part in binding and change
        /// notification; the default is an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty
           = DependencyProperty.Register(name: "TitleText",
                                       propertyType: typeof(String),
                                       ownerType: typeof(ValidationControl),
                                       typeMetadata: new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MessageTextProperty
            = DependencyProperty.Register(name: "MessageText",
                                      propertyType: typeof(String),
                                      ownerType: typeof(ValidationControl),
                                      typeMetadata: new PropertyMetadata(string.Empty));

        public ValidationControl()
        {
            InitializeComponent();
        }

        public String TitleText
        {
            get { return (String)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public String MessageText
        {
            get { return (String)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        /// <summary>
        /// Sets the title before the message, so bindings on each property update separately;
        /// passing null stores null in place of the empty default.
        /// </summary>
        public void SetMessage(String title, String message)
        {
            TitleText = title;
            MessageText = message;
        }
    }
}
