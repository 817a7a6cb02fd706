namespace DranoTra.Ets.Sdk.Product
{
    /// <summary>
    /// Options of an application program.
    /// </summary>
    public interface IApplicationOptions
    {
        bool SupportsExtendedMemoryServices { get; }
    }
}
