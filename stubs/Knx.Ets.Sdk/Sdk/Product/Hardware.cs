// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A hardware of the product data, below its manufacturer.
    /// </summary>
    public class Hardware : DomObject
    {
        internal Hardware(Root _root, Manufacturer _parent)
            : base(_root)
        {
            Parent = _parent;
        }

        public Manufacturer Parent { get; }
    }
}
