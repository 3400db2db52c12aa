/*
 * Defines three attached ImageSource properties, a normal, a disabled and a hover image, that any
 * UIElement can carry through the matching static Get and Set pairs. Each defaults to null and is
 * flagged to invalidate the owner's measure and arrange when it changes, so a new image can resize
 * the element. Nothing in this class reads the values; they are only stored on the element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Dorrilia.Core.WPF.UI.Extenders
{
    [ExcludeFromCodeCoverage]
    public class ButtonExtender
    {
        #region Main Image

        /// <summary>
        /// Registered under the name Image, which markup refers to as ButtonExtender.Image; the
        /// SetImage and GetImage names must match it for XAML to resolve the attached property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(ButtonExtender),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        public static void SetImage(UIElement element, ImageSource value)
        {
            element.SetValue(ImageProperty, value);
        }

        public static ImageSource GetImage(UIElement element)
        {
            // Returns null when no image was set, since the registered default is null.
            return (ImageSource)element.GetValue(ImageProperty);
        }

        #endregion

        #region Disabled Image

        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.RegisterAttached("DisabledImage", typeof(ImageSource), typeof(ButtonExtender),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        public static void SetDisabledImage(UIElement element, ImageSource o)
        {
            element.SetValue(DisabledImageProperty, o);
        }

        public static ImageSource GetDisabledImage(UIElement element)
        {
            return (ImageSource)element.GetValue(DisabledImageProperty);
        }

        #endregion

        #region Hover Image

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.RegisterAttached("HoverImage", typeof(ImageSource), typeof(ButtonExtender),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        public static void SetHoverImage(UIElement element, ImageSource o)
        {
            element.SetValue(HoverImageProperty, o);
        }

        public static ImageSource GetHoverImage(UIElement element)
        {
            return (ImageSource)element.GetValue(HoverImageProperty);
        }

        #endregion
    }
}
