namespace DranoTra.Ets.Sdk.Product
{
    /// <summary>
    /// Product of a device. Parent leads to the hardware and from there to the manufacturer.
    /// </summary>
    public interface IProduct : IDomObject
    {
        IHardware Parent { get; }
    }
}
