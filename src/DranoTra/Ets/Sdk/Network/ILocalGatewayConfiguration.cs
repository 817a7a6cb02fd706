/*
 * Read-only view of the bus interface settings, returned by
 * INetworkManagement.LocalGatewayConfiguration.
 */
using DranoTra.Ets.Sdk.MasterData;
namespace DranoTra.Ets.Sdk.Network
{
    /// <summary>
    /// Settings of the local bus interface.
    /// </summary>
    public interface ILocalGatewayConfiguration
    {
        int RepeaterFlag { get; }
        IMaskVersion MaskVersion { get; }
        ushort IndividualAddress { get; }
        /// <summary>
        /// The domain address is offered both as raw bytes and as a number.
        /// </summary>
        byte[] DomainAddressAsByteArray { get; }
        int DomainAddress { get; }
        int ApduLength { get; }
        IMediumType MediumType { get; }
    }
}
