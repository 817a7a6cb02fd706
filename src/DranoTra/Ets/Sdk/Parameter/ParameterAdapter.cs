namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Read-only wrapper over an SDK parameter. Each read of ParameterType builds a new adapter.
    /// </summary>
    public class ParameterAdapter : IParameter
    {
        private global::Knx.Ets.Sdk.Product.Parameter m_parameter;
        
        public ParameterAdapter(global::Knx.Ets.Sdk.Product.Parameter _parameter) : base()
        {
            this.m_parameter = _parameter;
        }

        public global::Knx.Ets.Sdk.Product.Parameter RawObject
        {
            get
            {
                return this.m_parameter;
            }
        }

        /// <summary>
        /// The adapter class follows the run-time type of the SDK parameter type, so a type
        /// restriction comes back as IParameterTypeRestriction.
        /// </summary>
        public IParameterType ParameterType
        {
            get
            {
                global::Knx.Ets.Sdk.Product.ParameterType u_parameterType = this.m_parameter.ParameterType;
                if (u_parameterType is global::Knx.Ets.Sdk.Product.TypeRestriction)
                {
                    return new ParameterTypeRestrictionAdapter((global::Knx.Ets.Sdk.Product.TypeRestriction)u_parameterType);
                }
                return new ParameterTypeAdapter(u_parameterType);
            }
        }
    }
}
