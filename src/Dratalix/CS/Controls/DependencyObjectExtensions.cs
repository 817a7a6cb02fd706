/*
 * Extension methods that walk the visual tree. GetChildren yields a node's direct visual children
 * in index order, and GetDescendants builds on it to yield every descendant depth-first, each
 * child before its own subtree. Both are lazy iterators, so the tree is read only as the caller
 * enumerates, and changes made to the tree during enumeration are seen by the later steps.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dratalix.CS.Controls
{
    internal static class DependencyObjectExtensions
    {
        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="_parent">The parent.</param>
        /// <returns></returns>
        public static IEnumerable<DependencyObject> GetChildren(this DependencyObject _parent)
        {
            Int32 nCount = VisualTreeHelper.GetChildrenCount(_parent);

            for (Int32 nIndex = 0; nIndex < nCount; nIndex++)
            {
                yield return VisualTreeHelper.GetChild(_parent, nIndex);
            }
        }

        /// <summary>
        /// Gets the descendants.
        /// </summary>
        /// <param name="_obj">The object.</param>
        /// <returns></returns>
        public static IEnumerable<DependencyObject> GetDescendants(this DependencyObject _obj)
        {
            foreach (DependencyObject child in _obj.GetChildren())
            {
                yield return child;

                // Each level of depth adds one nested enumerator, so an item at depth d passes
                // through d yield returns before reaching the caller.
                foreach (DependencyObject grandChild in child.GetDescendants())
                {
                    yield return grandChild;
                }
            }
        }
    }
}
