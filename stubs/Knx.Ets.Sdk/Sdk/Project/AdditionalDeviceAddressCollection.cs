// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// Additional individual addresses of a device (older form of AdditionalAddressInfos).
    /// </summary>
    public class AdditionalDeviceAddressCollection : DomObject
    {
        internal AdditionalDeviceAddressCollection(Device _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public Device Parent { get; }
        public ushort this[int index] { get { throw new NotSupportedException(); } }
        public int Count { get { throw new NotSupportedException(); } }
        public void Add(ushort additionalAddress) { throw new NotSupportedException(); }
        public void Add(IEnumerable<ushort> additionalAddresses) { throw new NotSupportedException(); }
        public IEnumerator<ushort> GetEnumerator() { throw new NotSupportedException(); }
    }
}
