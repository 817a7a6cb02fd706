namespace DranoTra.Ets.Sdk.Product
{
    using global::System.ComponentModel;
    using global::DranoTra.Ets.Sdk.Parameter;

    /// <summary>
    /// Read-only wrapper over an SDK parameter ref. Each read of Parameter builds a new adapter.
    /// </summary>
    public class ParameterRefAdapter : IParameterRef
    {
        private global::Knx.Ets.Sdk.Product.ParameterRef m_parameterRef;
        
        public ParameterRefAdapter(global::Knx.Ets.Sdk.Product.ParameterRef _parameterRef) : base()
        {
            this.m_parameterRef = _parameterRef;
        }

        public global::Knx.Ets.Sdk.Product.ParameterRef RawObject
        {
            get
            {
                return this.m_parameterRef;
            }
        }

        /// <summary>
        /// The adapter class follows the run-time type of the SDK parameter, so a property
        /// parameter comes back as IPropertyParameter.
        /// </summary>
        public IParameter Parameter
        {
            get
            {
                global::Knx.Ets.Sdk.Product.Parameter u_parameter = this.m_parameterRef.Parameter;
                if (u_parameter is global::Knx.Ets.Sdk.Product.PropertyParameter)
                {
                    return new PropertyParameterAdapter((global::Knx.Ets.Sdk.Product.PropertyParameter)u_parameter);
                }
                return new ParameterAdapter(u_parameter);
            }
        }

        public string Id
        {
            get
            {
                return this.m_parameterRef.Id;
            }
        }

        public IRoot Root
        {
            get
            {
                return new RootAdapter(this.m_parameterRef.Root);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
