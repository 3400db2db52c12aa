/*
 * WPF validation rule that accepts absolute http or https URLs. An optional Wrapper, a
 * DependencyObject so its flag can be set through binding, decides whether an empty value passes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Dorrilia.Plugins.Excel.GUI.Validators
{
    public class URLValidator : ValidationRule
    {
        public Wrapper Wrapper { get; set; }

        public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var valueAsString = Convert.ToString(value);
            // Empty passes only when a Wrapper is set and allows it; Convert.ToString turns null
            // into an empty string, so null is treated the same way.
            if (Wrapper != null && Wrapper.AcceptsEmptyString && valueAsString == string.Empty)
            {
                return new System.Windows.Controls.ValidationResult(true, null);
            }

            if (string.IsNullOrEmpty(valueAsString))
            {
                return new System.Windows.Controls.ValidationResult(false, "Value cannot be coverted to string.");
            }

            // A relative path such as "a/b" fails TryCreate in Absolute mode, and an absolute ftp
            // address fails the scheme check.
            if (!(Uri.TryCreate(valueAsString, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)))
            {
                return new System.Windows.Controls.ValidationResult(false, "Input is not valid URL");
            }

            return new System.Windows.Controls.ValidationResult(true, null);
        }
    }

    public class Wrapper : DependencyObject
    {
        // Using a DependencyProperty as the backing store for AcceptsEmptyString.
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AcceptsEmptyStringProperty =
            DependencyProperty.Register("AcceptsEmptyString", typeof(bool), typeof(Wrapper),
            new FrameworkPropertyMetadata(null));

        public bool AcceptsEmptyString
        {
            get { return (bool)GetValue(AcceptsEmptyStringProperty); }
            set { SetValue(AcceptsEmptyStringProperty, value); }
        }
    }
}
