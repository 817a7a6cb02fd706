/*
 * Wraps one SDK additional-address entry and forwards its address and three text fields for both
 * reading and writing. Writes go straight to the SDK object, so any check on them happens there.
 * ParentCollection rebuilds the collection adapter on every read, and that collection adapter in
 * turn creates these entries during lookup and enumeration.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;

    public class AdditionalDeviceAddressInfoAdapter : ProjectRelatedObjectAdapter, IAdditionalDeviceAddressInfo
    {
        private global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfo m_additionalDeviceAddressInfo;
        
        public AdditionalDeviceAddressInfoAdapter(global::Knx.Ets.Sdk.Project.AdditionalDeviceAddressInfo _additionalDeviceAddressInfo) : base(_additionalDeviceAddressInfo)
        {
            this.m_additionalDeviceAddressInfo = _additionalDeviceAddressInfo;
        }

        /// <summary>
        /// A ushort, so values range from 0 to 65535. Any narrower rule is left to the SDK setter.
        /// </summary>
        public ushort Address
        {
            get
            {
                return this.m_additionalDeviceAddressInfo.Address;
            }
            set
            {
                this.m_additionalDeviceAddressInfo.Address = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.m_additionalDeviceAddressInfo.Comment;
            }
            set
            {
                this.m_additionalDeviceAddressInfo.Comment = value;
            }
        }

        public string Description
        {
            get
            {
                return this.m_additionalDeviceAddressInfo.Description;
            }
            set
            {
                this.m_additionalDeviceAddressInfo.Description = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_additionalDeviceAddressInfo.Name;
            }
            set
            {
                this.m_additionalDeviceAddressInfo.Name = value;
            }
        }

        public IAdditionalDeviceAddressInfoCollection ParentCollection
        {
            get
            {
                // Returns a new adapter each time, so comparing two results by reference gives
                // false even when both wrap the same SDK collection.
                return new AdditionalDeviceAddressInfoCollectionAdapter(this.m_additionalDeviceAddressInfo.ParentCollection);
            }
        }
    }
}
