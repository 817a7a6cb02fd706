namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Areas of an installation.
    /// </summary>
    public interface IAreaCollection : IDomCollection, IEnumerable<IArea>
    {
        IArea this[int index] { get; }

        /// <summary>
        /// Looks an area up by address. Pass a ushort, an int argument picks the position indexer.
        /// </summary>
        IArea this[ushort address] { get; }
    }
}
