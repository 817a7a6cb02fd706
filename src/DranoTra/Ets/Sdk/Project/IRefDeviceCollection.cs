namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Devices referenced by a line or a building part.
    /// </summary>
    public interface IRefDeviceCollection : IRefCollection, IEnumerable<IDevice>
    {
        IDevice this[int index] { get; }

        IDevice this[ushort individualAddress] { get; }
    }
}
