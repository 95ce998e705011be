using System.Windows;
using System.Windows.Media;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Looks up a named element in the visual tree below a parent, e.g. inside a template row.
    /// </summary>
    public static class UIChildFinder
    {
        /// <summary>
        /// Depth-first search for the first descendant of type T with the given name; null when
        /// there is none.
        /// </summary>
        public static T? FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild && child is FrameworkElement frameworkElement && frameworkElement.Name == childName)
                {
                    return typedChild;
                }

                T? foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
    }
}
