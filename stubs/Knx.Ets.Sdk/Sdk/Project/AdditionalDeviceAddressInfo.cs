// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// One additional individual address of a device with its texts.
    /// </summary>
    public class AdditionalDeviceAddressInfo : ProjectRelatedObject
    {
        internal AdditionalDeviceAddressInfo(AdditionalDeviceAddressInfoCollection _parentCollection, ushort _wAddress)
            : base(_parentCollection.Parent.ParentProject)
        {
            ParentCollection = _parentCollection;
            Address = _wAddress;
        }

        public ushort Address { get; set; }
        public string Comment { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public AdditionalDeviceAddressInfoCollection ParentCollection { get; }
    }
}
