/*
 * A check-box tree item whose selected flag follows its IsChecked state. Setting IsItemSelected
 * does not store the value directly: it sets IsChecked, and the item's own PropertyChanged
 * handler, subscribed in the constructor, copies the new check state into m_fIsItemSelected. That
 * copy then notifies the owning MultiSelectCheckableTreeView and raises a change notification for
 * IsItemSelected. The owning tree view is found by climbing item containers and cached once found.
 * Dispose removes the self-subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dratalix.CS.Controls
{
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="System.IDisposable" />
    public class MultiSelectCheckableTreeViewItem : CheckableTreeViewItem, INotifyPropertyChanged, IDisposable
    {
        // Declare the dependency properties
        public const string sPROPERTY_NAME_IS_ITEM_SELECTED = "IsItemSelected";

        #region Construction

        public MultiSelectCheckableTreeViewItem() : base()
        {
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Cached after the first non-null lookup; a null result is not cached, so the lookup is
        /// retried on the next read.
        /// </summary>
        internal MultiSelectCheckableTreeView ParentTreeView
        {
            get
            {
                if (m_tvParent == null)
                {
                    m_tvParent = GetParentTreeView();
                }

                return m_tvParent;
            }
        }

        private ItemsControl ParentItemsControl
        {
            get { return ItemsControlFromItemContainer(this); }
        }

        public Boolean IsItemSelected
        {
            get { return m_fIsItemSelected; }
            // The setter routes through IsChecked. m_fIsItemSelected changes only when
            // OnPropertyChanged receives the resulting IsChecked notification.
            set { SetIsChecked(value); }
        }

        protected void InitIsItemSelected(Boolean _fValue)
        {
            m_fIsItemSelected = _fValue;
        }

        /// <summary>
        /// Does nothing on an unchanged value. Otherwise it stores the value, tells the parent tree
        /// view so it can raise SelectedItemChanged, then raises PropertyChanged for
        /// IsItemSelected.
        /// </summary>
        protected void SetIsItemSelected(Boolean _fValue)
        {
            if (m_fIsItemSelected == _fValue)
            {
                return;
            }

            InitIsItemSelected(_fValue);

            FireEventSelectedItemChanged();

            NotifyPropertyChanged(sPROPERTY_NAME_IS_ITEM_SELECTED);
        }

        /// <summary>
        /// Compares against the selected flag, not against IsChecked, so a request equal to the
        /// current flag is skipped even if the check state differs.
        /// </summary>
        protected void SetIsChecked(Boolean _fValue)
        {
            if (m_fIsItemSelected == _fValue)
            {
                return;
            }

            IsChecked = _fValue;
        }

        #endregion

        #region Event Handling

        private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == sPROPERTY_NAME_IS_CHECKED)
            {
                CheckableTreeViewItem treeViewItem = sender as CheckableTreeViewItem;

                if (treeViewItem != null)
                {
                    // Only a check state equal to true selects the item; any other state clears
                    // it.
                    SetIsItemSelected(treeViewItem.IsChecked == true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="_fDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool _fDisposing)
        {
            if (_fDisposing)
            {
                PropertyChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// Climbs through generating ItemsControls: each item's source is its parent item or, at
        /// the top, the tree. It stops at the first MultiSelectCheckableTreeView and returns null
        /// when the chain ends first, for example while the container is not yet attached.
        /// </summary>
        private MultiSelectCheckableTreeView GetParentTreeView()
        {
            MultiSelectCheckableTreeView treeViewResult = null;
            ItemsControl icParentItemControl = ParentItemsControl;

            if (icParentItemControl == null)
            {
                return treeViewResult;
            }

            while (icParentItemControl != null)
            {
                treeViewResult = icParentItemControl as MultiSelectCheckableTreeView;

                if (treeViewResult != null)
                {
                    break;
                }
                else
                {
                    icParentItemControl = ItemsControlFromItemContainer(icParentItemControl);
                }
            }

            return treeViewResult;
        }

        private void FireEventSelectedItemChanged()
        {
            if (ParentTreeView != null)
            {
                ParentTreeView.FireEventSelectedItemChanged(this);
            }
        }

        /// <summary>
        /// Calls OnMouseDown directly with a synthesized right-button event on the primary mouse,
        /// with timestamp 0. Nothing is raised through the element tree; only this item's
        /// OnMouseDown logic runs.
        /// </summary>
        internal void InvokeMouseDown()
        {
            MouseButtonEventArgs eaMouseDown = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Right);

            eaMouseDown.RoutedEvent = Mouse.MouseDownEvent;

            OnMouseDown(eaMouseDown);
        }

        // Fields
        private MultiSelectCheckableTreeView m_tvParent;
        private Boolean m_fIsItemSelected;
    }
}
