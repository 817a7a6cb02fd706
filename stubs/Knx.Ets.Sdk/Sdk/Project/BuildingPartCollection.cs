// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Common.Types.Enumerations;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The buildings of an installation or the sub-parts of a building part.
    /// </summary>
    public class BuildingPartCollection : DomCollection, IEnumerable<BuildingPart>
    {
        internal BuildingPartCollection(Installation _installation, BuildingPart _owner)
            : base(_installation.Root)
        {
            Installation = _installation;
            Owner = _owner;
        }

        internal Installation Installation { get; }

        /// <summary>
        /// The part holding this collection; null for the installation's buildings.
        /// </summary>
        internal BuildingPart Owner { get; }
        public BuildingPart this[int index] { get { return ItemAt<BuildingPart>(index); } }

        /// <summary>
        /// The part with this Puid, or null.
        /// </summary>
        public BuildingPart this[ushort address] { get { return Items<BuildingPart>().FirstOrDefault(u_buildingPart => u_buildingPart.Puid == address); } }

        /// <summary>
        /// Setup: adds a building part.
        /// </summary>
        public BuildingPart Add(BuildingPartType _eType, string _sName)
        {
            BuildingPart u_buildingPart = new BuildingPart(this, _eType, _sName);
            AddItem(u_buildingPart);
            return u_buildingPart;
        }

        public new IEnumerator<BuildingPart> GetEnumerator() { return Items<BuildingPart>().GetEnumerator(); }
    }
}
