/*
 * Wraps SDK application options and exposes one flag, read through on each access. RawObject
 * returns the wrapped SDK object.
 */
namespace DranoTra.Ets.Sdk.Product
{
    /// <summary>
    /// Read-only wrapper over the options of an SDK application program.
    /// </summary>
    public class ApplicationOptionsAdapter : IApplicationOptions
    {
        /// <summary>
        /// Set only in the constructor. A null argument is stored as is and fails only when the
        /// flag is read.
        /// </summary>
        private global::Knx.Ets.Sdk.Product.ApplicationOptions m_applicationOptions;
        
        public ApplicationOptionsAdapter(global::Knx.Ets.Sdk.Product.ApplicationOptions _applicationOptions) : base()
        {
            this.m_applicationOptions = _applicationOptions;
        }

        public global::Knx.Ets.Sdk.Product.ApplicationOptions RawObject
        {
            get
            {
                return this.m_applicationOptions;
            }
        }

        public bool SupportsExtendedMemoryServices
        {
            get
            {
                return this.m_applicationOptions.SupportsExtendedMemoryServices;
            }
        }
    }
}
