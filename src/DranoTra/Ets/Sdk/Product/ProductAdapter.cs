/*
 * Wraps an SDK product. Parent leads to hardware and then to the manufacturer. For example,
 * Parent.Parent.KnxManufacturerId builds two new adapters along the way before reading the number.
 */
namespace DranoTra.Ets.Sdk.Product
{
    using global::System.ComponentModel;

    /// <summary>
    /// Read-only wrapper over an SDK product. Parent is wrapped without a null check.
    /// </summary>
    public class ProductAdapter : IProduct
    {
        private global::Knx.Ets.Sdk.Product.Product m_product;
        
        public ProductAdapter(global::Knx.Ets.Sdk.Product.Product _product) : base()
        {
            this.m_product = _product;
        }

        public global::Knx.Ets.Sdk.Product.Product RawObject
        {
            get
            {
                return this.m_product;
            }
        }

        public IHardware Parent
        {
            get
            {
                return new HardwareAdapter(this.m_product.Parent);
            }
        }

        public string Id
        {
            get
            {
                // Id is the stable key for comparison, because the adapters themselves are rebuilt
                // per read.
                return this.m_product.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                return new RootAdapter(this.m_product.Root);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
