/*
 * Presents an SDK collection of parameter instance references as
 * IEnumerable<IParameterInstanceRef>, wrapping each element lazily in a new
 * ParameterInstanceRefAdapter as it is enumerated.
 */
using Knx.Ets.Sdk.Project;
using System.Collections;
using System.Collections.Generic;
namespace DranoTra.Ets.Sdk.Project
{
    public class ParameterInstanceRefCollectionAdapter : DomCollectionAdapter, IParameterInstanceRefCollection, IEnumerable<IParameterInstanceRef>, IEnumerable
    {
        private ParameterInstanceRefCollection m_parameterInstanceRefCollection;
        public ParameterInstanceRefCollectionAdapter(ParameterInstanceRefCollection _parameterInstanceRefCollection) : base(_parameterInstanceRefCollection) { m_parameterInstanceRefCollection = _parameterInstanceRefCollection; }
        public ParameterInstanceRefCollection RawObject { get { return m_parameterInstanceRefCollection; } }
        /// <summary>
        /// As an explicit implementation, this is reachable only through the interface type, and
        /// each enumeration builds fresh adapters.
        /// </summary>
        IEnumerator<IParameterInstanceRef> IEnumerable<IParameterInstanceRef>.GetEnumerator()
        {
            IEnumerator<ParameterInstanceRef> enumerator = m_parameterInstanceRefCollection.GetEnumerator();
            while (enumerator.MoveNext())
                yield return new ParameterInstanceRefAdapter(enumerator.Current);
        }
        /// <summary>
        /// The non-generic path hands out the SDK enumerator, so it yields unwrapped SDK objects.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_parameterInstanceRefCollection.GetEnumerator();
        }
    }
}
