/*
 * Presents an SDK application program as IApplicationProgram. It reads numbers and the identifier
 * directly and wraps related objects in adapters from the Product and MasterData namespaces.
 * Unlike most adapters here, it has no base adapter and calls only the object constructor, so
 * every interface member is implemented in this class. Hardware2ProgramAdapter creates it, and
 * only when the SDK program is not null.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Product;
    using global::System.ComponentModel;
    using global::DranoTra.Ets.Sdk.Product;
    using global::DranoTra.Ets.Sdk.MasterData;
    
    public class ApplicationProgramAdapter : IApplicationProgram
    {
        private global::Knx.Ets.Sdk.Product.ApplicationProgram m_applicationProgram;
        
        public ApplicationProgramAdapter(global::Knx.Ets.Sdk.Product.ApplicationProgram _applicationProgram) : base()
        {
            this.m_applicationProgram = _applicationProgram;
        }

        /// <summary>
        /// Exposes the wrapped SDK object for code that needs the SDK type itself.
        /// </summary>
        public global::Knx.Ets.Sdk.Product.ApplicationProgram RawObject
        {
            get
            {
                return this.m_applicationProgram;
            }
        }

        public DranoTra.Ets.Sdk.Product.IManufacturer Manufacturer
        {
            get
            {
                // Each read wraps the SDK manufacturer in a new ManufacturerAdapter. MaskVersion
                // below does the same with a MasterData adapter.
                return new DranoTra.Ets.Sdk.Product.ManufacturerAdapter(this.m_applicationProgram.Manufacturer);
            }
        }

        public DranoTra.Ets.Sdk.MasterData.IMaskVersion MaskVersion
        {
            get
            {
                return new DranoTra.Ets.Sdk.MasterData.MaskVersionAdapter(this.m_applicationProgram.MaskVersion);
            }
        }

        /// <summary>
        /// ApplicationNumber and ApplicationVersion are returned as the SDK stores them: a ushort
        /// (0 to 65535) and a byte (0 to 255).
        /// </summary>
        public ushort ApplicationNumber
        {
            get
            {
                return this.m_applicationProgram.ApplicationNumber;
            }
        }

        public IApplicationOptions ApplicationProgramOptions
        {
            get
            {
                return new ApplicationOptionsAdapter(this.m_applicationProgram.ApplicationProgramOptions);
            }
        }

        public byte ApplicationVersion
        {
            get
            {
                return this.m_applicationProgram.ApplicationVersion;
            }
        }

        public string Id
        {
            get
            {
                return this.m_applicationProgram.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                // Like the other object-valued members, Root builds a new wrapper on every read.
                return new RootAdapter(this.m_applicationProgram.Root);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
