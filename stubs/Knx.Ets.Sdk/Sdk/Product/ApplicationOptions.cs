// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// Options of an application program.
    /// </summary>
    public class ApplicationOptions
    {
        internal ApplicationOptions() { }
        public bool SupportsExtendedMemoryServices { get; }
    }
}
