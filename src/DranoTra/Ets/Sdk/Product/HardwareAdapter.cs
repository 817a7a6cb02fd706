/*
 * Wraps SDK hardware as a document-model object. Parent and Root build a new adapter on every
 * read, so results are compared by Id rather than by reference.
 */
namespace DranoTra.Ets.Sdk.Product
{
    using global::System.ComponentModel;

    /// <summary>
    /// Read-only wrapper over SDK hardware. Parent is wrapped without a null check.
    /// </summary>
    public class HardwareAdapter : IHardware
    {
        private global::Knx.Ets.Sdk.Product.Hardware m_hardware;
        
        public HardwareAdapter(global::Knx.Ets.Sdk.Product.Hardware _hardware) : base()
        {
            this.m_hardware = _hardware;
        }

        public global::Knx.Ets.Sdk.Product.Hardware RawObject
        {
            get
            {
                return this.m_hardware;
            }
        }

        /// <summary>
        /// Second step of the chain from ProductAdapter.Parent to the manufacturer.
        /// </summary>
        public IManufacturer Parent
        {
            get
            {
                return new ManufacturerAdapter(this.m_hardware.Parent);
            }
        }

        public string Id
        {
            get
            {
                return this.m_hardware.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                // Each read wraps the SDK root anew.
                return new RootAdapter(this.m_hardware.Root);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
