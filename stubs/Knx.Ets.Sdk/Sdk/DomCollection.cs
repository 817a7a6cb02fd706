// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Specialized;

namespace Knx.Ets.Sdk
{
    /// <summary>
    /// Collection that owns its objects and reports every add and remove through CollectionChanged.
    /// </summary>
    public class DomCollection : DomCollectionBase
    {
        internal DomCollection(Root _root)
            : base(_root)
        {
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal override void AddItem(DomObject _item)
        {
            base.AddItem(_item);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, _item);
        }

        internal override bool RemoveItem(DomObject _item)
        {
            bool fRemoved = base.RemoveItem(_item);
            if (fRemoved)
            {
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, _item);
            }
            return fRemoved;
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction _eAction, DomObject _item)
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(_eAction, _item));
        }
    }
}
