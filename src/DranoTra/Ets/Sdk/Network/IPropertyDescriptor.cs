using Knx.Ets.Common.Types.Enumerations;
namespace DranoTra.Ets.Sdk.Network
{
    /// <summary>
    /// Description of an interface object property.
    /// </summary>
    public interface IPropertyDescriptor
    {
        byte PropertyId { get; }
        PropType PropertyType { get; }
        ushort MaxElements { get; }
        byte Access { get; }
        bool Writable { get; }
    }
}
