// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
namespace Knx.Ets.Common.Resources.Enumerations
{
    /// <summary>
    /// Images the host provides for tree nodes.
    /// </summary>
    public enum EtsImageResource
    {
        Area, Building, BuildingPart, Corridor, Cabinet, Floor, Room, Stairway, Device, LineIp, LinePowerline, Line
    }
}
