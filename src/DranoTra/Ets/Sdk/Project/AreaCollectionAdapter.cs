/*
 * Lets callers look up areas by position or by address and enumerate them as IArea. Each SDK area
 * is wrapped in a new AreaAdapter at the moment it is returned.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections.Generic;
    using global::System.Collections;

    public class AreaCollectionAdapter : DomCollectionAdapter, IAreaCollection, IEnumerable<IArea>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.AreaCollection m_areaCollection;
        
        public AreaCollectionAdapter(global::Knx.Ets.Sdk.Project.AreaCollection _areaCollection) : base(_areaCollection)
        {
            this.m_areaCollection = _areaCollection;
        }

        public IArea this[int index]
        {
            get
            {
                return new AreaAdapter(this.m_areaCollection[index]);
            }
        }

        /// <summary>
        /// The argument type chooses the overload: areas[1] takes the int indexer and means
        /// position 1, while areas[(ushort)1] takes this one and means the area whose address is 1.
        /// </summary>
        public IArea this[ushort address]
        {
            get
            {
                return new AreaAdapter(this.m_areaCollection[address]);
            }
        }

        /// <summary>
        /// Lazy: the SDK enumerator advances only as the caller iterates.
        /// </summary>
        public IEnumerator<IArea> GetEnumerator()
        {
            IEnumerator<global::Knx.Ets.Sdk.Project.Area> enumerator = this.m_areaCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.Area currentObject = enumerator.Current;
                yield return new AreaAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_areaCollection.GetEnumerator();
        }
    }
}
