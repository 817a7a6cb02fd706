// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// Address space of a memory access.
    /// </summary>
    public enum ResourceAddressSpace
    {
        Entity = 2
    }
}
