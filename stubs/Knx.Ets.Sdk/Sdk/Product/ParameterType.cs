// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// Type of a parameter.
    /// </summary>
    public class ParameterType : DomObject
    {
        internal ParameterType(Root _root)
            : base(_root)
        {
        }
    }
}
