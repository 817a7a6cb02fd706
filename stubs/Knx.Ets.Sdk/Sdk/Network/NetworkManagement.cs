// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using Knx.Ets.Sdk.Project;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// Network management over the local interface. The stand-in answers the gateway configuration and pings
    /// the stand-in bus devices of the project; bus scans and raw network parameter writes are not simulated.
    /// </summary>
    public class NetworkManagement : IDisposable
    {
        private readonly Root m_root;

        internal NetworkManagement(Root _root, LocalGatewayConfiguration _localGatewayConfiguration)
        {
            m_root = _root;
            LocalGatewayConfiguration = _localGatewayConfiguration;
        }

        public LocalGatewayConfiguration LocalGatewayConfiguration { get; }
        public event Action<NetworkParameterEventArguments> NetworkParameterReceived;

        public void Dispose()
        {
        }

        /// <summary>
        /// 0 when a reachable stand-in bus device has this address, else null (no answer).
        /// </summary>
        public uint? Ping(ushort individualAddress)
        {
            Device u_device = m_root.OpenProject.DefaultInstallation.AllDevices[individualAddress];
            if ((u_device != null) && (u_device.BusDevice != null) && u_device.BusDevice.IsReachable)
            {
                return 0;
            }
            return null;
        }

        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<uint, bool> progressAndCancelCallback, Line line = null)
        {
            throw NotSimulated();
        }

        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback, Line line) { throw NotSimulated(); }
        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback) { throw NotSimulated(); }

        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<uint, bool> progressAndCancelCallback, Line line = null)
        {
            throw NotSimulated();
        }

        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback, Line line) { throw NotSimulated(); }
        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback) { throw NotSimulated(); }
        public void RawNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value) { throw NotSimulated(); }
        public void RawSystemNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value) { throw NotSimulated(); }

        private static NotSupportedException NotSimulated()
        {
            return new NotSupportedException("The stand-in bus does not simulate this network management service.");
        }
    }
}
