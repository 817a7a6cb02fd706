/*
 * Exposes an SDK collection of additional device addresses as plain ushort values. Unlike the
 * other collection adapters, it wraps nothing except the parent device. Indexing, Count, both Add
 * overloads and enumeration forward straight to the SDK collection. It derives from
 * DomObjectAdapter rather than DomCollectionAdapter, and DeviceAdapter.AdditionalAddresses, which
 * is marked obsolete, is what builds it.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections.Generic;
    using global::System.Collections;

    public class AdditionalDeviceAddressCollectionAdapter : DomObjectAdapter, IAdditionalDeviceAddressCollection, IEnumerable<ushort>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressCollection m_additionalDeviceAddressCollection;
        
        public AdditionalDeviceAddressCollectionAdapter(global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressCollection _additionalDeviceAddressCollection) : base(_additionalDeviceAddressCollection)
        {
            this.m_additionalDeviceAddressCollection = _additionalDeviceAddressCollection;
        }

        public ushort this[int index]
        {
            get
            {
                // Values come back unchanged from the SDK collection, so no adapter is created per
                // element.
                return this.m_additionalDeviceAddressCollection[index];
            }
        }

        public int Count
        {
            get
            {
                return this.m_additionalDeviceAddressCollection.Count;
            }
        }

        public IDevice Parent
        {
            get
            {
                // Each read builds a new DeviceAdapter around the SDK parent.
                return new DeviceAdapter(this.m_additionalDeviceAddressCollection.Parent);
            }
        }

        public void Add(ushort additionalAddress)
        {
            this.m_additionalDeviceAddressCollection.Add(additionalAddress);
        }

        /// <summary>
        /// The whole sequence goes to the SDK collection in one call rather than being added one
        /// value at a time here.
        /// </summary>
        public void Add(IEnumerable<ushort> additionalAddresses)
        {
            this.m_additionalDeviceAddressCollection.Add(additionalAddresses);
        }

        public IEnumerator<ushort> GetEnumerator()
        {
            return this.m_additionalDeviceAddressCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_additionalDeviceAddressCollection.GetEnumerator();
        }
    }
}
