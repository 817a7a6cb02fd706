// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
namespace Knx.Ets.Common.Types.Enumerations
{
    /// <summary>
    /// Kind of a node in the building tree.
    /// </summary>
    public enum BuildingPartType
    {
        Building, BuildingPart, Corridor, DistributionBoard, Floor, Room, Stairway
    }
}
