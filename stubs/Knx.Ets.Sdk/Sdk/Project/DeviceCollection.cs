// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.Product;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// All devices of an installation; the owner of every device.
    /// </summary>
    public class DeviceCollection : DomCollection, IEnumerable<Device>
    {
        internal DeviceCollection(Installation _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public Installation Parent { get; }
        public Device this[int index] { get { return ItemAt<Device>(index); } }

        /// <summary>
        /// The device with this individual address, or null.
        /// </summary>
        public Device this[ushort individualAddress] { get { return Items<Device>().FirstOrDefault(u_device => u_device.IndividualAddress == individualAddress); } }

        /// <summary>
        /// Setup: adds a device to the installation and, when _line is given, to that line. A null _wAddress with a
        /// line makes a parked device. _baHardwareType (6 bytes) becomes the product's hardware type parameter
        /// (object 0, PID 78); a null _applicationProgram leaves the device without one.
        /// </summary>
        public Device Add(Line _line, ushort? _wAddress, string _sName, ushort _wManufacturerId, byte[] _baHardwareType, ApplicationProgram _applicationProgram)
        {
            Device u_device = new Device(this, _line, _wAddress, _sName, _wManufacturerId, _baHardwareType, _applicationProgram);
            AddItem(u_device);
            _line?.Devices.AddItem(u_device);
            return u_device;
        }

        public void Delete(Device device) { throw new NotSupportedException(); }

        public new IEnumerator<Device> GetEnumerator() { return Items<Device>().GetEnumerator(); }
    }
}
