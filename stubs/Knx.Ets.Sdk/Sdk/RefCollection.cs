// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk
{
    /// <summary>
    /// Collection of references to objects owned elsewhere (e.g. the devices of a line).
    /// </summary>
    public class RefCollection : DomCollectionBase
    {
        internal RefCollection(Root _root)
            : base(_root)
        {
        }
    }
}
