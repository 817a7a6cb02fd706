// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// The local bus interface the host talks through. Defaults: address 1.1.255, APDU length 254, TP.
    /// </summary>
    public class LocalGatewayConfiguration
    {
        internal LocalGatewayConfiguration(Root _root)
        {
            IndividualAddress = 0x11FF;
            ApduLength = 254;
            MaskVersion = new MaskVersion(_root, 0x07B0, "Local interface");
            MediumType = new MediumType(_root, 0, "TP");
            DomainAddressAsByteArray = new byte[0];
        }

        /// <summary>Setup: the interface's individual address (area/line = the local line).</summary>
        public ushort IndividualAddress { get; set; }
        /// <summary>Setup: the largest APDU the interface carries.</summary>
        public int ApduLength { get; set; }
        public int RepeaterFlag { get; }
        public MaskVersion MaskVersion { get; }
        public byte[] DomainAddressAsByteArray { get; }
        public MediumType MediumType { get; }
    }
}
