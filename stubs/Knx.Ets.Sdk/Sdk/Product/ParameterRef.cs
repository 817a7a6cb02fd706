// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A reference from an application's parameter list to a parameter.
    /// </summary>
    public class ParameterRef : DomObject
    {
        internal ParameterRef(Root _root, Parameter _parameter)
            : base(_root)
        {
            Parameter = _parameter;
        }

        public Parameter Parameter { get; }
    }
}
