/*
 * Wraps an SDK device management object as IDeviceManagement, passing each call and its arguments
 * through unchanged. Only descriptor results are converted, into this namespace's adapter types.
 * The adapter owns the wrapped object, so disposing the adapter disposes the SDK instance and
 * RawObject must not be used afterwards. Connect and Disconnect are forwarded as they are, so any
 * rule about calling them before other operations belongs to the wrapped object.
 */
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using System;
namespace DranoTra.Ets.Sdk.Network
{
    public class DeviceManagementAdapter : IDeviceManagement, IDisposable
    {
        private DeviceManagement m_deviceManagement;
        public DeviceManagementAdapter(DeviceManagement _deviceManagement) { m_deviceManagement = _deviceManagement; }
        /// <summary>
        /// Runs the managed cleanup path, then tells the garbage collector this instance needs no
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the disposing path releases the wrapped object. With false nothing is touched,
        /// because during finalization other managed objects may already have been collected.
        /// </summary>
        protected virtual void Dispose(bool _fDisposing)
        {
            if (_fDisposing)
                m_deviceManagement.Dispose();
        }
        public DeviceManagement RawObject { get { return m_deviceManagement; } }
        public byte AccessLevel { get { return m_deviceManagement.AccessLevel; } }
        public int MaxApduLength { get { return m_deviceManagement.MaxApduLength; } }
        public bool IsDirectConnection { get { return m_deviceManagement.IsDirectConnection; } }
        /// <summary>
        /// This is the only settable member here, and the value is written to the wrapped object
        /// rather than stored in the adapter.
        /// </summary>
        public int MaxUsedApduLength { get { return m_deviceManagement.MaxUsedApduLength; } set { m_deviceManagement.MaxUsedApduLength = value; } }
        public void CompareProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask)
        {
            m_deviceManagement.CompareProperty(objectIndex, propertyId, propertyType, startElement, count, data, mask);
        }
        public void Connect()
        {
            m_deviceManagement.Connect();
        }
        public void Disconnect()
        {
            m_deviceManagement.Disconnect();
        }
        /// <summary>
        /// Each call asks the wrapped object for a descriptor and wraps the result in a new
        /// DeviceDescriptorAdapter.
        /// </summary>
        public IDeviceDescriptor GetDeviceDescriptor()
        {
            return new DeviceDescriptorAdapter(m_deviceManagement.GetDeviceDescriptor());
        }
        /// <summary>
        /// returnedBytes is passed by ref so the wrapped call can replace the caller's array, and
        /// the byte return value is forwarded untouched.
        /// </summary>
        public byte InvokeFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes)
        {
            return m_deviceManagement.InvokeFunctionProperty(objectIndex, propertyId, data, ref returnedBytes);
        }
        public byte LocateObject(ushort objectType, byte occurrence)
        {
            return m_deviceManagement.LocateObject(objectType, occurrence);
        }
        public byte ReadFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes)
        {
            return m_deviceManagement.ReadFunctionProperty(objectIndex, propertyId, data, ref returnedBytes);
        }
        public byte[] ReadProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, uint size)
        {
            return m_deviceManagement.ReadProperty(objectIndex, propertyId, propertyType, startElement, count, size);
        }
        public IPropertyDescriptor ReadPropertyDescriptorById(byte objectIndex, byte propertyId)
        {
            // PropertyDescriptorAdapter copies the five fields of the SDK descriptor into a new
            // SDK descriptor of its own, so the returned RawObject is not the instance read here.
            return new PropertyDescriptorAdapter(m_deviceManagement.ReadPropertyDescriptorById(objectIndex, propertyId));
        }
        public void Restart()
        {
            m_deviceManagement.Restart();
        }
        public void TryChangeAuthorization(uint newBcuKey, byte maxAccessLevel)
        {
            m_deviceManagement.TryChangeAuthorization(newBcuKey, maxAccessLevel);
        }
        public byte WriteControlProperty(byte objectIndex, byte propertyId, byte[] data)
        {
            return m_deviceManagement.WriteControlProperty(objectIndex, propertyId, data);
        }
        /// <summary>
        /// The address space and write options are already SDK types, so data, mask and options
        /// pass through with no conversion.
        /// </summary>
        public void WriteMemory(ResourceAddressSpace addressSpace, uint startAddress, byte[] data, byte[] mask, WriteOptions writeOptions)
        {
            m_deviceManagement.WriteMemory(addressSpace, startAddress, data, mask, writeOptions);
        }
        public void WriteProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask, WriteOptions writeOptions)
        {
            m_deviceManagement.WriteProperty(objectIndex, propertyId, propertyType, startElement, count, data, mask, writeOptions);
        }
    }
}
