/*
 * Declares a project's add-in data entries, read by position or by name, added from a name and a
 * byte array, and deleted one at a time.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Add-in data entries of a project.
    /// </summary>
    public interface IAddinDataCollection : IDomCollection, IEnumerable<IAddinData>
    {
        IAddinData this[int index] { get; }

        IAddinData this[string name] { get; }

        IProject Parent { get; }

        IAddinData Add(string name, byte[] data);

        void Delete(IAddinData addinData);
    }
}
