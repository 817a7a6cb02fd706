// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// What the entries of a type restriction hold.
    /// </summary>
    public enum BaseTypes
    {
        Value, BinaryValue
    }
}
