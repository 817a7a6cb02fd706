using System.ComponentModel;
using System.Windows.Controls;


namespace Dratalix.CS.Controls
{
    /// <summary>
    /// This is a tree-view control with checkboxes connected to nodes.
    /// </summary>
    public class CheckableTreeViewItem : TreeViewItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Property name of the IsChecked value.
        /// </summary>
        public const string sPROPERTY_NAME_IS_CHECKED = "IsChecked";


        /// <summary>
        /// Property change event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// A new item starts unchecked.
        /// </summary>
        private bool? m_fnIsChecked = false;

        #region Public methods

        /// <summary>
        /// Gets or sets the IsChecked state of the item.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return this.m_fnIsChecked;
            }
            set
            {
                // Setting the value through the property passes it down to the children and up to
                // the parent.
                this.SetIsChecked(value, true, true);
            }
        }

        #endregion


        #region Protected Methods
        /// <summary>
        /// Sets the value of the IsChecked flag without calling OnIsCheckedChanged.
        /// </summary>
        /// <param name="_fnValue">Value the property is changed to.</param>
        protected void InitIsChecked(bool? _fnValue)
        {
            // This sets the value only, with no propagation and no notification, which suits
            // setting an initial state.
            this.m_fnIsChecked = _fnValue;
        }

        /// <summary>
        /// Sets the IsChecked property, causes INotifyPropertyChanged to be raised,
        /// and calls the optional methods to update the children and parent node(s) in the tree.
        /// </summary>
        /// <param name="_fnValue">True if checked, false if not checked, null if indeterminate.</param>
        /// <param name="_fUpdateChildren">True if the children are to be updated; otherwise false.</param>
        /// <param name="_fUpdateParent">True if the parent is to be updated; otherwise false.</param>
        protected void SetIsChecked(bool? _fnValue, bool _fUpdateChildren, bool _fUpdateParent)
        {
            // Returning early on an equal value ends the recursion between parent and children
            // when a re-check produces no change.
            if (_fnValue == this.m_fnIsChecked)
            {
                return;
            }

            this.InitIsChecked(_fnValue);

            // An indeterminate (null) state is never pushed down to the children.
            if (_fUpdateChildren && this.m_fnIsChecked.HasValue)
            {
                // Every entry in Items must be a CheckableTreeViewItem, or the cast in this loop
                // throws.
                foreach (CheckableTreeViewItem item in this.Items)
                {
                    // Children are updated without updating the parent, so the parent is not
                    // re-checked once for every child during this loop.
                    item.SetIsChecked(this.m_fnIsChecked, true, false);
                }
            }

            if (_fUpdateParent)
            {
                CheckableTreeViewItem parentItem = this.Parent as CheckableTreeViewItem;
                if (null != parentItem)
                {
                    parentItem.VerifyCheckedState();
                }
            }

            // The notification is raised after both children and parent have been updated.
            this.NotifyPropertyChanged(sPROPERTY_NAME_IS_CHECKED);
        }


        private void VerifyCheckedState()
        {
            // The result is the common state of all children, or null as soon as two differ. For
            // example, true, true, false gives null, and three true values give true.
            bool? state = null;
            for (int i = 0; i < this.Items.Count; ++i)
            {
                bool? current = (this.Items[i] as CheckableTreeViewItem).IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // The new state goes only upward, so the children just examined are not overwritten.
            this.SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Calls the property change event.
        /// </summary>
        /// <param name="_sPropertyName">Name of the property.</param>
        protected void NotifyPropertyChanged(string _sPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(_sPropertyName));
            }
        }
        #endregion

    }
}
