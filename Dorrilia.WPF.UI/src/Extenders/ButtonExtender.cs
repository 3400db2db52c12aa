/*
 * Defines three attached image properties that any UIElement can carry: a normal image, a disabled
 * image and a hover image. A button style or template can read them to pick the picture for each
 * state. Each property has a static Set/Get pair, which XAML uses to resolve the attached name,
 * and each defaults to null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Dorrilia.WPF.UI.Extenders
{
    /// <summary>
    /// https://stackoverflow.com/questions/15858659/using-image-as-buttons-content
    /// Extends the dot net button to actually display an image too.
    /// 
    /// This lets you get away from nasty wrapping images inside buttons.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ButtonExtender : DependencyObject
    {
        /// <summary>
        /// Registered as "Image". The AffectsMeasure and AffectsArrange options make a change
        /// invalidate the owner's layout, so a new picture of a different size is measured and
        /// arranged again.
        /// </summary>
        public static readonly DependencyProperty _imageProperty
          = DependencyProperty.RegisterAttached("Image", typeof(ImageSource),
                                                typeof(ButtonExtender), new FrameworkPropertyMetadata(null,
                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty _disImageProperty
          = DependencyProperty.RegisterAttached("DisabledImage", typeof(ImageSource),
                                                typeof(ButtonExtender), new FrameworkPropertyMetadata(null,
                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty _hoverImageProperty
          = DependencyProperty.RegisterAttached("HoverImage", typeof(ImageSource),
                                                typeof(ButtonExtender), new FrameworkPropertyMetadata(null,
                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Takes object, but WPF checks the type inside SetValue and rejects anything that is
        /// neither an ImageSource nor null with an ArgumentException.
        /// </summary>
        public static void SetImage(UIElement element, object o)
        {
            element.SetValue(_imageProperty, o);
        }

        /// <summary>
        /// Returns the registered default, null, when nothing was set. The cast cannot fail because
        /// SetValue only accepts ImageSource values.
        /// </summary>
        public static ImageSource GetImage(UIElement element)
        {
            return (ImageSource)element.GetValue(_imageProperty);
        }

        /// <summary>
        /// Same contract as SetImage: the value must be an ImageSource or null.
        /// </summary>
        public static void SetDisabledImage(UIElement element, object o)
        {
            element.SetValue(_disImageProperty, o);
        }

        public static ImageSource GetDisabledImage(UIElement element)
        {
            return (ImageSource)element.GetValue(_disImageProperty);
        }

        /// <summary>
        /// Same contract as SetImage: the value must be an ImageSource or null.
        /// </summary>
        public static void SetHoverImage(UIElement element, object o)
        {
            element.SetValue(_hoverImageProperty, o);
        }

        public static ImageSource GetHoverImage(UIElement element)
        {
            return (ImageSource)element.GetValue(_hoverImageProperty);
        }
    }
}
