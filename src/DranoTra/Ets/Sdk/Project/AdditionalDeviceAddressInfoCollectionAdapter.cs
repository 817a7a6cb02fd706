/*
 * Turns an SDK collection of additional-address entries into IAdditionalDeviceAddressInfo objects,
 * wrapping each element as it is indexed or enumerated. Callers reach it through
 * DeviceAdapter.AdditionalAddressInfos, and each entry leads back here through its
 * ParentCollection. Add takes raw ushort addresses, so callers never build entry objects
 * themselves.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections.Generic;
    using global::System.Collections;

    public class AdditionalDeviceAddressInfoCollectionAdapter : DomCollectionAdapter, IAdditionalDeviceAddressInfoCollection, IEnumerable<IAdditionalDeviceAddressInfo>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfoCollection m_additionalDeviceAddressInfoCollection;
        
        public AdditionalDeviceAddressInfoCollectionAdapter(global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfoCollection _additionalDeviceAddressInfoCollection) : base(_additionalDeviceAddressInfoCollection)
        {
            this.m_additionalDeviceAddressInfoCollection = _additionalDeviceAddressInfoCollection;
        }

        public IAdditionalDeviceAddressInfo this[int index]
        {
            get
            {
                // Only an int position is offered. This adapter has no lookup by address value.
                return new AdditionalDeviceAddressInfoAdapter(this.m_additionalDeviceAddressInfoCollection[index]);
            }
        }

        public IDevice Parent
        {
            get
            {
                return new DeviceAdapter(this.m_additionalDeviceAddressInfoCollection.Parent);
            }
        }

        /// <summary>
        /// Takes addresses rather than entries; creating the entries is left to the SDK collection.
        /// </summary>
        public void Add(IEnumerable<ushort> additionalAddresses)
        {
            this.m_additionalDeviceAddressInfoCollection.Add(additionalAddresses);
        }

        public IEnumerator<IAdditionalDeviceAddressInfo> GetEnumerator()
        {
            // Walks the SDK enumerator with MoveNext and wraps each Current value in a new adapter
            // before yielding it. Nothing runs until the caller starts iterating.
            IEnumerator<global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfo> enumerator = this.m_additionalDeviceAddressInfoCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfo currentObject = enumerator.Current;
                yield return new AdditionalDeviceAddressInfoAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_additionalDeviceAddressInfoCollection.GetEnumerator();
        }
    }
}
