// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.MasterData
{
    /// <summary>
    /// A mask version (device descriptor type 0) of the master data; its Id is "MV-" and four hex digits.
    /// </summary>
    public class MaskVersion : DomObject
    {
        /// <summary>
        /// Setup: mask version _wVersion, e.g. 0x07B0 gives Id "MV-07B0".
        /// </summary>
        public MaskVersion(Root _root, ushort _wVersion)
            : base(_root, string.Format("MV-{0:X4}", _wVersion))
        {
            Version = _wVersion;
        }

        public ushort Version { get; }
        public string Name { get; }
        public byte[] MgmtDescriptor01 { get; }
    }
}
