namespace DranoTra.Ets.Sdk.Product
{
    /// <summary>
    /// Hardware a product is built on.
    /// </summary>
    public interface IHardware : IDomObject
    {
        IManufacturer Parent { get; }
    }
}
