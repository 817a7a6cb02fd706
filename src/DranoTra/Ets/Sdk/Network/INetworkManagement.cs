/*
 * Network management contract, returned by IRoot.CreateNetworkManagement and disposable. Each scan
 * comes in three overloads, and ping and raw parameter writes address the network directly.
 */
using System;
using System.Collections.Generic;
namespace DranoTra.Ets.Sdk.Network
{
    /// <summary>
    /// Network management over the bus interface: gateway settings, scans, ping and network
    /// parameter writes.
    /// </summary>
    public interface INetworkManagement : IDisposable
    {
        ILocalGatewayConfiguration LocalGatewayConfiguration { get; }
        /// <summary>
        /// Raised with this layer's own argument type.
        /// </summary>
        event EventHandler<NetworkParameterEventArguments> NetworkParameterReceived;
        /// <summary>
        /// The lambda's shape picks the overload. A lambda with one uint parameter binds to this
        /// progress-and-cancel form, where line may be left out. A parameterless lambda binds to
        /// the cancel-only forms, with or without a line.
        /// </summary>
        IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<uint, bool> progressAndCancelCallback, DranoTra.Ets.Sdk.Project.ILine line = null);
        IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback, DranoTra.Ets.Sdk.Project.ILine line);
        IEnumerable<uint> DomainAddressScan(ulong domainAddress, Func<bool> cancelCallback);
        IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<uint, bool> progressAndCancelCallback, DranoTra.Ets.Sdk.Project.ILine line = null);
        IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback, DranoTra.Ets.Sdk.Project.ILine line);
        IEnumerable<uint> IndividualAddressScan(string addressFilter, Func<bool> cancelCallback);
        uint? Ping(ushort individualAddress);
        /// <summary>
        /// This and the system variant take identical arguments: hop count, object type, property
        /// id and value bytes.
        /// </summary>
        void RawNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value);
        void RawSystemNetworkParameterWrite(int hopCount, ushort objectType, byte propertyId, byte[] value);
    }
}
