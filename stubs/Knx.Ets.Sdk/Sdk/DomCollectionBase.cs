// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Knx.Ets.Sdk
{
    /// <summary>
    /// Ordered collection of DOM objects. Enumeration runs over a snapshot, so it may be repeated and may run on
    /// another thread while the collection changes.
    /// </summary>
    public class DomCollectionBase : DomObject, IEnumerable<DomObject>
    {
        private readonly List<DomObject> m_liItems = new List<DomObject>();

        internal DomCollectionBase(Root _root)
            : base(_root)
        {
        }

        public int Count { get { lock (m_liItems) { return m_liItems.Count; } } }
        public IEnumerator<DomObject> GetEnumerator() { return ((IEnumerable<DomObject>)Snapshot()).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        internal DomObject[] Snapshot()
        {
            lock (m_liItems)
            {
                return m_liItems.ToArray();
            }
        }

        internal IEnumerable<T> Items<T>() { return Snapshot().Cast<T>(); }

        internal T ItemAt<T>(int _nIndex) where T : DomObject
        {
            return (T)Snapshot()[_nIndex];
        }

        internal virtual void AddItem(DomObject _item)
        {
            lock (m_liItems)
            {
                if (!m_liItems.Contains(_item))
                {
                    m_liItems.Add(_item);
                }
            }
        }

        internal virtual bool RemoveItem(DomObject _item)
        {
            lock (m_liItems)
            {
                return m_liItems.Remove(_item);
            }
        }
    }
}
