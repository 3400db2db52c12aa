/*
 * Exposes one untyped Data dependency property; deriving from Freezable lets a proxy placed in
 * resources receive bindings, so Data can carry a DataContext to elements outside the visual tree.
 */
using System.Windows;

namespace Dorrilia.Core.WPF.UI.Extenders
{
    /// <summary>
    /// Proxy to retrieve DataContext outside of static visual tree.
    /// </summary>
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                typeof(object),
                typeof(BindingProxy),
                new UIPropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Freezable requires this factory when cloning; it returns an empty proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
