using DranoTra.Ets.Sdk.MasterData;
using System;
namespace DranoTra.Ets.Sdk.Network
{
    /// <summary>
    /// Device descriptor read from a device. MaskVersionId matches the mask version Id of the
    /// application program.
    /// </summary>
    public interface IDeviceDescriptor
    {
        IMaskVersion MaskVersion { get; }
        string MaskVersionId { get; }
        [Obsolete("Please use BigAssociationTableFormat instead")] bool Has4ByteAssociationTableEntries { get; }
        bool BigAssociationTableFormat { get; set; }
    }
}
