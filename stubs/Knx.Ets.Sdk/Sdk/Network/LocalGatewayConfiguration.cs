// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// The local bus interface the host talks through: address 1.1.255, APDU length 254.
    /// </summary>
    public class LocalGatewayConfiguration
    {
        internal LocalGatewayConfiguration()
        {
            IndividualAddress = 0x11FF;
            ApduLength = 254;
        }

        /// <summary>The interface's individual address (area/line = the local line).</summary>
        public ushort IndividualAddress { get; }
        /// <summary>The largest APDU the interface carries.</summary>
        public int ApduLength { get; }
        public int RepeaterFlag { get; }
        public MaskVersion MaskVersion { get; }
        public byte[] DomainAddressAsByteArray { get; }
        public int DomainAddress { get; }
        public MediumType MediumType { get; }
    }
}
