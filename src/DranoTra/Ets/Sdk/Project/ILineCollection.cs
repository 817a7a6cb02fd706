/*
 * Declares the lines of an area, looked up by position, name or ushort address, with a read-only
 * MaximumAllowedLines. The Add overloads take an optional mediumType that defaults to null, and
 * they and Copy return a sequence of lines.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;
    using DranoTra.Ets.Sdk.MasterData;

    /// <summary>
    /// Lines of an area.
    /// </summary>
    public interface ILineCollection : IDomCollection, IEnumerable<ILine>
    {
        ILine this[int index] { get; }

        ILine this[string name] { get; }

        ILine this[ushort address] { get; }

        ushort MaximumAllowedLines { get; }

        IArea Parent { get; }

        IEnumerable<ILine> Add(string name, ushort count, IMediumType mediumType = null);

        IEnumerable<ILine> Add(string name, IMediumType mediumType = null);

        IEnumerable<ILine> Add(IMediumType mediumType = null);

        IEnumerable<ILine> Copy(IEnumerable<ILine> sourceLines, ushort copyCount);

        void Delete(ILine line);

        void Delete(IEnumerable<ILine> lines);
    }
}
