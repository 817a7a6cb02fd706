namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Building parts of an installation or of a parent building part.
    /// </summary>
    public interface IBuildingPartCollection : IDomCollection, IEnumerable<IBuildingPart>
    {
        IBuildingPart this[int index] { get; }

        IBuildingPart this[ushort address] { get; }
    }
}
