// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A product of the product data, below its hardware.
    /// </summary>
    public class Product : DomObject
    {
        internal Product(Root _root, Hardware _parent)
            : base(_root)
        {
            Parent = _parent;
        }

        public Hardware Parent { get; }
    }
}
