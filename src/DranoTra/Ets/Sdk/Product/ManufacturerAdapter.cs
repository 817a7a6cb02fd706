/*
 * Wraps an SDK manufacturer, the end of the product, hardware and manufacturer chain. Members read
 * through to the SDK object, and Root wraps anew on each read.
 */
namespace DranoTra.Ets.Sdk.Product
{
    using global::System.ComponentModel;

    /// <summary>
    /// Read-only wrapper over an SDK manufacturer.
    /// </summary>
    public class ManufacturerAdapter : IManufacturer
    {
        private global::Knx.Ets.Sdk.Product.Manufacturer m_manufacturer;
        
        public ManufacturerAdapter(global::Knx.Ets.Sdk.Product.Manufacturer _manufacturer) : base()
        {
            this.m_manufacturer = _manufacturer;
        }

        public global::Knx.Ets.Sdk.Product.Manufacturer RawObject
        {
            get
            {
                return this.m_manufacturer;
            }
        }

        /// <summary>
        /// The numeric manufacturer number, distinct from Id, which is the document-model identity
        /// key.
        /// </summary>
        public ushort KnxManufacturerId
        {
            get
            {
                return this.m_manufacturer.KnxManufacturerId;
            }
        }

        public string Id
        {
            get
            {
                return this.m_manufacturer.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                // A new RootAdapter on every read, so two reads yield different objects.
                return new RootAdapter(this.m_manufacturer.Root);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
