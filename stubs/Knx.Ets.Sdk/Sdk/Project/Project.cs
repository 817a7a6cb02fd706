// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// An open project held in memory: one installation and the add-ins' data store.
    /// </summary>
    public class Project : ProjectRelatedObject
    {
        /// <summary>
        /// Setup: a new empty project with its own Root and default installation.
        /// </summary>
        public Project(string _sName)
            : base(null)
        {
            Name = _sName;
            DefaultInstallation = new Installation(this);
            AddinData = new AddinDataCollection(this);
        }

        public static uint MaxNameLength { get { return 255; } }
        public Installation DefaultInstallation { get; }
        public AddinDataCollection AddinData { get; }
        public Root Parent { get { return Root; } }
        public string Name { get; set; }
        public DateTime ProjectStart { get; set; }
        public DateTime ProjectEnd { get; set; }
        public string ProjectPassword { get; }
        public string ProjectNumber { get; set; }
        public ushort ProjectId { get; set; }
        public DateTime LastModified { get; }
        public DateTime ImportDate { get; }
        public bool Hide16BitGroupsFromLegacyPlugins { get; set; }
        public string ContractNumber { get; set; }
        public string Comment { get; set; }
    }
}
