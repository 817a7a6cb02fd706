/*
 * Wraps an SDK property parameter. ParameterRefAdapter.Parameter builds one whenever the SDK
 * parameter is a property parameter, and both location values read through on each access.
 */
namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Parameter stored in an interface object property, given by object index and property id.
    /// </summary>
    public class PropertyParameterAdapter : ParameterAdapter, IPropertyParameter
    {
        /// <summary>
        /// Holds the same object as the base, typed so that ObjectIndex and PropertyId need no
        /// cast.
        /// </summary>
        private global::Knx.Ets.Sdk.Product.PropertyParameter m_propertyParameter;
        
        public PropertyParameterAdapter(global::Knx.Ets.Sdk.Product.PropertyParameter _propertyParameter) : base(_propertyParameter)
        {
            this.m_propertyParameter = _propertyParameter;
        }

        /// <summary>
        /// Hides the base RawObject, so read through a ParameterAdapter reference the base property
        /// answers instead.
        /// </summary>
        public new global::Knx.Ets.Sdk.Product.PropertyParameter RawObject
        {
            get
            {
                return this.m_propertyParameter;
            }
        }

        public byte ObjectIndex
        {
            get
            {
                return this.m_propertyParameter.ObjectIndex;
            }
        }

        public byte PropertyId
        {
            get
            {
                return this.m_propertyParameter.PropertyId;
            }
        }
    }
}
