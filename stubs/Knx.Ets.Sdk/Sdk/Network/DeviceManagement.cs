// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// A management connection to one device. The stand-in bus device attached to the project device
    /// (Device.BusDevice) answers; without one, or while it is unreachable, Connect and every access throw.
    /// </summary>
    public class DeviceManagement : IDisposable
    {
        private readonly Device m_device;
        private bool m_fConnected;
        private int m_nMaxUsedApduLength = 15;

        internal DeviceManagement(Device _device)
        {
            m_device = _device;
        }

        public byte AccessLevel { get { throw new NotSupportedException(); } }
        public bool IsDirectConnection { get { throw new NotSupportedException(); } }
        public int MaxApduLength { get { return GetBusDevice().MaxApduLength; } }

        /// <summary>
        /// APDU length used on this connection; a larger value than MaxApduLength is cut to it.
        /// </summary>
        public int MaxUsedApduLength
        {
            get { return m_nMaxUsedApduLength; }
            set { m_nMaxUsedApduLength = Math.Min(MaxApduLength, value); }
        }

        public void Connect()
        {
            GetBusDevice();
            m_fConnected = true;
        }

        public void Disconnect() { m_fConnected = false; }
        public void Dispose() { Disconnect(); }

        /// <summary>
        /// Restarts the device, which ends the connection.
        /// </summary>
        public void Restart()
        {
            GetConnectedDevice().Restart();
            m_fConnected = false;
        }

        public DeviceDescriptor GetDeviceDescriptor() { return new DeviceDescriptor(new MaskVersion(m_device.Root, GetConnectedDevice().MaskVersion)); }

        /// <summary>
        /// The bytes the device holds for the element range (size is what the caller expects).
        /// </summary>
        public byte[] ReadProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, uint size)
        {
            return GetConnectedDevice().ReadProperty(objectIndex, propertyId, startElement, count);
        }

        public PropertyDescriptor ReadPropertyDescriptorById(byte objectIndex, byte propertyId)
        {
            return GetConnectedDevice().ReadPropertyDescriptor(objectIndex, propertyId);
        }

        public void WriteProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask, WriteOptions writeOptions)
        {
            throw new NotSupportedException();
        }

        public void CompareProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a control property; only the load state control (PID 5) exists. Answers the new load state.
        /// </summary>
        public byte WriteControlProperty(byte objectIndex, byte propertyId, byte[] data)
        {
            if (propertyId != 5)
            {
                throw new NotSupportedException(string.Format("Property {0}/{1} is not a control property of the stand-in device.", objectIndex, propertyId));
            }
            return GetConnectedDevice().WriteLoadStateControl(objectIndex, data);
        }

        /// <summary>
        /// Function property command; only the update control (PID 0xCE) exists. Answers the return code, which
        /// is also the only byte of _returnedBytes.
        /// </summary>
        public byte InvokeFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes)
        {
            if (propertyId != 0xCE)
            {
                throw new NotSupportedException(string.Format("Property {0}/{1} is not a function property of the stand-in device.", objectIndex, propertyId));
            }
            byte u_bResult = GetConnectedDevice().InvokeUpdateControl(objectIndex, data);
            returnedBytes = new[] { u_bResult };
            return u_bResult;
        }

        public byte ReadFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes)
        {
            throw new NotSupportedException();
        }

        public byte LocateObject(ushort objectType, byte occurrence) { throw new NotSupportedException(); }

        public void WriteMemory(ResourceAddressSpace addressSpace, uint startAddress, byte[] data, byte[] mask, WriteOptions writeOptions)
        {
            GetConnectedDevice().WriteMemory(startAddress, data, mask);
        }

        public void TryChangeAuthorization(uint newBcuKey, byte maxAccessLevel) { throw new NotSupportedException(); }

        private SimulatedBusDevice GetBusDevice()
        {
            SimulatedBusDevice u_busDevice = m_device.BusDevice;
            if ((u_busDevice == null) || !u_busDevice.IsReachable)
            {
                throw new InvalidOperationException(string.Format("Device {0} does not answer.", m_device.IndividualAddressString));
            }
            return u_busDevice;
        }

        private SimulatedBusDevice GetConnectedDevice()
        {
            if (!m_fConnected)
            {
                throw new InvalidOperationException(string.Format("No connection to device {0}.", m_device.IndividualAddressString));
            }
            return GetBusDevice();
        }
    }
}
