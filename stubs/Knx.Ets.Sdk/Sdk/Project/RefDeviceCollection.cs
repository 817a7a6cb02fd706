// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Linq;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// References to devices of the installation (devices of a line or of a building part).
    /// </summary>
    public class RefDeviceCollection : RefCollection
    {
        internal RefDeviceCollection(Root _root)
            : base(_root)
        {
        }

        public Device this[int index] { get { return ItemAt<Device>(index); } }

        /// <summary>
        /// The device with this individual address, or null.
        /// </summary>
        public Device this[ushort individualAddress] { get { return Items<Device>().FirstOrDefault(u_device => u_device.IndividualAddress == individualAddress); } }
        public new IEnumerator<Device> GetEnumerator() { return Items<Device>().GetEnumerator(); }
    }
}
