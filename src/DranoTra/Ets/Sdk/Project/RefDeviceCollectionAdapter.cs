/*
 * Presents an SDK device reference collection as IRefDeviceCollection and IEnumerable<IDevice>,
 * wrapping each device in a new DeviceAdapter on indexer reads and during typed enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using Knx.Ets.Sdk.Project;

namespace DranoTra.Ets.Sdk.Project
{
    public class RefDeviceCollectionAdapter : RefCollectionAdapter, IRefDeviceCollection, IEnumerable<IDevice>, IEnumerable
    {
        private RefDeviceCollection m_refDeviceCollection;
        public RefDeviceCollectionAdapter(RefDeviceCollection _refDeviceCollection) : base(_refDeviceCollection) { m_refDeviceCollection = _refDeviceCollection; }
        public RefDeviceCollection RawObject { get { return m_refDeviceCollection; } }
        /// <summary>
        /// The two indexers differ only in argument type: an int selects by position and a ushort
        /// by individual address, so the argument's static type decides which one runs.
        /// </summary>
        public IDevice this[int index] { get { return new DeviceAdapter(m_refDeviceCollection[index]); } }
        public IDevice this[ushort individualAddress] { get { return new DeviceAdapter(m_refDeviceCollection[individualAddress]); } }
        /// <summary>
        /// new hides the base class enumerator, so typed enumeration lazily yields DeviceAdapter
        /// wrappers.
        /// </summary>
        public new IEnumerator<IDevice> GetEnumerator()
        {
            IEnumerator<Device> enumerator = m_refDeviceCollection.GetEnumerator();
            while (enumerator.MoveNext())
                yield return new DeviceAdapter(enumerator.Current);
        }
        /// <summary>
        /// Non-generic enumeration returns raw SDK devices, not adapters.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_refDeviceCollection.GetEnumerator();
        }
    }
}
