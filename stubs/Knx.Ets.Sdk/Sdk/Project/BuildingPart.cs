// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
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
        internal BuildingPartCollection ParentCollection { get; }
        public void Link(Device device) { Devices.AddItem(device); }
        /// <summary>
        /// In this stub, only Link with a single device works; linking a list, Unlink and Move all
        /// throw NotSupportedException, whereas the ETS SDK carries out these link, unlink and move
        /// operations.
        /// </summary>
        public void Link(IEnumerable<Device> devices) { throw new NotSupportedException(); }
        public void Unlink(Device device) { throw new NotSupportedException(); }
        public void Unlink(IEnumerable<Device> devices) { throw new NotSupportedException(); }
        public void Move(BuildingPart sourceBuildingPart) { throw new NotSupportedException(); }
        public void Move(IEnumerable<BuildingPart> sourceBuildingParts) { throw new NotSupportedException(); }
    }
}
