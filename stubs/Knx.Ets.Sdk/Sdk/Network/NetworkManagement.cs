// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using Knx.Ets.Sdk.Project;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// Network management over the local interface. The stand-in answers the gateway configuration; pings, bus
    /// scans and raw network parameter writes are not simulated.
    /// </summary>
    public class NetworkManagement : IDisposable
    {
        /// <summary>
        /// Hands back the gateway configuration it is given; every ping, scan and raw parameter
        /// write throws NotSupportedException, Dispose does nothing and NetworkParameterReceived is
        /// never raised.
        /// </summary>
        internal NetworkManagement(LocalGatewayConfiguration _localGatewayConfiguration)
        {
            LocalGatewayConfiguration = _localGatewayConfiguration;
        }

        public LocalGatewayConfiguration LocalGatewayConfiguration { get; }
        public event Action<NetworkParameterEventArguments> NetworkParameterReceived;

        public void Dispose()
        {
        }

        public uint? Ping(ushort individualAddress) { throw new NotSupportedException(); }

        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<uint, bool> progressAndCancelCallback, Line line = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback, Line line) { throw new NotSupportedException(); }
        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback) { throw new NotSupportedException(); }

        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<uint, bool> progressAndCancelCallback, Line line = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback, Line line) { throw new NotSupportedException(); }
        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback) { throw new NotSupportedException(); }
        public void RawNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value) { throw new NotSupportedException(); }
        public void RawSystemNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value) { throw new NotSupportedException(); }
    }
}
