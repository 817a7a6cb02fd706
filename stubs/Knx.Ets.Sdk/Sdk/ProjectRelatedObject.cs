// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk
{
    /// <summary>
    /// An object that belongs to a project (the stand-in's project has one installation).
    /// </summary>
    public class ProjectRelatedObject : DomObject
    {
        private readonly global::Knx.Ets.Sdk.Project.Project m_project;

        /// <summary>
        /// A null _project means the object is the project itself.
        /// </summary>
        internal ProjectRelatedObject(global::Knx.Ets.Sdk.Project.Project _project)
            : base(_project == null ? new Root() : _project.Root)
        {
            m_project = _project;
        }

        public global::Knx.Ets.Sdk.Project.Installation ParentInstallation { get { return ParentProject.DefaultInstallation; } }
        public global::Knx.Ets.Sdk.Project.Project ParentProject { get { return m_project ?? (global::Knx.Ets.Sdk.Project.Project)this; } }
    }
}
