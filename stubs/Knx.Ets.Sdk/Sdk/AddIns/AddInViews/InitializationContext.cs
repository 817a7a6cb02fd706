// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Xml;
using Knx.Ets.Common.Resources;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// Setup: the context a host (the example or a test) passes to the add-in's Initialize.
    /// </summary>
    public class InitializationContext : IInitializationContext
    {
        private IEtsResources m_etsResources;

        /// <summary>
        /// _configuration and _userConfiguration may be null (the add-in then reads its templates).
        /// </summary>
        public InitializationContext(global::Knx.Ets.Sdk.Project.Project _project, XmlDocument _configuration, XmlDocument _userConfiguration)
        {
            Project = _project;
            Configuration = _configuration;
            UserConfiguration = _userConfiguration;
        }

        public global::Knx.Ets.Sdk.Project.Project Project { get; }

        public IEtsResources Resources
        {
            // Made on first use only, so hosts without WPF never load the resources class.
            get { return m_etsResources ?? (m_etsResources = new EtsResources()); }
        }

        public XmlDocument Configuration { get; }
        public XmlDocument UserConfiguration { get; }
        public IHostNotification HostNotification { get { throw new NotSupportedException(); } }
    }
}
