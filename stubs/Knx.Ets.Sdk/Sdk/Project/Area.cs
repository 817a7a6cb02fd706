// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// An area of the topology (address 0 = backbone).
    /// </summary>
    public class Area : ProjectRelatedObjectWithPuid
    {
        internal Area(AreaCollection _parentCollection, ushort _wAddress, string _sName)
            : base(_parentCollection.Parent.ParentProject)
        {
            ParentCollection = _parentCollection;
            Address = _wAddress;
            Name = _sName;
            Lines = new LineCollection(this);
        }

        public static ushort MaxNameLength { get { return 255; } }
        public ushort Address { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Description { get; set; }
        public LineCollection Lines { get; }
        public AreaCollection ParentCollection { get; }
        public Installation Parent { get { return ParentCollection.Parent; } }
    }
}
