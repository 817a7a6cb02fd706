namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Additional individual addresses of a device as plain values.
    /// </summary>
    public interface IAdditionalDeviceAddressCollection : IDomObject, IEnumerable<ushort>
    {
        ushort this[int index] { get; }

        int Count { get; }

        IDevice Parent { get; }

        void Add(ushort additionalAddress);

        void Add(IEnumerable<ushort> additionalAddresses);
    }
}
