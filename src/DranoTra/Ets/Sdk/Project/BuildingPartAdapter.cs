/*
 * Wraps one SDK building part. It forwards texts, number and type, and wraps child parts, linked
 * devices, the parent part and the current line. Link, Unlink and Move take interface values but
 * must receive this program's own adapter classes, because each casts its argument back to reach
 * RawObject for the SDK. Child parts come through BuildingPartCollectionAdapter, which creates
 * these adapters again for each element, so the part tree is walked through new wrappers at every
 * step.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System;
    using global::Knx.Ets.Sdk.Project;
    using global::Knx.Ets.Common.Types.Enumerations;

    public class BuildingPartAdapter : ProjectRelatedObjectWithPuidAdapter, IBuildingPart
    {
        private global::Knx.Ets.Sdk.Project.BuildingPart m_buildingPart;
        
        public BuildingPartAdapter(global::Knx.Ets.Sdk.Project.BuildingPart _buildingPart) : base(_buildingPart)
        {
            this.m_buildingPart = _buildingPart;
        }

        public global::Knx.Ets.Sdk.Project.BuildingPart RawObject
        {
            get
            {
                return this.m_buildingPart;
            }
        }

        /// <summary>
        /// Both limits are static and come from the SDK BuildingPart type as uint, whereas
        /// AreaAdapter.MaxNameLength is a ushort.
        /// </summary>
        public static uint MaxNameLength
        {
            get
            {
                return global::Knx.Ets.Sdk.Project.BuildingPart.MaxNameLength;
            }
        }

        public static uint MaxNumberLength
        {
            get
            {
                return global::Knx.Ets.Sdk.Project.BuildingPart.MaxNumberLength;
            }
        }

        public string Comment
        {
            get
            {
                return this.m_buildingPart.Comment;
            }
            set
            {
                this.m_buildingPart.Comment = value;
            }
        }

        public IBuildingPart ParentBuildingPart
        {
            get
            {
                // As in DeviceAdapter.Line, the result is null when the SDK parent is null.
                if (this.m_buildingPart.ParentBuildingPart == null)
                {
                    return null;
                }
                return new BuildingPartAdapter(this.m_buildingPart.ParentBuildingPart);
            }
        }

        public string Number
        {
            get
            {
                return this.m_buildingPart.Number;
            }
            set
            {
                this.m_buildingPart.Number = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_buildingPart.Name;
            }
            set
            {
                this.m_buildingPart.Name = value;
            }
        }

        public IRefDeviceCollection Devices
        {
            get
            {
                return new RefDeviceCollectionAdapter(this.m_buildingPart.Devices);
            }
        }

        public string Description
        {
            get
            {
                return this.m_buildingPart.Description;
            }
            set
            {
                this.m_buildingPart.Description = value;
            }
        }

        public ILine CurrentLine
        {
            get
            {
                // Whatever the SDK returns is wrapped in a new LineAdapter on each read.
                return new LineAdapter(this.m_buildingPart.CurrentLine);
            }
            set
            {
                // The value must be a LineAdapter so that its RawObject can be handed to the SDK.
                // A null value fails when RawObject is read, so this setter cannot clear the line.
                this.m_buildingPart.CurrentLine = ((LineAdapter)(value)).RawObject;
            }
        }

        public IBuildingPartCollection BuildingParts
        {
            get
            {
                return new BuildingPartCollectionAdapter(this.m_buildingPart.BuildingParts);
            }
        }

        public BuildingPartType Type
        {
            get
            {
                // Read-only here: the type comes from the SDK object, and this adapter has no
                // setter for it.
                return this.m_buildingPart.Type;
            }
        }

        public void Link(IDevice device)
        {
            // Any IDevice implementation other than DeviceAdapter fails this cast with
            // InvalidCastException.
            this.m_buildingPart.Link(((DeviceAdapter)(device)).RawObject);
        }

        public void Link(System.Collections.Generic.IEnumerable<IDevice> devices)
        {
            // The sequence must actually be a DeviceCollectionAdapter. A List<IDevice> or an
            // EnumerableDeviceAdapter fails the cast, so collect devices through an SDK-backed
            // collection such as InstallationAdapter.AllDevices.
            this.m_buildingPart.Link(((DeviceCollectionAdapter)(devices)).RawObject);
        }

        public void Move(IBuildingPart sourceBuildingPart)
        {
            // Passes the given part's SDK object to this part's Move. The argument must be a
            // BuildingPartAdapter.
            this.m_buildingPart.Move(((BuildingPartAdapter)(sourceBuildingPart)).RawObject);
        }

        public void Move(System.Collections.Generic.IEnumerable<IBuildingPart> sourceBuildingParts)
        {
            // Same cast rule as the Link overloads: only a BuildingPartCollectionAdapter is
            // accepted, such as one from BuildingParts or InstallationAdapter.Buildings.
            this.m_buildingPart.Move(((BuildingPartCollectionAdapter)(sourceBuildingParts)).RawObject);
        }

        public void Unlink(System.Collections.Generic.IEnumerable<IDevice> devices)
        {
            // Mirrors the Link overloads, with the same requirement that the sequence be a
            // DeviceCollectionAdapter.
            this.m_buildingPart.Unlink(((DeviceCollectionAdapter)(devices)).RawObject);
        }

        public void Unlink(IDevice device)
        {
            this.m_buildingPart.Unlink(((DeviceAdapter)(device)).RawObject);
        }
    }
}
