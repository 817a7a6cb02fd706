// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Common.Types.Enumerations;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// A node of the building tree with nested parts and linked devices.
    /// </summary>
    public class BuildingPart : ProjectRelatedObjectWithPuid
    {
        internal BuildingPart(BuildingPartCollection _parentCollection, BuildingPartType _eType, string _sName)
            : base(_parentCollection.Installation.ParentProject)
        {
            ParentCollection = _parentCollection;
            Type = _eType;
            Name = _sName;
            Devices = new RefDeviceCollection(Root);
            BuildingParts = new BuildingPartCollection(_parentCollection.Installation, this);
        }

        public static uint MaxNameLength { get { return 255; } }
        public static uint MaxNumberLength { get { return 50; } }
        public BuildingPartType Type { get; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Comment { get; set; }
        public string Description { get; set; }
        public Line CurrentLine { get; set; }
        public RefDeviceCollection Devices { get; }
        public BuildingPartCollection BuildingParts { get; }

        /// <summary>
        /// The enclosing part; null for a top-level building.
        /// </summary>
        public BuildingPart ParentBuildingPart { get { return ParentCollection.Owner; } }
        internal BuildingPartCollection ParentCollection { get; private set; }
        public void Link(Device device) { Devices.AddItem(device); }

        public void Link(IEnumerable<Device> devices)
        {
            foreach (Device u_device in devices.ToList())
            {
                Link(u_device);
            }
        }

        public void Unlink(Device device) { Devices.RemoveItem(device); }

        public void Unlink(IEnumerable<Device> devices)
        {
            foreach (Device u_device in devices.ToList())
            {
                Unlink(u_device);
            }
        }

        /// <summary>
        /// Moves the part (with its subtree) below this part.
        /// </summary>
        public void Move(BuildingPart sourceBuildingPart)
        {
            sourceBuildingPart.ParentCollection.RemoveItem(sourceBuildingPart);
            sourceBuildingPart.ParentCollection = BuildingParts;
            BuildingParts.AddItem(sourceBuildingPart);
        }

        public void Move(IEnumerable<BuildingPart> sourceBuildingParts)
        {
            foreach (BuildingPart u_buildingPart in sourceBuildingParts.ToList())
            {
                Move(u_buildingPart);
            }
        }
    }
}
