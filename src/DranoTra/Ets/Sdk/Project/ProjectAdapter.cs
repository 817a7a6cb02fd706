/*
 * Presents an SDK project through IProject, forwarding reads and writes of project metadata
 * directly to the wrapped object without caching or validation. Installation, root and add-in data
 * come back as new adapter instances on each read. ProjectPassword, LastModified and ImportDate
 * have only getters here, so they cannot be set through this adapter.
 */
using System;
using Knx.Ets.Sdk.Project;

namespace DranoTra.Ets.Sdk.Project
{
    public class ProjectAdapter : ProjectRelatedObjectAdapter, IProject
    {
        #region Constructors/Destructor
        private global::Knx.Ets.Sdk.Project.Project m_project;
        public ProjectAdapter(global::Knx.Ets.Sdk.Project.Project _project) : base(_project)
        {
            m_project = _project;
        }
        #endregion

        #region public
        /// <summary>
        /// Static forward of the SDK project's name length limit, available without an instance.
        /// </summary>
        public static uint MaxNameLength { get { return global::Knx.Ets.Sdk.Project.Project.MaxNameLength; } }
        public IInstallation DefaultInstallation { get { return new InstallationAdapter(m_project.DefaultInstallation); } }
        public IRoot Parent { get { return new RootAdapter(m_project.Parent); } }
        /// <summary>
        /// ProjectStart and ProjectEnd are set independently, and this adapter enforces no order
        /// between them.
        /// </summary>
        public DateTime ProjectStart { get { return m_project.ProjectStart; } set { m_project.ProjectStart = value; } }
        public string ProjectPassword { get { return m_project.ProjectPassword; } }
        public string ProjectNumber { get { return m_project.ProjectNumber; } set { m_project.ProjectNumber = value; } }
        public ushort ProjectId { get { return m_project.ProjectId; } set { m_project.ProjectId = value; } }
        public DateTime ProjectEnd { get { return m_project.ProjectEnd; } set { m_project.ProjectEnd = value; } }
        public string Name { get { return m_project.Name; } set { m_project.Name = value; } }
        public DateTime LastModified { get { return m_project.LastModified; } }
        public DateTime ImportDate { get { return m_project.ImportDate; } }
        /// <summary>
        /// Setting this flag writes straight into the wrapped project, and the adapter keeps no
        /// copy.
        /// </summary>
        public bool Hide16BitGroupsFromLegacyPlugins { get { return m_project.Hide16BitGroupsFromLegacyPlugins; } set { m_project.Hide16BitGroupsFromLegacyPlugins = value; } }
        public string ContractNumber { get { return m_project.ContractNumber; } set { m_project.ContractNumber = value; } }
        public string Comment { get { return m_project.Comment; } set { m_project.Comment = value; } }
        public IAddinDataCollection AddinData { get { return new AddinDataCollectionAdapter(m_project.AddinData); } }
        #endregion
    }
}
