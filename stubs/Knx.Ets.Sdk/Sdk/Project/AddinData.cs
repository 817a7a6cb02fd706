// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// A named data blob an add-in keeps in the project, owned by the add-in whose id it carries.
    /// </summary>
    public class AddinData : ProjectRelatedObject
    {
        internal AddinData(Project _project, string _sAddinId, string _sName, byte[] _baData)
            : base(_project)
        {
            AddinId = _sAddinId;
            Name = _sName;
            Data = _baData;
        }

        public string AddinId { get; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
}
