// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A parameter of the product data with its type.
    /// </summary>
    public class Parameter : DomObject
    {
        internal Parameter(Root _root, ParameterType _parameterType)
            : base(_root)
        {
            ParameterType = _parameterType;
        }

        public ParameterType ParameterType { get; }
    }
}
