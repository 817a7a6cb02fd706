// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// A manufacturer of the product data.
    /// </summary>
    public class Manufacturer : DomObject
    {
        /// <summary>
        /// Setup: the manufacturer with this KNX manufacturer id (e.g. 0x021B).
        /// </summary>
        public Manufacturer(Root _root, ushort _wKnxManufacturerId)
            : base(_root)
        {
            KnxManufacturerId = _wKnxManufacturerId;
        }

        public ushort KnxManufacturerId { get; }
    }
}
