// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Linq;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The project's store of add-in data. Entries of all add-ins are listed; Add stamps Root.CurrentAddinId.
    /// </summary>
    public class AddinDataCollection : DomCollection
    {
        internal AddinDataCollection(Project _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public Project Parent { get; }
        public AddinData this[int index] { get { return ItemAt<AddinData>(index); } }

        /// <summary>
        /// The first entry with this name, or null.
        /// </summary>
        public AddinData this[string name] { get { return Items<AddinData>().FirstOrDefault(u_addinData => u_addinData.Name == name); } }

        public AddinData Add(string name, byte[] data)
        {
            AddinData u_addinData = new AddinData(Parent, Root.CurrentAddinId, name, data);
            AddItem(u_addinData);
            return u_addinData;
        }

        public void Delete(AddinData addinData) { RemoveItem(addinData); }
        public new IEnumerator<AddinData> GetEnumerator() { return Items<AddinData>().GetEnumerator(); }
    }
}
