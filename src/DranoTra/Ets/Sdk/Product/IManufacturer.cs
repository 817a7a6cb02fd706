namespace DranoTra.Ets.Sdk.Product
{
    /// <summary>
    /// Manufacturer of an application program or of hardware.
    /// </summary>
    public interface IManufacturer : IDomObject
    {
        ushort KnxManufacturerId { get; }
    }
}
