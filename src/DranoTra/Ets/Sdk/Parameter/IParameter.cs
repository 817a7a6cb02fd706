namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Parameter of the product data.
    /// </summary>
    public interface IParameter
    {
        IParameterType ParameterType { get; }
    }
}
