namespace DranoTra.Ets.Sdk.Parameter
{
    using global::System.Collections.Generic;

    /// <summary>
    /// Wraps an SDK type restriction. Its entries are wrapped one by one as they are enumerated.
    /// </summary>
    public class ParameterTypeRestrictionAdapter : ParameterTypeAdapter, IParameterTypeRestriction
    {
        private global::Knx.Ets.Sdk.Product.TypeRestriction m_typeRestriction;
        
        public ParameterTypeRestrictionAdapter(global::Knx.Ets.Sdk.Product.TypeRestriction _typeRestriction) : base(_typeRestriction)
        {
            this.m_typeRestriction = _typeRestriction;
        }

        public new global::Knx.Ets.Sdk.Product.TypeRestriction RawObject
        {
            get
            {
                return this.m_typeRestriction;
            }
        }

        /// <summary>
        /// The SDK value is cast by number; both enums list Value and BinaryValue in that order.
        /// </summary>
        public Enumerations.BaseTypes BaseType
        {
            get
            {
                return (DranoTra.Ets.Sdk.Parameter.Enumerations.BaseTypes)this.m_typeRestriction.BaseType;
            }
        }

        public IEnumerable<ITypeRestrictionEnumeration> Enumerations
        {
            get
            {
                // Deferred: each pass reads the SDK sequence anew and gives every entry a fresh
                // adapter.
                foreach (global::Knx.Ets.Sdk.Product.TypeRestrictionEnumeration currentObject in this.m_typeRestriction.Enumerations)
                {
                    yield return new TypeRestrictionEnumerationAdapter(currentObject);
                }
            }
        }
    }
}
