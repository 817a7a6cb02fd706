/*
 * Item container for TreeListView. It generates further TreeListViewItem containers for its
 * children and reports its nesting depth: 0 for an item whose container parent is not a
 * TreeListViewItem, otherwise the parent's level plus one. The depth is computed once by climbing
 * through parents and cached in m_nLevel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.Controls
{
    /// <seealso cref="Dratalix.CS.Controls.MultiSelectCheckableTreeViewItem" />
    public class TreeListViewItem : MultiSelectCheckableTreeViewItem
    {
        #region construction

        public TreeListViewItem() : base()
        {
        }

        #endregion

        #region override

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override Boolean IsItemItsOwnContainerOverride(Object _item)
        {
            // Items that are already TreeListViewItem are used as their own containers; anything
            // else gets a new container from GetContainerForItemOverride.
            return (_item is TreeListViewItem);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public Int32 Level
        {
            get
            {
                // -1 marks the level as not yet computed. The first read fixes it, so a read made
                // before the container is attached to its parent caches 0.
                if (m_nLevel == -1)
                {
                    TreeListViewItem parent = ItemsControlFromItemContainer(this) as TreeListViewItem;

                    m_nLevel = (parent != null) ? parent.Level + 1 : 0;
                }

                return m_nLevel;
            }
        }

        #endregion

        // Fields
        private Int32 m_nLevel = -1;
    }
}
