/*
 * Static searches over the WPF visual tree. They walk upward from an element to a matching
 * ancestor, or depth-first downward to the first matching descendant, using
 * VisualTreeHelper.GetParent, GetChildrenCount and GetChild. Matching is by type, optionally also
 * by element Name or by reference. Each search returns null when nothing matches.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Dorrilia.Office.AddIn.UI.WPF.Helpers
{
    [ExcludeFromCodeCoverage]
    public class VisualTreeHelpers
    {
        /// <summary>
        /// Starts at the parent, so the element itself is never returned, even when it is a T.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            current = VisualTreeHelper.GetParent(current);

            while (current != null)
            {
                if (current is T)
                {
                    return (T)current;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }
        
        /// <summary>
        /// Unlike the first overload, this one also tests the starting element. It returns
        /// lookupItem only if lookupItem is current or one of current's visual ancestors, and
        /// otherwise returns null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current, T lookupItem) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T && current == lookupItem)
                {
                    return (T)current;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }
        
        /// <summary>
        /// Also tests the starting element itself. A null or empty parentName matches the nearest T
        /// by type alone; otherwise both the type and the FrameworkElement.Name must match.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current, string parentName) where T : DependencyObject
        {
            while (current != null)
            {
                if(!string.IsNullOrEmpty(parentName))
                {
                    if (current is T && (current is FrameworkElement frameworkElement && frameworkElement.Name == parentName))
                    {
                        return (T)current;
                    }
                }
                else
                {
                    if (current is T)
                    {
                        return (T)current;
                    }
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>
        /// Searches depth-first in child index order. A non-T child is searched into, a T child
        /// with the wrong name is also searched into, and an empty childName takes the first T
        /// found. Example: a Grid holding a Border that wraps a TextBox named "a" returns that
        /// TextBox for FindChild&lt;TextBox&gt;(grid, "a"). The parent itself is never tested.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (!(child is T))
                {
                    foundChild = FindChild<T>(child, childName);

                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    if (child is FrameworkElement frameworkElement && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }

                    foundChild = FindChild<T>(child, childName);

                    if (foundChild != null) break;
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Returns the first T in depth-first order and does not look inside a T once found. The
        /// parent itself is not tested.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (!(child is T))
                {
                    foundChild = FindChild<T>(child);
                    if (foundChild != null) break;
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Same depth-first, first-match search as the one-argument FindChild, but typed on Visual.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = null;

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);

                child = v as T;

                if (child == null)

                {

                    child = GetVisualChild<T>(v);
                }

                if (child != null)
                {
                    break;
                }
            }

            return child;
        }
    }
}
