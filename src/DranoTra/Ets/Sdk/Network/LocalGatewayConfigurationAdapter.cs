/*
 * Presents an SDK local gateway configuration through ILocalGatewayConfiguration, and
 * NetworkManagementAdapter creates one on each LocalGatewayConfiguration read. Values are read
 * from the wrapped object on every access. The two master-data members come back as a new
 * MaskVersionAdapter and a new MediumTypeAdapter on each read.
 */
using DranoTra.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Network;
namespace DranoTra.Ets.Sdk.Network
{
    public class LocalGatewayConfigurationAdapter : ILocalGatewayConfiguration
    {
        private LocalGatewayConfiguration m_localGatewayConfiguration;
        public LocalGatewayConfigurationAdapter(LocalGatewayConfiguration _localGatewayConfiguration) { m_localGatewayConfiguration = _localGatewayConfiguration; }
        public LocalGatewayConfiguration RawObject { get { return m_localGatewayConfiguration; } }
        public int RepeaterFlag { get { return m_localGatewayConfiguration.RepeaterFlag; } }
        public IMaskVersion MaskVersion { get { return new MaskVersionAdapter(m_localGatewayConfiguration.MaskVersion); } }
        public ushort IndividualAddress { get { return m_localGatewayConfiguration.IndividualAddress; } }
        /// <summary>
        /// The domain address is offered both as raw bytes and as an int. Both come straight from
        /// the wrapped object, with no conversion between them here.
        /// </summary>
        public byte[] DomainAddressAsByteArray { get { return m_localGatewayConfiguration.DomainAddressAsByteArray; } }
        public int DomainAddress { get { return m_localGatewayConfiguration.DomainAddress; } }
        public int ApduLength { get { return m_localGatewayConfiguration.ApduLength; } }
        public IMediumType MediumType { get { return new MediumTypeAdapter(m_localGatewayConfiguration.MediumType); } }
    }
}
