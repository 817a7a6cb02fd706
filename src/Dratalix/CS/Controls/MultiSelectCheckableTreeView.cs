/*
 * A TreeView that keeps its own multi-selection state on MultiSelectCheckableTreeViewItem
 * containers instead of using the built-in single SelectedItem. Key-up and mouse-up are
 * intercepted: arrow keys and plain row clicks go to Select, which reads the live Ctrl and Shift
 * state to replace, toggle or range-select, while Space toggles the focused item. Clicks on an
 * item's check box select nothing directly; they subscribe to that item's PropertyChanged so that
 * its IsChecked change raises SelectionChanged. Every selection write goes through
 * SetIsItemSelected, which sets the shared m_fSelectionHasChanged flag; each public operation
 * resets the flag first and raises SelectionChanged only if the flag ended up set.
 * m_tviLastItemSelected is the anchor for Shift ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Dratalix.CS.Controls
{
    public class MultiSelectCheckableTreeView : TreeView
    {
        // Declare the dependency properties
        public const string sPROPERTY_NAME_ENABLE_MULTI_SELECTION = "EnableMultiSelection";
        public const string sPROPERTY_NAME_ITEM_IS_CHECKABLE = "ItemIsCheckable";

        /// <summary>
        /// Both properties are registered with this control as owner type, so they also apply to
        /// instances of derived classes.
        /// </summary>
        public static readonly DependencyProperty EnableMultiSelectionProperty = DependencyProperty.Register(sPROPERTY_NAME_ENABLE_MULTI_SELECTION, typeof(bool), typeof(MultiSelectCheckableTreeView), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// EnableMultiSelection defaults to true and ItemIsCheckable to false. EnableMultiSelection
        /// is read in OnPreviewKeyUp, OnPreviewMouseUp and ToggleSelection to decide whether Ctrl
        /// and Shift may extend the selection.
        /// </summary>
        public static readonly DependencyProperty ItemIsCheckableProperty = DependencyProperty.Register(sPROPERTY_NAME_ITEM_IS_CHECKABLE, typeof(bool), typeof(MultiSelectCheckableTreeView), new FrameworkPropertyMetadata(false));

        // Add Events
        public event EventHandler<RoutedPropertyChangedEventArgs<Object>> SelectedItemChanged;
        /// <summary>
        /// These are plain CLR events raised only by the Fire methods below. Both carry the
        /// affected item as NewValue and null as OldValue; SelectedItemChanged is triggered by
        /// items when their own selected flag flips.
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<Object>> SelectionChanged;

        /// <summary>
        /// Read after a reset and a series of SetIsItemSelected calls, to tell whether any of those
        /// calls actually changed an item.
        /// </summary>
        private bool SelectionHasChanged
        {
            get { return m_fSelectionHasChanged; }
        }

        private bool IsKeyboardMode
        {
            get { return m_fIsKeyboardMode; }
            set { m_fIsKeyboardMode = value; }
        }

        /// <summary>
        /// Queries the live keyboard state at the moment of the call rather than the modifiers of
        /// the event being handled, so either Ctrl key counts.
        /// </summary>
        private static bool IsCtrlKeyPressed
        {
            get
            {
                bool fIsLeftCtrl = Keyboard.IsKeyDown(Key.LeftCtrl);
                bool fIsRightCtrl = Keyboard.IsKeyDown(Key.RightCtrl);
                return (fIsLeftCtrl || fIsRightCtrl);
            }
        }

        private static bool IsShiftKeyPressed
        {
            get
            {
                bool fIsLeftShift = Keyboard.IsKeyDown(Key.LeftShift);
                bool fIsRightShift = Keyboard.IsKeyDown(Key.RightShift);
                return (fIsLeftShift || fIsRightShift);
            }
        }

        private static bool IsLeftMouseButtonPressed
        {
            get { return (Mouse.LeftButton == MouseButtonState.Pressed); }
        }

        public MultiSelectCheckableTreeView()
        {
        }

        /// <summary>
        /// Built fresh on each read from SelectedTreeViewItems, projecting each selected container
        /// to its Header in the same tree order.
        /// </summary>
        public IList<Object> SelectedTreeViewItemsHeader
        {
            // Linq
            get { return SelectedTreeViewItems.Select(treeViewItem => treeViewItem.Header).ToList(); }
        }

        /// <summary>
        /// Walks all containers, including those in collapsed branches, in parent-before-children
        /// order and keeps those whose IsItemSelected is true. Only Items entries that are
        /// themselves MultiSelectCheckableTreeViewItem are visited, and a new list is built on
        /// every read.
        /// </summary>
        public IList<MultiSelectCheckableTreeViewItem> SelectedTreeViewItems
        {
            // Linq
            get { return GetTreeViewItemsRecursiv(this, true).Where(tvi => tvi.IsItemSelected).ToList(); }
        }

        public bool EnableMultiSelection
        {
            get { return (bool)GetValue(EnableMultiSelectionProperty); }
            set { SetValue(EnableMultiSelectionProperty, value); }
        }

        public bool ItemIsCheckable
        {
            get { return (bool)GetValue(ItemIsCheckableProperty); }
            set { SetValue(ItemIsCheckableProperty, value); }
        }

        #region Event Handling

        /// <summary>
        /// Acts on key release, and only when nothing earlier marked the event handled. The target
        /// is whichever item holds keyboard focus at key-up; the event is marked handled only when
        /// such an item is found, so keys pressed elsewhere pass through.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            if (e.Handled == false)
            {
                if (IsArrowKey(e.Key) || IsSpaceKey(e.Key))
                {
                    MultiSelectCheckableTreeViewItem treeViewItem = GetKeyboardFocusedTreeViewItem();

                    if (treeViewItem != null)
                    {
                        m_fIsKeyboardMode = true;

                        if (IsArrowKey(e.Key))
                        {
                            // Arrow selection passes EnableMultiSelection, so Ctrl or Shift held
                            // during arrow navigation toggles or extends the selection just as it
                            // does for clicks.
                            Select(treeViewItem, EnableMultiSelection);
                        }
                        else if (IsSpaceKey(e.Key))
                        {
                            ToggleSelection(treeViewItem);
                        }

                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only a single left click is processed; the second click of a double click arrives with
        /// ClickCount 2 and is ignored. The clicked container is found by climbing from
        /// OriginalSource, the element that was actually hit.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 1)
            {
                MultiSelectCheckableTreeViewItem treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);

                if (treeViewItem != null)
                {
                    if (IsCheckBox(e.OriginalSource as DependencyObject))
                    {
                        // A check box click does not select; the handler added here removes itself
                        // after the first IsChecked notification it receives from this item.
                        treeViewItem.PropertyChanged += OnPropertyChanged;
                    }
                    else if (IsExpander(e.OriginalSource as DependencyObject))
                    {
                    }
                    else
                    {
                        // Clicks on the expander toggle fall into the empty branch, so expanding
                        // or collapsing never changes the selection; any other part of the row
                        // leaves keyboard mode and selects the item, honouring Ctrl and Shift when
                        // multi-selection is enabled.
                        m_fIsKeyboardMode = false;

                        Select(treeViewItem, EnableMultiSelection);
                    }
                }
            }
        }

        /// <summary>
        /// Only the IsChecked notification matters; other property changes leave the subscription
        /// in place.
        /// </summary>
        private void OnPropertyChanged(Object _sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                MultiSelectCheckableTreeViewItem treeViewItem = _sender as MultiSelectCheckableTreeViewItem;

                if (treeViewItem != null)
                {
                    // This fires without the SelectionHasChanged flag. The item's own handler,
                    // subscribed in its constructor and so invoked before this one, has already
                    // copied the check state into IsItemSelected.
                    FireEventSelectionChanged(treeViewItem);

                    treeViewItem.PropertyChanged -= OnPropertyChanged;
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears only this item, leaving other items and the Shift anchor unchanged.
        /// SelectionChanged fires only if the item was selected and the caller did not ask for
        /// silence.
        /// </summary>
        public void Deselect(MultiSelectCheckableTreeViewItem _tvi, bool _fDontFireEventSelectionChanged = false)
        {
            if (_tvi == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']", "_tvi"));
            }

            ResetSelectionHasChanged();

            SetIsItemSelected(_tvi, false);

            if (SelectionHasChanged && !_fDontFireEventSelectionChanged)
            {
                FireEventSelectionChanged(_tvi);
            }
        }

        /// <summary>
        /// Space-key toggle. A selected item is deselected. An unselected item is added to the
        /// existing selection and becomes the anchor when multi-selection is enabled; otherwise it
        /// goes through Select with multi-selection off, which clears the others first.
        /// </summary>
        private void ToggleSelection(MultiSelectCheckableTreeViewItem _tvi)
        {
            if (_tvi.IsItemSelected)
            {
                Deselect(_tvi);
            }
            else if (EnableMultiSelection)
            {
                ResetSelectionHasChanged();

                SetIsItemSelected(_tvi, true);

                m_tviLastItemSelected = _tvi;

                if (SelectionHasChanged)
                {
                    FireEventSelectionChanged(_tvi);
                }
            }
            else
            {
                Select(_tvi);
            }
        }

        /// <summary>
        /// The central selection routine; it throws on null. Shift, with an anchor and
        /// multi-selection allowed, selects the whole visible range from the anchor to _tvi and
        /// leaves the anchor in place. Ctrl toggles _tvi and makes it the anchor. Otherwise _tvi is
        /// selected and becomes the anchor.
        /// </summary>
        public void Select(MultiSelectCheckableTreeViewItem _tvi, bool _fAllowMultiSelection = false, bool _fDontFireEventSelectionChanged = false)
        {
            if (_tvi == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']", "_tvi"));
            }

            ResetSelectionHasChanged();

            // Other items keep their state only when Ctrl is held and multi-selection is allowed.
            // With multi-selection off, Ctrl still reaches the toggle branch below, so a Ctrl
            // click on the only selected item leaves nothing selected.
            if (!IsCtrlKeyPressed || !_fAllowMultiSelection)
            {
                DeselectAllOther(_tvi);
            }

            if (IsShiftKeyPressed && m_tviLastItemSelected != null && _fAllowMultiSelection)
            {
                // Example: anchor at visible index 2 and a Shift click on index 5 without Ctrl:
                // all other items are cleared, then indices 2, 3, 4 and 5 are selected, and the
                // anchor stays at 2.
                List<MultiSelectCheckableTreeViewItem> liRangeItems = GetTreeViewItemRange(m_tviLastItemSelected, _tvi);

                if (liRangeItems.Count > 0)
                {
                    foreach (MultiSelectCheckableTreeViewItem tviRange in liRangeItems)
                    {
                        SetIsItemSelected(tviRange, true);
                    }
                }
            }
            else if (IsCtrlKeyPressed)
            {
                Boolean fIsItemSelected = _tvi.IsItemSelected;

                SetIsItemSelected(_tvi, !fIsItemSelected);

                m_tviLastItemSelected = _tvi;
            }
            else
            {
                if (!_tvi.IsItemSelected)
                {
                    SetIsItemSelected(_tvi, true);
                }

                m_tviLastItemSelected = _tvi;
            }

            // The event carries _tvi even when the change was to other items, for example when
            // only others were cleared.
            if (SelectionHasChanged && !_fDontFireEventSelectionChanged)
            {
                FireEventSelectionChanged(_tvi);
            }
        }

        private void DeselectAllOther(MultiSelectCheckableTreeViewItem _tvi)
        {
            DeselectRecursiv(this, _tvi);
        }

        /// <summary>
        /// Visits every Items entry that is a MultiSelectCheckableTreeViewItem, collapsed or not,
        /// and recurses into its children. Items are cleared only when _tviToIgnore is non-null;
        /// with null the walk runs but changes nothing.
        /// </summary>
        private void DeselectRecursiv(ItemsControl _icParentItem, MultiSelectCheckableTreeViewItem _tviToIgnore = null)
        {
            for (Int32 nCounter = 0; nCounter < _icParentItem.Items.Count; nCounter++)
            {
                MultiSelectCheckableTreeViewItem tvi = _icParentItem.Items[nCounter] as MultiSelectCheckableTreeViewItem;

                if (tvi != null)
                {
                    if (_tviToIgnore != null && _tviToIgnore != tvi)
                    {
                        SetIsItemSelected(tvi, false);
                    }

                    DeselectRecursiv(tvi, _tviToIgnore);
                }
            }
        }

        /// <summary>
        /// The single write path for selection in this control. It writes only on a real change and
        /// then marks SelectionHasChanged, so redundant calls neither notify nor raise
        /// SelectionChanged.
        /// </summary>
        private void SetIsItemSelected(MultiSelectCheckableTreeViewItem _tvi, Boolean _fValue)
        {
            if (_tvi.IsItemSelected != _fValue)
            {
                _tvi.IsItemSelected = _fValue;

                SetSelectionHasChanged();
            }
        }

        private void SetSelectionHasChanged()
        {
            m_fSelectionHasChanged = true;
        }

        /// <summary>
        /// Called at the start of each public operation so that the flag reflects only that
        /// operation's own writes.
        /// </summary>
        private void ResetSelectionHasChanged()
        {
            m_fSelectionHasChanged = false;
        }

        #region Events ausführen

        /// <summary>
        /// Hit-testing returns template parts, so a Rectangle whose TemplatedParent is a CheckBox
        /// also counts. Any other part of a check box template returns false, and that click is
        /// treated as a row click.
        /// </summary>
        private bool IsCheckBox(DependencyObject _depObj)
        {
            bool fResult = false;

            if (_depObj == null)
            {
                return fResult;
            }

            if (_depObj is FrameworkElement element)
            {
                CheckBox checkBox = null;

                if (element is CheckBox)
                {
                    checkBox = element as CheckBox;
                }
                else if (element is System.Windows.Shapes.Rectangle)
                {
                    checkBox = element.TemplatedParent as CheckBox;
                }

                if (checkBox != null)
                {
                    fResult = true;
                }
            }

            return fResult;
        }

        /// <summary>
        /// Treats a ToggleButton, or a Border or Path whose TemplatedParent is a ToggleButton, as
        /// the expander, so clicks on the glyph's drawn parts are recognised.
        /// </summary>
        private bool IsExpander(DependencyObject _depObj)
        {
            bool fResult = false;

            if (_depObj == null)
            {
                return fResult;
            }

            if (_depObj is FrameworkElement element)
            {
                System.Windows.Controls.Primitives.ToggleButton toggleButton = null;

                if (element is System.Windows.Controls.Primitives.ToggleButton)
                {
                    toggleButton = element as System.Windows.Controls.Primitives.ToggleButton;
                }
                else if (element is Border || element is System.Windows.Shapes.Path)
                {
                    toggleButton = element.TemplatedParent as System.Windows.Controls.Primitives.ToggleButton;
                }

                if (toggleButton != null)
                {
                    fResult = true;
                }
            }

            return fResult;
        }

        #endregion

        #region Hilfsmethoden

        private static bool IsSpaceKey(Key _key)
        {
            return (_key == Key.Space);
        }

        private static bool IsArrowKey(Key _key)
        {
            return (_key == Key.Up || _key == Key.Down || _key == Key.Left || _key == Key.Right);
        }

        /// <summary>
        /// Climbs from the hit element to the nearest TreeViewItem ancestor. It uses the visual
        /// parent for Visual or Visual3D and the logical parent otherwise, such as for text content
        /// elements. It returns null if no ancestor exists or if the first one found is not this
        /// item type.
        /// </summary>
        private static MultiSelectCheckableTreeViewItem GetTreeViewItem(DependencyObject _sender)
        {
            while (_sender != null && !(_sender is TreeViewItem))
            {
                _sender = (_sender is Visual || _sender is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(_sender) : LogicalTreeHelper.GetParent(_sender);
            }

            return _sender as MultiSelectCheckableTreeViewItem;
        }

        private MultiSelectCheckableTreeViewItem GetKeyboardFocusedTreeViewItem()
        {
            return GetKeyboardFocusedTreeViewItem(this);
        }

        /// <summary>
        /// Depth-first search, collapsed branches included, for the container whose own
        /// IsKeyboardFocused is true (focus on the item itself, not on an element inside it). The
        /// loop condition tviReturn == null ends the search as soon as a nested call finds a match.
        /// </summary>
        private MultiSelectCheckableTreeViewItem GetKeyboardFocusedTreeViewItem(ItemsControl _icParentItem)
        {
            if (_icParentItem == null)
            {
                return null;
            }

            if (_icParentItem.Items.Count == 0)
            {
                return null;
            }

            MultiSelectCheckableTreeViewItem tviChild = null;
            MultiSelectCheckableTreeViewItem tviReturn = null;

            for (Int32 nCounter = 0, nCount = _icParentItem.Items.Count - 1; nCounter <= nCount && tviReturn == null; nCounter++)
            {
                tviChild = _icParentItem.Items[nCounter] as MultiSelectCheckableTreeViewItem;

                if (tviChild != null)
                {
                    if (tviChild.IsKeyboardFocused)
                    {
                        tviReturn = tviChild;

                        break;
                    }
                    else
                    {
                        tviReturn = GetKeyboardFocusedTreeViewItem(tviChild);
                    }
                }
            }

            return tviReturn;
        }

        /// <summary>
        /// Flattens the tree in parent-before-children order into one list shared down the
        /// recursion. With _fIncludeCollapsedItems false, children of collapsed items are skipped,
        /// which gives the top-to-bottom order of visible rows. An ignored item is left out
        /// together with its whole subtree.
        /// </summary>
        private static List<MultiSelectCheckableTreeViewItem> GetTreeViewItemsRecursiv(ItemsControl _icParentItem, Boolean _fIncludeCollapsedItems, MultiSelectCheckableTreeViewItem _tviToIgnore = null, List<MultiSelectCheckableTreeViewItem> _liTreeViewItems = null)
        {
            if (_liTreeViewItems == null)
            {
                _liTreeViewItems = new List<MultiSelectCheckableTreeViewItem>();
            }

            for (Int32 nCounter = 0; nCounter < _icParentItem.Items.Count; nCounter++)
            {
                MultiSelectCheckableTreeViewItem tvi = _icParentItem.Items[nCounter] as MultiSelectCheckableTreeViewItem;

                if (tvi != null)
                {
                    if (_tviToIgnore == null || _tviToIgnore != tvi)
                    {
                        _liTreeViewItems.Add(tvi);

                        if (_fIncludeCollapsedItems || tvi.IsExpanded)
                        {
                            GetTreeViewItemsRecursiv(tvi, _fIncludeCollapsedItems, _tviToIgnore, _liTreeViewItems);
                        }
                    }
                }
            }

            return _liTreeViewItems;
        }

        /// <summary>
        /// Finds both ends in the visible row list and returns the inclusive slice between them, in
        /// either direction. If only one end is visible, just that item is returned; if neither is,
        /// an empty list.
        /// </summary>
        private List<MultiSelectCheckableTreeViewItem> GetTreeViewItemRange(MultiSelectCheckableTreeViewItem _tviStart, MultiSelectCheckableTreeViewItem _tviEnd)
        {
            List<MultiSelectCheckableTreeViewItem> liTreeViewItemsAll = GetTreeViewItemsRecursiv(this, false);

            Int32 nIndexStart = liTreeViewItemsAll.IndexOf(_tviStart);
            Int32 nIndexEnd = liTreeViewItemsAll.IndexOf(_tviEnd);

            // Traces: start 5, end 2 gives start 2 and count 4, so rows 2 to 5; start -1, end 3
            // gives start 3 and count 1; start 4, end -1 gives start 4 and count 1.
            Int32 nIndexNewStart = ((nIndexStart > nIndexEnd) && nIndexEnd != -1) || nIndexStart == -1 ? nIndexEnd : nIndexStart;
            Int32 nCount = nIndexStart > nIndexEnd ? nIndexStart - nIndexEnd + 1 : nIndexEnd - nIndexStart + 1;

            if (nIndexStart == -1 && nIndexEnd == -1)
            {
                nCount = 0;
            }
            else if (nIndexStart == -1 || nIndexEnd == -1)
            {
                nCount = 1;
            }

            if (nCount <= 0)
            {
                return new List<MultiSelectCheckableTreeViewItem>();
            }

            return liTreeViewItemsAll.GetRange(nIndexNewStart, nCount);
        }

        /// <summary>
        /// Public so that items can report their own selected-flag changes through the tree that
        /// owns them.
        /// </summary>
        public void FireEventSelectedItemChanged(MultiSelectCheckableTreeViewItem _tvi)
        {
            RoutedPropertyChangedEventArgs<Object> eventArg = new RoutedPropertyChangedEventArgs<Object>(null, _tvi);

            SelectedItemChanged?.Invoke(this, eventArg);
        }

        public void FireEventSelectionChanged(MultiSelectCheckableTreeViewItem _tvi)
        {
            RoutedPropertyChangedEventArgs<Object> eventArg = new RoutedPropertyChangedEventArgs<Object>(null, _tvi);

            SelectionChanged?.Invoke(this, eventArg);
        }

        #endregion

        // Fields
        private MultiSelectCheckableTreeViewItem m_tviLastItemSelected;
        /// <summary>
        /// Written as true by handled arrow and Space keys and as false by plain row clicks.
        /// </summary>
        private Boolean m_fIsKeyboardMode;
        /// <summary>
        /// Set by SetIsItemSelected and cleared by ResetSelectionHasChanged; it is only meaningful
        /// between the two within one operation.
        /// </summary>
        private Boolean m_fSelectionHasChanged;
    }
}
