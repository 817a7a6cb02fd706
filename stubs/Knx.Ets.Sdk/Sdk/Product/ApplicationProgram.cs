// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// The application program of a product (what ETS downloads; here only its identity).
    /// </summary>
    public class ApplicationProgram : DomObject
    {
        /// <summary>
        /// Setup: an application program of _manufacturer for devices of _maskVersion.
        /// </summary>
        public ApplicationProgram(Root _root, Manufacturer _manufacturer, MaskVersion _maskVersion, ushort _wApplicationNumber, byte _bApplicationVersion)
            : base(_root)
        {
            Manufacturer = _manufacturer;
            MaskVersion = _maskVersion;
            ApplicationNumber = _wApplicationNumber;
            ApplicationVersion = _bApplicationVersion;
            ApplicationProgramOptions = new ApplicationOptions();
        }

        public Manufacturer Manufacturer { get; }
        public MaskVersion MaskVersion { get; }
        public ushort ApplicationNumber { get; }
        public byte ApplicationVersion { get; }
        public ApplicationOptions ApplicationProgramOptions { get; }
    }
}
