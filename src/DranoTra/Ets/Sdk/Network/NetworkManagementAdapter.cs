/*
 * Wraps an SDK network management object as INetworkManagement, forwarding scans, pings and raw
 * parameter writes and converting line and event types at the boundary. The
 * NetworkParameterReceived event subscribes to the SDK event only while at least one local handler
 * is attached. Each SDK notification is re-raised as this namespace's argument type, with the
 * adapter as sender. Disposing the adapter disposes the wrapped object.
 */
using Knx.Ets.Sdk.Network;
using System;
using System.Collections.Generic;
namespace DranoTra.Ets.Sdk.Network
{
    public class NetworkManagementAdapter : INetworkManagement, IDisposable
    {
        private NetworkManagement m_networkManagement;
        public NetworkManagementAdapter(NetworkManagement _networkManagement) { m_networkManagement = _networkManagement; }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool _fDisposing)
        {
            if (_fDisposing)
                m_networkManagement.Dispose();
        }
        public NetworkManagement RawObject { get { return m_networkManagement; } }
        public ILocalGatewayConfiguration LocalGatewayConfiguration { get { return new LocalGatewayConfigurationAdapter(m_networkManagement.LocalGatewayConfiguration); } }
        /// <summary>
        /// Multicast delegate holding the local subscribers. Null means no handler is attached, and
        /// that test decides whether the SDK subscription is added or removed.
        /// </summary>
        private EventHandler<NetworkParameterEventArguments> m_networkParameterReceived;
        public event EventHandler<NetworkParameterEventArguments> NetworkParameterReceived
        {
            add
            {
                // Subscribes to the SDK event only when the first handler arrives, so adding
                // several handlers does not register the bridge method several times.
                if (m_networkParameterReceived == null)
                    m_networkManagement.NetworkParameterReceived += new System.Action<global::Knx.Ets.Sdk.Network.NetworkParameterEventArguments>(OnNetworkParameterReceived);
                m_networkParameterReceived += value;
            }
            remove
            {
                // Unsubscribes from the SDK once the last handler is gone. A freshly created
                // delegate to the same method removes the earlier one, because delegates compare
                // equal by target and method.
                m_networkParameterReceived -= value;
                if (m_networkParameterReceived == null)
                    m_networkManagement.NetworkParameterReceived -= new System.Action<global::Knx.Ets.Sdk.Network.NetworkParameterEventArguments>(OnNetworkParameterReceived);
            }
        }
        private void OnNetworkParameterReceived(global::Knx.Ets.Sdk.Network.NetworkParameterEventArguments eventArgs)
        {
            // Converts the SDK arguments field by field into this namespace's type and raises the
            // event with the adapter as sender, so handlers never receive the SDK argument object.
            if (m_networkParameterReceived != null)
                m_networkParameterReceived(this, new DranoTra.Ets.Sdk.Network.NetworkParameterEventArguments(eventArgs));
        }
        /// <summary>
        /// line must be a LineAdapter or null. The cast throws InvalidCastException for any other
        /// ILine implementation, while null passes through the null-conditional as a null SDK line.
        /// </summary>
        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<uint, bool> progressAndCancelCallback, DranoTra.Ets.Sdk.Project.ILine line = null)
        {
            return m_networkManagement.DomainAddressScan(domainAddress, progressAndCancelCallback, ((DranoTra.Ets.Sdk.Project.LineAdapter)line)?.RawObject);
        }
        /// <summary>
        /// Unwraps the line the same way as the progress overload, but takes a cancel callback that
        /// receives no progress value.
        /// </summary>
        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback, DranoTra.Ets.Sdk.Project.ILine line)
        {
            return m_networkManagement.DomainAddressScan(domainAddress, cancelCallback, ((DranoTra.Ets.Sdk.Project.LineAdapter)line)?.RawObject);
        }
        /// <summary>
        /// Passes no line argument at all, so the wrapped object's own two-argument overload
        /// decides what happens.
        /// </summary>
        public IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback)
        {
            return m_networkManagement.DomainAddressScan(domainAddress, cancelCallback);
        }
        /// <summary>
        /// The address filter string is passed through uninterpreted, and the result sequence comes
        /// straight from the SDK, so any deferred execution is its own.
        /// </summary>
        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<uint, bool> progressAndCancelCallback, DranoTra.Ets.Sdk.Project.ILine line = null)
        {
            return m_networkManagement.IndividualAddressScan(addressFilter, progressAndCancelCallback, ((DranoTra.Ets.Sdk.Project.LineAdapter)line)?.RawObject);
        }
        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback, DranoTra.Ets.Sdk.Project.ILine line)
        {
            return m_networkManagement.IndividualAddressScan(addressFilter, cancelCallback, ((DranoTra.Ets.Sdk.Project.LineAdapter)line)?.RawObject);
        }
        public IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback)
        {
            return m_networkManagement.IndividualAddressScan(addressFilter, cancelCallback);
        }
        /// <summary>
        /// The nullable result is forwarded as it is, and a primitive needs no wrapping.
        /// </summary>
        public uint? Ping(ushort individualAddress)
        {
            return m_networkManagement.Ping(individualAddress);
        }
        /// <summary>
        /// Hop count, object type, property id and bytes pass through without checks or conversion.
        /// The system variant below differs only in which SDK method it calls.
        /// </summary>
        public void RawNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value)
        {
            m_networkManagement.RawNetworkParameterWrite(hopCount, objectType, propertyId, value);
        }
        public void RawSystemNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value)
        {
            m_networkManagement.RawSystemNetworkParameterWrite(hopCount, objectType, propertyId, value);
        }
    }
}
