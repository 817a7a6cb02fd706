// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Common.Types.Enumerations;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// Description of an interface object property (A_PropertyDescription_Response).
    /// </summary>
    public class PropertyDescriptor
    {
        public PropertyDescriptor(byte propertyId, PropType propertyType, ushort maxElements, byte access, bool writable)
        {
            PropertyId = propertyId;
            PropertyType = propertyType;
            MaxElements = maxElements;
            Access = access;
            Writable = writable;
        }

        public byte PropertyId { get; }
        public PropType PropertyType { get; }
        public ushort MaxElements { get; }
        public byte Access { get; }
        public bool Writable { get; }
    }
}
