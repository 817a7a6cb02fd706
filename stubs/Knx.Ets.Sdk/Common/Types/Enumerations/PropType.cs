// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
namespace Knx.Ets.Common.Types.Enumerations
{
    /// <summary>
    /// KNX property data types (PDT codes) of interface object properties.
    /// </summary>
    public enum PropType
    {
        PDT_CONTROL = 0x00, PDT_UNSIGNED_CHAR = 0x02, PDT_UNSIGNED_INT = 0x04, PDT_UNSIGNED_LONG = 0x09,
        PDT_GENERIC_05 = 0x15, PDT_GENERIC_06 = 0x16, PDT_GENERIC_08 = 0x18, PDT_GENERIC_10 = 0x1A, PDT_VERSION = 0x30
    }
}
