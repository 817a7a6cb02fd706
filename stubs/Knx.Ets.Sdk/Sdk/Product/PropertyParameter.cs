// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A parameter stored in an interface object property of the device.
    /// </summary>
    public class PropertyParameter : Parameter
    {
        internal PropertyParameter(Root _root, byte _bObjectIndex, byte _bPropertyId, ParameterType _parameterType)
            : base(_root, _parameterType)
        {
            ObjectIndex = _bObjectIndex;
            PropertyId = _bPropertyId;
        }

        public byte ObjectIndex { get; }
        public byte PropertyId { get; }
    }
}
