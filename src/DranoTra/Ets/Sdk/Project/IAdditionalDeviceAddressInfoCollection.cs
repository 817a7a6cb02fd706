namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Additional individual addresses of a device with their texts.
    /// </summary>
    public interface IAdditionalDeviceAddressInfoCollection : IDomCollection, IEnumerable<IAdditionalDeviceAddressInfo>
    {
        IAdditionalDeviceAddressInfo this[int index] { get; }

        IDevice Parent { get; }

        void Add(IEnumerable<ushort> additionalAddresses);
    }
}
