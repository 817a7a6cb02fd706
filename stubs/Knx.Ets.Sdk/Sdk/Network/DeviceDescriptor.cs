// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// Device descriptor type 0 as read from a device: its mask version.
    /// </summary>
    public class DeviceDescriptor
    {
        internal DeviceDescriptor(MaskVersion _maskVersion) { MaskVersion = _maskVersion; }
        public MaskVersion MaskVersion { get; }
        public string MaskVersionId { get { return MaskVersion.Id; } }

        [Obsolete("Please use BigAssociationTableFormat instead")]
        public bool Has4ByteAssociationTableEntries { get { return BigAssociationTableFormat; } }
        public bool BigAssociationTableFormat { get; set; }
    }
}
