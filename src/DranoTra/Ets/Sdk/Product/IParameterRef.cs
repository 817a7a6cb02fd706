namespace DranoTra.Ets.Sdk.Product
{
    using DranoTra.Ets.Sdk.Parameter;

    /// <summary>
    /// Reference from a parameter instance to the parameter of the product data.
    /// </summary>
    public interface IParameterRef : IDomObject
    {
        IParameter Parameter { get; }
    }
}
