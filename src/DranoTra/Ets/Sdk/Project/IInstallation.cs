/*
 * Declares what an add-in can read or set on an installation: IP routing and multicast settings,
 * the current line, and read-only links to its project, areas, buildings and devices.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System.Net;

    /// <summary>
    /// Installation of a project: topology (Areas), building tree (Buildings) and all devices.
    /// </summary>
    public interface IInstallation : IProjectRelatedObject
    {
        ushort IpRoutingLatencyTolerance { get; set; }

        byte[] IpRoutingBackboneKey { get; set; }

        ushort MulticastTtl { get; set; }

        IPAddress RoutingMulticastAddress { get; set; }

        ushort InstallationId { get; }

        ILine CurrentLine { get; set; }

        uint BcuKey { get; }

        IAreaCollection Areas { get; }

        IProject Parent { get; }

        string Name { get; set; }

        /// <summary>
        /// Holds every device of the installation; to look one up by individual address, pass a
        /// ushort, because an int argument picks the position indexer.
        /// </summary>
        IDeviceCollection AllDevices { get; }

        IBuildingPartCollection Buildings { get; }
    }
}
