using System.Xml;

namespace DranoTra.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// What the host hands the add-in at start: project, resources, configurations and the host
    /// notification channel.
    /// </summary>
    public interface IInitializationContext
    {
        DranoTra.Ets.Sdk.Project.IProject Project { get; }

        DranoTra.Ets.Common.Resources.IEtsResources Resources { get; }

        XmlDocument Configuration { get; }

        XmlDocument UserConfiguration { get; }

        IHostNotification HostNotification { get; }
    }
}
