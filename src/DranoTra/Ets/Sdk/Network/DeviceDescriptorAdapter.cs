/*
 * Wraps an SDK device descriptor as IDeviceDescriptor, forwarding every read and the one settable
 * flag straight to it. DeviceManagementAdapter builds one for each GetDeviceDescriptor call.
 */
using DranoTra.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Network;
using System;
namespace DranoTra.Ets.Sdk.Network
{
    public class DeviceDescriptorAdapter : IDeviceDescriptor
    {
        private DeviceDescriptor m_deviceDescriptor;
        public DeviceDescriptorAdapter(DeviceDescriptor _deviceDescriptor) { m_deviceDescriptor = _deviceDescriptor; }
        public DeviceDescriptor RawObject { get { return m_deviceDescriptor; } }
        /// <summary>
        /// Wraps the mask version in a fresh MaskVersionAdapter on each read.
        /// </summary>
        public IMaskVersion MaskVersion { get { return new MaskVersionAdapter(m_deviceDescriptor.MaskVersion); } }
        public string MaskVersionId { get { return m_deviceDescriptor.MaskVersionId; } }
        [Obsolete("Please use BigAssociationTableFormat instead")] public bool Has4ByteAssociationTableEntries { get { return m_deviceDescriptor.Has4ByteAssociationTableEntries; } }
        /// <summary>
        /// The setter writes through to the wrapped descriptor, so the change is also visible
        /// through RawObject.
        /// </summary>
        public bool BigAssociationTableFormat { get { return m_deviceDescriptor.BigAssociationTableFormat; } set { m_deviceDescriptor.BigAssociationTableFormat = value; } }
    }
}
