/*
 * Visual-tree search helpers that match on exact runtime type, so subclasses of the requested type
 * never match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Soltenor.Presentation.Extensions {

    public static class DependencyObjectExtensions {

        public static List<DependencyObject> GetChildren(this DependencyObject obj, System.Type childrenType) {
            var children = new List<DependencyObject>();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i) {
                children.Add(VisualTreeHelper.GetChild(obj, i));
            }
            if (!children.Any()) {
                return children;
            }
            // If any direct child has the exact type, only those children are returned and the
            // search goes no deeper. Otherwise each child's subtree is searched and the results
            // are flattened. A leaf returns an empty list.
            return children.All(c => c.GetType() != childrenType) ? children.SelectMany(c => c.GetChildren(childrenType)).ToList() : children.Where(c => c.GetType() == childrenType).ToList();
        }

        public static DependencyObject GetParent(this DependencyObject obj, System.Type parentType) {
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent == null) {
                return null;
            }
            // Climbs one ancestor per call; reaching the root without a match returns null.
            return parent.GetType() != parentType ? parent.GetParent(parentType) : parent;
        }

    }

}
