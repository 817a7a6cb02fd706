/*
 * A tree view laid out in columns. Items are generated as TreeListViewItem containers, column
 * definitions live in a lazily created GridViewColumnCollection, and two scroll viewers named
 * scrollViewerHeader and scrollViewerBody are looked up in the template. Whenever the body's
 * scroll information changes, the header takes the body's viewport width and horizontal offset so
 * the headers stay aligned with the rows. The first column is then stretched to fill the width the
 * other columns leave. The same header and width pass also runs once on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dratalix.CS.Controls
{
    /// <seealso cref="Dratalix.CS.Controls.MultiSelectCheckableTreeView" />
    public class TreeListView : MultiSelectCheckableTreeView
    {
        #region construction

        public TreeListView() : base()
        {
            // The standard Loaded event is being used because the HorizontalScrollBar and VerticalScrollBar are not defined when the RelativeWidthTreeView is being loaded.
            Loaded += OnTreeListView_Loaded;
        }

        #endregion

        #region override

        /// <summary>
        /// Every item is wrapped in a TreeListViewItem, so the levels below use the same container
        /// type.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>
        /// The columns.
        /// </value>
        public GridViewColumnCollection Columns
        {
            get
            {
                if (m_columns == null)
                {
                    m_columns = new GridViewColumnCollection();
                }

                return m_columns;
            }
        }

        /// <summary>
        /// Gets the scroll viewer.
        /// </summary>
        /// <value>
        /// The scroll viewer.
        /// </value>
        public ScrollViewer ScrollViewer
        {
            get { return m_scrollViewerBody; }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName returns null when the template lacks the named part, and later code checks
            // for null; a part of another type makes the cast throw InvalidCastException.
            m_scrollViewerHeader = (ScrollViewer)Template.FindName("scrollViewerHeader", this);
            m_scrollViewerBody = (ScrollViewer)Template.FindName("scrollViewerBody", this);

            if (m_scrollViewerBody != null)
            {
                // ScrollChanged also fires when the viewport or extent size changes, so this
                // handler also re-aligns the header and resizes the columns when the layout
                // changes.
                m_scrollViewerBody.ScrollChanged += OnScrollViewer_ScrollChanged;
            }
        }

        #region event handling

        private void OnTreeListView_Loaded(Object sender, RoutedEventArgs e)
        {
            OptimizeGridViewColumnsWidthsForETS6(this);
            ResizeGridViewColumnsWidths(this);
        }

        private void OnScrollViewer_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            if (m_scrollViewerHeader != null)
            {
                // Matching the header width to the body's viewport excludes the vertical scroll
                // bar, and copying the offset scrolls the headers together with the rows.
                m_scrollViewerHeader.Width = e.ViewportWidth;
                m_scrollViewerHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
            OptimizeGridViewColumnsWidthsForETS6(this);
            ResizeGridViewColumnsWidths(this);
        }

        #endregion

        #region helper

        /// <summary>
        /// Column 0 gets ActualWidth minus both paddings, minus the vertical scroll bar when shown,
        /// minus the ActualWidth of every other column, and never less than the control's MinWidth.
        /// Example: width 600, no padding, scroll bar 17, other columns 100 and 150 gives
        /// 600-17-100-150 = 333. Columns must not be empty, because Columns[0] is written
        /// unconditionally.
        /// </summary>
        private static void ResizeGridViewColumnsWidths(TreeListView _treeListView)
        {
            if (_treeListView.ScrollViewer == null)
            {
                return;
            }

            Double dPadding = _treeListView.Padding.Left + _treeListView.Padding.Right;
            Double dPaddingScrollViewer = _treeListView.ScrollViewer.Padding.Left + _treeListView.ScrollViewer.Padding.Right;
            Double dSpaceForFirstColumn = _treeListView.ActualWidth - dPadding - dPaddingScrollViewer;

            if (IsVerticalScrollBarVisible(_treeListView))
            {
                Double dPaddingVerticalScrollBar = GetVerticalScrollBarWidth(_treeListView.ScrollViewer);
                dSpaceForFirstColumn -= dPaddingVerticalScrollBar;
            }

            // Skip the first column
            for (Int32 nCounter = 1; nCounter < _treeListView.Columns.Count; nCounter++)
            {
                dSpaceForFirstColumn -= _treeListView.Columns[nCounter].ActualWidth;

                // Once the remainder drops below MinWidth, the loop stops and the remaining
                // columns are not subtracted.
                if (dSpaceForFirstColumn < _treeListView.MinWidth)
                {
                    dSpaceForFirstColumn = _treeListView.MinWidth;

                    break;
                }
            }

            _treeListView.Columns[0].Width = dSpaceForFirstColumn;
        }

        /// <summary>
        /// Appends one trailing space to the string content of each header from the second column
        /// on, unless it already ends with a space, so repeated calls add nothing more. Each of
        /// those headers must be a GridViewColumnHeader, because gvch is used without a null check.
        /// </summary>
        private static void OptimizeGridViewColumnsWidthsForETS6(TreeListView _treeListView)
        {
            for (Int32 nCounter = 1; nCounter < _treeListView.Columns.Count; nCounter++)
            {
                GridViewColumnHeader gvch = _treeListView.Columns[nCounter].Header as GridViewColumnHeader;

                String sContent = gvch.Content as String;

                if (sContent != null && sContent.EndsWith(" ") == false)
                {
                    sContent += " ";
                    gvch.Content = sContent;
                }
            }
        }

        /// <summary>
        /// Prefers the actual width of the template's PART_VerticalScrollBar and falls back to the
        /// system scroll bar width when that part is not found.
        /// </summary>
        private static Double GetVerticalScrollBarWidth(ScrollViewer _scrollViewer)
        {
            Double dVerticalScrollBarWidth = SystemParameters.VerticalScrollBarWidth;
            var objVerticalScrollBar = _scrollViewer.Template.FindName("PART_VerticalScrollBar", _scrollViewer) as ScrollBar;

            if (objVerticalScrollBar != null)
            {
                dVerticalScrollBarWidth = objVerticalScrollBar.ActualWidth;
            }

            return dVerticalScrollBarWidth;
        }

        private static Boolean IsHorizontalScrollBarVisible(TreeListView _treeListView)
        {
            return (_treeListView.ScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible);
        }

        private static Boolean IsVerticalScrollBarVisible(TreeListView _treeListView)
        {
            return (_treeListView.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible);
        }

        #endregion

        #region fields

        private GridViewColumnCollection m_columns;
        private ScrollViewer m_scrollViewerHeader;
        private ScrollViewer m_scrollViewerBody;

        #endregion
    }
}
