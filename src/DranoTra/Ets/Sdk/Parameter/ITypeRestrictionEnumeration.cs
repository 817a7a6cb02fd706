namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// One entry of a type restriction.
    /// </summary>
    public interface ITypeRestrictionEnumeration
    {
        uint Value { get; }

        byte[] BinaryValue { get; }
    }
}
