namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Parameter stored in an interface object property of the device.
    /// </summary>
    public interface IPropertyParameter : IParameter
    {
        byte ObjectIndex { get; }

        byte PropertyId { get; }
    }
}
