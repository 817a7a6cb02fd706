/*
 * Presents an SDK line collection as ILineCollection and IEnumerable<ILine>, converting between
 * LineAdapter and SDK Line in both directions. Two private iterators do the conversion lazily. One
 * wraps each SDK line in a new LineAdapter, and the other unwraps each ILine by casting it to
 * LineAdapter, so inputs must be LineAdapter instances. Add, Copy and Delete unwrap their
 * arguments, call the SDK collection and wrap any lines it returns.
 */
using DranoTra.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;
using System.Collections;
using System.Collections.Generic;
namespace DranoTra.Ets.Sdk.Project
{
    public class LineCollectionAdapter : DomCollectionAdapter, ILineCollection, IEnumerable<ILine>, IEnumerable
    {
        private LineCollection m_lineCollection;
        public LineCollectionAdapter(LineCollection _lineCollection) : base(_lineCollection) { m_lineCollection = _lineCollection; }
        /// <summary>
        /// Each indexer read builds a new LineAdapter, and a failed lookup behaves however the SDK
        /// indexer does.
        /// </summary>
        public ILine this[int index] { get { return new LineAdapter(m_lineCollection[index]); } }
        public ILine this[string name] { get { return new LineAdapter(m_lineCollection[name]); } }
        public ILine this[ushort address] { get { return new LineAdapter(m_lineCollection[address]); } }
        public static ushort MaximumLines { get { return LineCollection.MaximumLines; } }
        public ushort MaximumAllowedLines { get { return m_lineCollection.MaximumAllowedLines; } }
        public IArea Parent { get { return new AreaAdapter(m_lineCollection.Parent); } }
        public IEnumerable<ILine> Add(string name, ushort count, IMediumType mediumType = null)
        {
            // A null medium type stays null through the null-conditional, while any IMediumType
            // that is not a MediumTypeAdapter makes the cast throw.
            IEnumerable<Line> e = m_lineCollection.Add(name, count, ((MediumTypeAdapter)mediumType)?.RawObject);
            return GetEnumerable(e);
        }
        public IEnumerable<ILine> Add(string name, IMediumType mediumType = null)
        {
            IEnumerable<Line> e = m_lineCollection.Add(name, ((MediumTypeAdapter)mediumType)?.RawObject);
            return GetEnumerable(e);
        }
        public IEnumerable<ILine> Add(IMediumType mediumType = null)
        {
            IEnumerable<Line> e = m_lineCollection.Add(((MediumTypeAdapter)mediumType)?.RawObject);
            return GetEnumerable(e);
        }
        public IEnumerable<ILine> Copy(IEnumerable<ILine> sourceLines, ushort copyCount)
        {
            // The source lines are unwrapped lazily, so an element that is not a LineAdapter
            // throws only when the SDK Copy enumerates it.
            IEnumerable<Line> e = m_lineCollection.Copy(GetEnumerable(sourceLines), copyCount);
            return GetEnumerable(e);
        }
        public void Delete(ILine line)
        {
            // The cast throws InvalidCastException for other ILine types, and a null line makes
            // the RawObject access throw NullReferenceException.
            m_lineCollection.Delete(((LineAdapter)line).RawObject);
        }
        public void Delete(IEnumerable<ILine> lines)
        {
            m_lineCollection.Delete(GetEnumerable(lines));
        }
        /// <summary>
        /// As an iterator, this wraps nothing until the caller enumerates, and each enumeration
        /// creates fresh adapters.
        /// </summary>
        private IEnumerable<ILine> GetEnumerable(IEnumerable<Line> enumerable)
        {
            IEnumerator<Line> enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
                yield return new LineAdapter(enumerator.Current);
        }
        private IEnumerable<Line> GetEnumerable(IEnumerable<ILine> enumerable)
        {
            IEnumerator<ILine> enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
                yield return ((LineAdapter)enumerator.Current).RawObject;
        }
        public IEnumerator<ILine> GetEnumerator()
        {
            // The cast selects the Line-to-ILine overload of GetEnumerable and requires the SDK
            // collection to be an IEnumerable<Line>.
            IEnumerator<ILine> enumerator = GetEnumerable((IEnumerable<Line>)m_lineCollection).GetEnumerator();
            return enumerator;
        }
        /// <summary>
        /// Non-generic enumeration returns the SDK collection's own enumerator, so it yields raw
        /// SDK objects rather than LineAdapters.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_lineCollection.GetEnumerator();
        }
    }
}
