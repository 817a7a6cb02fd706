// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// A line of an area (address 0 = main line of the area). Its Devices refer to devices of AllDevices.
    /// </summary>
    public class Line : ProjectRelatedObjectWithPuid
    {
        internal Line(LineCollection _parentCollection, ushort _wAddress, string _sName, MediumType _mediumType)
            : base(_parentCollection.Parent.ParentProject)
        {
            Parent = _parentCollection.Parent;
            Address = _wAddress;
            Name = _sName;
            // Medium number 0 is TP.
            MediumType = _mediumType ?? new MediumType(Root, 0);
            Devices = new RefDeviceCollection(Root);
        }

        public static int MaxNameLength { get { return 255; } }
        public RefDeviceCollection Devices { get; }
        public Area Parent { get; }
        public MediumType MediumType { get; }
        public ushort Address { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Description { get; set; }
        public ushort MulticastTtl { get; set; }
        public bool DomainAddressIsChecked { get; set; }
        public ulong DomainAddress { get; set; }
        public Area Area { get { return Parent; } }

        /// <summary>
        /// "area.line", e.g. "1.1".
        /// </summary>
        public string AddressString { get { return string.Format("{0}.{1}", Parent.Address, Address); } }
        public override string ToString() { return AddressString + " " + Name; }
    }
}
