/*
 * Provides one attached string property, SelectedName, stored on any UIElement, defaulting to null
 * and invalidating measure and arrange when it changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Dorrilia.Core.WPF.UI.Extenders
{
    [ExcludeFromCodeCoverage]
    public class ToggleButtonExtender : DependencyObject
    {
        #region Selected Name

        public static readonly DependencyProperty _selectedName =
            DependencyProperty.RegisterAttached("SelectedName", typeof(string), typeof(ToggleButtonExtender),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Takes object, but the property is registered as string, so WPF rejects any non-null
        /// value that is not a string with an exception.
        /// </summary>
        public static void SetSelectedName(UIElement element, object o)
        {
            element.SetValue(_selectedName, o);
        }

        public static string GetSelectedName(UIElement element)
        {
            return (string)element.GetValue(_selectedName);
        }

        #endregion
    }
}
