// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// How a write is confirmed.
    /// </summary>
    public enum WriteOptions
    {
        NoVerify
    }
}
