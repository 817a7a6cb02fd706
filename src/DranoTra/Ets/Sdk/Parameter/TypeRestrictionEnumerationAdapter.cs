/*
 * Wraps one SDK type restriction entry. ParameterTypeRestrictionAdapter.Enumerations creates a
 * fresh adapter per entry on every pass, so adapters for the same entry are distinct objects.
 */
namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// One entry of an SDK type restriction.
    /// </summary>
    public class TypeRestrictionEnumerationAdapter : ITypeRestrictionEnumeration
    {
        private global::Knx.Ets.Sdk.Product.TypeRestrictionEnumeration m_typeRestrictionEnumeration;
        
        public TypeRestrictionEnumerationAdapter(global::Knx.Ets.Sdk.Product.TypeRestrictionEnumeration _typeRestrictionEnumeration) : base()
        {
            this.m_typeRestrictionEnumeration = _typeRestrictionEnumeration;
        }

        public global::Knx.Ets.Sdk.Product.TypeRestrictionEnumeration RawObject
        {
            get
            {
                return this.m_typeRestrictionEnumeration;
            }
        }

        /// <summary>
        /// The owning restriction's BaseType tells whether an entry is given by Value or by
        /// BinaryValue.
        /// </summary>
        public uint Value
        {
            get
            {
                return this.m_typeRestrictionEnumeration.Value;
            }
        }

        public byte[] BinaryValue
        {
            get
            {
                return this.m_typeRestrictionEnumeration.BinaryValue;
            }
        }
    }
}
