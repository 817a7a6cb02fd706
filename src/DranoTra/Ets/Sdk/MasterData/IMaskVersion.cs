namespace DranoTra.Ets.Sdk.MasterData
{
    /// <summary>
    /// Mask version (system type) of a device. Id identifies it, Name is shown.
    /// </summary>
    public interface IMaskVersion : IDomObject
    {
        byte[] MgmtDescriptor01 { get; }

        string Name { get; }

        ushort Version { get; }
    }
}
