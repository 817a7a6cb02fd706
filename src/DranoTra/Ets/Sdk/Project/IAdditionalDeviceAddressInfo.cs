namespace DranoTra.Ets.Sdk.Project
{
    /// <summary>
    /// One additional individual address of a device with its texts.
    /// </summary>
    public interface IAdditionalDeviceAddressInfo : IProjectRelatedObject
    {
        ushort Address { get; set; }

        string Comment { get; set; }

        string Description { get; set; }

        string Name { get; set; }

        IAdditionalDeviceAddressInfoCollection ParentCollection { get; }
    }
}
