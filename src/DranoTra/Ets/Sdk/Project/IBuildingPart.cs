/*
 * Declares one node of the building tree. Its texts, number and current line can be set, while its
 * type is read-only. Each node holds the devices linked to it and nested building parts. Devices
 * are linked and unlinked one at a time or in batches, and Move takes one or several source
 * building parts.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;
    using global::Knx.Ets.Common.Types.Enumerations;

    /// <summary>
    /// Node of the building tree with its linked devices and nested building parts.
    /// </summary>
    public interface IBuildingPart : IProjectRelatedObjectWithPuid
    {
        string Comment { get; set; }

        IBuildingPart ParentBuildingPart { get; }

        string Number { get; set; }

        string Name { get; set; }

        IRefDeviceCollection Devices { get; }

        string Description { get; set; }

        ILine CurrentLine { get; set; }

        IBuildingPartCollection BuildingParts { get; }

        BuildingPartType Type { get; }

        void Link(IDevice device);

        void Link(IEnumerable<IDevice> devices);

        void Move(IBuildingPart sourceBuildingPart);

        void Move(IEnumerable<IBuildingPart> sourceBuildingParts);

        void Unlink(IEnumerable<IDevice> devices);

        void Unlink(IDevice device);
    }
}
