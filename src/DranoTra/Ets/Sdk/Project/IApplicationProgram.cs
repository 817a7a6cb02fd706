/*
 * Declares read-only access to a device's application program: manufacturer, mask version,
 * application number, version byte and program options, with no setters.
 */
namespace DranoTra.Ets.Sdk.Project
{
    /// <summary>
    /// Application program of a device.
    /// </summary>
    public interface IApplicationProgram : IDomObject
    {
        DranoTra.Ets.Sdk.Product.IManufacturer Manufacturer { get; }

        DranoTra.Ets.Sdk.MasterData.IMaskVersion MaskVersion { get; }

        ushort ApplicationNumber { get; }

        DranoTra.Ets.Sdk.Product.IApplicationOptions ApplicationProgramOptions { get; }

        byte ApplicationVersion { get; }
    }
}
