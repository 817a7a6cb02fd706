/*
 * Wraps the SDK installation, from which areas, all devices and buildings are reached, each
 * returned as a new collection adapter on every read. The routing settings, the name and the
 * current line can be written, while the installation ID and BcuKey are read-only. Parent returns
 * a new ProjectAdapter, so navigation runs down from here to areas and buildings and back up
 * through Parent.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Net;

    public class InstallationAdapter : ProjectRelatedObjectAdapter, IInstallation
    {
        private global::Knx.Ets.Sdk.Project.Installation m_installation;
        
        public InstallationAdapter(global::Knx.Ets.Sdk.Project.Installation _installation) : base(_installation)
        {
            this.m_installation = _installation;
        }

        /// <summary>
        /// A ushort passed through unchanged. Any unit or range rule lives in the SDK.
        /// </summary>
        public ushort IpRoutingLatencyTolerance
        {
            get
            {
                return this.m_installation.IpRoutingLatencyTolerance;
            }
            set
            {
                this.m_installation.IpRoutingLatencyTolerance = value;
            }
        }

        /// <summary>
        /// The key bytes are passed in and out as given; the adapter neither copies them nor checks
        /// their length.
        /// </summary>
        public byte[] IpRoutingBackboneKey
        {
            get
            {
                return this.m_installation.IpRoutingBackboneKey;
            }
            set
            {
                this.m_installation.IpRoutingBackboneKey = value;
            }
        }

        public ushort MulticastTtl
        {
            get
            {
                return this.m_installation.MulticastTtl;
            }
            set
            {
                this.m_installation.MulticastTtl = value;
            }
        }

        /// <summary>
        /// An IPAddress from System.Net, passed through as is. The adapter does not check that it
        /// is a multicast address.
        /// </summary>
        public IPAddress RoutingMulticastAddress
        {
            get
            {
                return this.m_installation.RoutingMulticastAddress;
            }
            set
            {
                this.m_installation.RoutingMulticastAddress = value;
            }
        }

        public ushort InstallationId
        {
            get
            {
                return this.m_installation.InstallationId;
            }
        }

        public ILine CurrentLine
        {
            get
            {
                return new LineAdapter(this.m_installation.CurrentLine);
            }
            set
            {
                // As with BuildingPartAdapter.CurrentLine, only a LineAdapter can be assigned.
                this.m_installation.CurrentLine = ((LineAdapter)(value)).RawObject;
            }
        }

        public uint BcuKey
        {
            get
            {
                return this.m_installation.BcuKey;
            }
        }

        public IAreaCollection Areas
        {
            get
            {
                return new AreaCollectionAdapter(this.m_installation.Areas);
            }
        }

        public IProject Parent
        {
            get
            {
                return new ProjectAdapter(this.m_installation.Parent);
            }
        }

        public string Name
        {
            get
            {
                return this.m_installation.Name;
            }
            set
            {
                this.m_installation.Name = value;
            }
        }

        public IDeviceCollection AllDevices
        {
            get
            {
                // AllDevices is a DeviceCollectionAdapter, so BuildingPartAdapter.Link and Unlink
                // accept it for several devices at once.
                return new DeviceCollectionAdapter(this.m_installation.AllDevices);
            }
        }

        public IBuildingPartCollection Buildings
        {
            get
            {
                // Top-level building parts only; deeper parts are reached through each part's
                // BuildingParts.
                return new BuildingPartCollectionAdapter(this.m_installation.Buildings);
            }
        }
    }
}
