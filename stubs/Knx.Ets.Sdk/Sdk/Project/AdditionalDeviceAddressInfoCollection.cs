// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The additional individual addresses of a device.
    /// </summary>
    public class AdditionalDeviceAddressInfoCollection : DomCollection
    {
        internal AdditionalDeviceAddressInfoCollection(Device _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public Device Parent { get; }
        public AdditionalDeviceAddressInfo this[int index] { get { return ItemAt<AdditionalDeviceAddressInfo>(index); } }

        public void Add(IEnumerable<ushort> additionalAddresses) { throw new NotSupportedException(); }

        public new IEnumerator<AdditionalDeviceAddressInfo> GetEnumerator() { return Items<AdditionalDeviceAddressInfo>().GetEnumerator(); }
    }
}
