/*
 * Defines one attached string property, SelectedName, with a Set/Get pair for XAML. A change
 * invalidates the element's measure and arrange, and the value defaults to null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Dorrilia.WPF.UI.Extenders {

    [ExcludeFromCodeCoverage]
    public class ToggleButtonExtender : DependencyObject {
        public static readonly DependencyProperty _selectedName
          = DependencyProperty.RegisterAttached("SelectedName", typeof(string),
                                                typeof(ToggleButtonExtender), new FrameworkPropertyMetadata(null,
                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));


        /// <summary>
        /// Takes object, but WPF rejects any value that is neither a string nor null with an
        /// ArgumentException.
        /// </summary>
        public static void SetSelectedName(UIElement element, object o) {
            element.SetValue(_selectedName, o);
        }

        public static string GetSelectedName(UIElement element) {
            return (string)element.GetValue(_selectedName);
        }
    }
}
