// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Linq;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The areas of an installation.
    /// </summary>
    public class AreaCollection : DomCollection
    {
        internal AreaCollection(Installation _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        internal Installation Parent { get; }
        public Area this[int index] { get { return ItemAt<Area>(index); } }

        /// <summary>
        /// The area with this address, or null.
        /// </summary>
        public Area this[ushort address] { get { return Items<Area>().FirstOrDefault(u_area => u_area.Address == address); } }

        /// <summary>
        /// Setup: adds an area.
        /// </summary>
        public Area Add(ushort _wAddress, string _sName)
        {
            Area u_area = new Area(this, _wAddress, _sName);
            AddItem(u_area);
            return u_area;
        }

        public new IEnumerator<Area> GetEnumerator() { return Items<Area>().GetEnumerator(); }
    }
}
