// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// One entry of an enumerated parameter type.
    /// </summary>
    public class TypeRestrictionEnumeration
    {
        internal TypeRestrictionEnumeration(uint _dwValue, byte[] _baBinaryValue)
        {
            Value = _dwValue;
            BinaryValue = _baBinaryValue;
        }

        public uint Value { get; }
        public byte[] BinaryValue { get; }
    }
}
