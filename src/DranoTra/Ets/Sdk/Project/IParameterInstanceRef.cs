/*
 * Declares one parameter instance of a device: its owning device, referenced parameter, id, name,
 * active and default flags, and a settable value typed as object.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using DranoTra.Ets.Sdk.Product;

    /// <summary>
    /// Parameter instance of a device.
    /// </summary>
    public interface IParameterInstanceRef : IProjectRelatedObjectWithPuid
    {
        IDevice Parent { get; }

        object Value { get; set; }

        IParameterRef ParameterRef { get; }

        string UniqueId { get; }

        string Name { get; }

        bool IsActive { get; }

        bool IsDefault { get; }
    }
}
