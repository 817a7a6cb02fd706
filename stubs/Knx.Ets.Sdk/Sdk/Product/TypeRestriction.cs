// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;

namespace Knx.Ets.Sdk.Product
{
    /// <summary>
    /// An enumerated parameter type.
    /// </summary>
    public class TypeRestriction : ParameterType
    {
        internal TypeRestriction(Root _root, BaseTypes _eBaseType, IEnumerable<TypeRestrictionEnumeration> _enumerations)
            : base(_root)
        {
            BaseType = _eBaseType;
            Enumerations = new List<TypeRestrictionEnumeration>(_enumerations);
        }

        public BaseTypes BaseType { get; }
        public IEnumerable<TypeRestrictionEnumeration> Enumerations { get; }
    }
}
