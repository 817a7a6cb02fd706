using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using System;
namespace DranoTra.Ets.Sdk.Network
{
    /// <summary>
    /// Management connection to one device. Connect before use; Disconnect and Dispose always
    /// follow.
    /// </summary>
    public interface IDeviceManagement : IDisposable
    {
        byte AccessLevel { get; }
        int MaxApduLength { get; }
        bool IsDirectConnection { get; }
        /// <summary>
        /// The APDU length in use. A value set is limited to MaxApduLength.
        /// </summary>
        int MaxUsedApduLength { get; set; }
        void CompareProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask);
        void Connect();
        void Disconnect();
        IDeviceDescriptor GetDeviceDescriptor();
        byte InvokeFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes);
        byte LocateObject(ushort objectType, byte occurrence);
        byte ReadFunctionProperty(byte objectIndex, byte propertyId, byte[] data, ref byte[] returnedBytes);
        /// <summary>
        /// Returns size bytes read from count elements starting at startElement.
        /// </summary>
        byte[] ReadProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, uint size);
        IPropertyDescriptor ReadPropertyDescriptorById(byte objectIndex, byte propertyId);
        void Restart();
        void TryChangeAuthorization(uint newBcuKey, byte maxAccessLevel);
        byte WriteControlProperty(byte objectIndex, byte propertyId, byte[] data);
        void WriteMemory(ResourceAddressSpace addressSpace, uint startAddress, byte[] data, byte[] mask, WriteOptions writeOptions);
        void WriteProperty(byte objectIndex, byte propertyId, PropType propertyType, ushort startElement, ushort count, byte[] data, byte[] mask, WriteOptions writeOptions);
    }
}
