/*
 * Wraps one SDK area. Address, texts and name pass straight through, while its lines, parent
 * installation and owning collection come back as new adapters on each read. AreaCollectionAdapter
 * creates these during lookup and enumeration, and InstallationAdapter.Areas is the entry point
 * from above. RawObject lets other code reach the SDK object behind the interface.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;

    public class AreaAdapter : ProjectRelatedObjectWithPuidAdapter, IArea
    {
        private global::Knx.Ets.Sdk.Project.Area m_area;
        
        public AreaAdapter(global::Knx.Ets.Sdk.Project.Area _area) : base(_area)
        {
            this.m_area = _area;
        }

        public global::Knx.Ets.Sdk.Project.Area RawObject
        {
            get
            {
                return this.m_area;
            }
        }

        /// <summary>
        /// Static, so it is read from the type rather than from an instance. It returns the SDK
        /// Area limit as a ushort.
        /// </summary>
        public static ushort MaxNameLength
        {
            get
            {
                return global::Knx.Ets.Sdk.Project.Area.MaxNameLength;
            }
        }

        /// <summary>
        /// The adapter passes any ushort through. Any range or uniqueness checks are left to the
        /// SDK.
        /// </summary>
        public ushort Address
        {
            get
            {
                return this.m_area.Address;
            }
            set
            {
                this.m_area.Address = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.m_area.Comment;
            }
            set
            {
                this.m_area.Comment = value;
            }
        }

        public string Description
        {
            get
            {
                return this.m_area.Description;
            }
            set
            {
                this.m_area.Description = value;
            }
        }

        public ILineCollection Lines
        {
            get
            {
                // Builds a new LineCollectionAdapter on each read, so reading it twice gives two
                // wrappers over the same SDK lines.
                return new LineCollectionAdapter(this.m_area.Lines);
            }
        }

        public string Name
        {
            get
            {
                return this.m_area.Name;
            }
            set
            {
                this.m_area.Name = value;
            }
        }

        public IInstallation Parent
        {
            get
            {
                return new InstallationAdapter(this.m_area.Parent);
            }
        }

        public IAreaCollection ParentCollection
        {
            get
            {
                return new AreaCollectionAdapter(this.m_area.ParentCollection);
            }
        }
    }
}
