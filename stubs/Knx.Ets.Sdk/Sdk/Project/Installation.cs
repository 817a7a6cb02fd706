// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Net;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The topology (areas, lines), the building tree and the one collection of all devices.
    /// </summary>
    public class Installation : ProjectRelatedObject
    {
        internal Installation(Project _project)
            : base(_project)
        {
            Areas = new AreaCollection(this);
            Buildings = new BuildingPartCollection(this, null);
            AllDevices = new DeviceCollection(this);
        }

        public AreaCollection Areas { get; }
        public BuildingPartCollection Buildings { get; }

        /// <summary>
        /// Always the same instance.
        /// </summary>
        public DeviceCollection AllDevices { get; }
        public Project Parent { get { return ParentProject; } }
        public string Name { get; set; }
        public ushort IpRoutingLatencyTolerance { get; set; }
        public byte[] IpRoutingBackboneKey { get; set; }
        public ushort MulticastTtl { get; set; }
        public IPAddress RoutingMulticastAddress { get; set; }
        public ushort InstallationId { get; }
        public Line CurrentLine { get; set; }
        public uint BcuKey { get; }
    }
}
