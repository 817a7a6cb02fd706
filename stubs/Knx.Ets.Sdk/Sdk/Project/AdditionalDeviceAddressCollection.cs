// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// Additional individual addresses of a device (older form of AdditionalAddressInfos).
    /// </summary>
    public class AdditionalDeviceAddressCollection : DomObject
    {
        private readonly List<ushort> m_liAddresses = new List<ushort>();

        internal AdditionalDeviceAddressCollection(Device _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public Device Parent { get; }
        public ushort this[int index] { get { return m_liAddresses[index]; } }
        public int Count { get { return m_liAddresses.Count; } }
        public void Add(ushort additionalAddress) { m_liAddresses.Add(additionalAddress); }
        public void Add(IEnumerable<ushort> additionalAddresses) { m_liAddresses.AddRange(additionalAddresses); }
        public IEnumerator<ushort> GetEnumerator() { return new List<ushort>(m_liAddresses).GetEnumerator(); }
    }
}
