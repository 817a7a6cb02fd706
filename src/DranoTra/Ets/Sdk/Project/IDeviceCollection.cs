namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Devices owned by an installation.
    /// </summary>
    public interface IDeviceCollection : IDomCollection, IEnumerable<IDevice>
    {
        IDevice this[int index] { get; }

        /// <summary>
        /// Looks a device up by individual address. Pass a ushort, an int argument picks the
        /// position indexer.
        /// </summary>
        IDevice this[ushort individualAddress] { get; }

        IInstallation Parent { get; }

        void Delete(IDevice device);

        void Delete(IEnumerable<IDevice> devices);
    }
}
