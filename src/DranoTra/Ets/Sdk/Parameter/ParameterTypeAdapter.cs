namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Wraps an SDK parameter type that is no type restriction.
    /// </summary>
    public class ParameterTypeAdapter : IParameterType
    {
        private global::Knx.Ets.Sdk.Product.ParameterType m_parameterType;
        
        public ParameterTypeAdapter(global::Knx.Ets.Sdk.Product.ParameterType _parameterType) : base()
        {
            this.m_parameterType = _parameterType;
        }

        public global::Knx.Ets.Sdk.Product.ParameterType RawObject
        {
            get
            {
                return this.m_parameterType;
            }
        }
    }
}
