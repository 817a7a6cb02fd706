namespace DranoTra.Ets.Sdk.Parameter
{
    using System.Collections.Generic;

    /// <summary>
    /// Parameter type that restricts the value to a list of enumeration entries.
    /// </summary>
    public interface IParameterTypeRestriction : IParameterType
    {
        Enumerations.BaseTypes BaseType { get; }

        IEnumerable<ITypeRestrictionEnumeration> Enumerations { get; }
    }
}
