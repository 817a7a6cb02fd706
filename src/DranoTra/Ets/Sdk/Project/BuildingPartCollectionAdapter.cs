/*
 * Exposes an SDK collection of building parts by position, by ushort key and through typed
 * enumeration, creating a new BuildingPartAdapter for each element returned. It is the only type
 * that BuildingPartAdapter.Move accepts for several parts at once, and Move reaches the SDK
 * collection through RawObject.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections.Generic;
    using global::System.Collections;

    public class BuildingPartCollectionAdapter : DomCollectionAdapter, IBuildingPartCollection, IEnumerable<IBuildingPart>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.BuildingPartCollection m_buildingPartCollection;
        
        public BuildingPartCollectionAdapter(global::Knx.Ets.Sdk.Project.BuildingPartCollection _buildingPartCollection) : base(_buildingPartCollection)
        {
            this.m_buildingPartCollection = _buildingPartCollection;
        }

        /// <summary>
        /// Read by BuildingPartAdapter.Move to unwrap a whole collection in one step.
        /// </summary>
        public global::Knx.Ets.Sdk.Project.BuildingPartCollection RawObject
        {
            get
            {
                return this.m_buildingPartCollection;
            }
        }

        public IBuildingPart this[int index]
        {
            get
            {
                return new BuildingPartAdapter(this.m_buildingPartCollection[index]);
            }
        }

        /// <summary>
        /// As in AreaCollectionAdapter, parts[2] calls the int indexer for position 2, while
        /// parts[(ushort)2] calls this overload and passes 2 to the SDK collection as the ushort
        /// key.
        /// </summary>
        public IBuildingPart this[ushort address]
        {
            get
            {
                return new BuildingPartAdapter(this.m_buildingPartCollection[address]);
            }
        }

        public IEnumerator<IBuildingPart> GetEnumerator()
        {
            IEnumerator<global::Knx.Ets.Sdk.Project.BuildingPart> enumerator = this.m_buildingPartCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.BuildingPart currentObject = enumerator.Current;
                yield return new BuildingPartAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_buildingPartCollection.GetEnumerator();
        }
    }
}
