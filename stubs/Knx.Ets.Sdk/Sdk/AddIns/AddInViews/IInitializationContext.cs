// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Xml;
using Knx.Ets.Common.Resources;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// What the host hands an add-in on Initialize.
    /// </summary>
    public interface IInitializationContext
    {
        global::Knx.Ets.Sdk.Project.Project Project { get; }
        IEtsResources Resources { get; }
        XmlDocument Configuration { get; }
        XmlDocument UserConfiguration { get; }
        IHostNotification HostNotification { get; }
    }
}
