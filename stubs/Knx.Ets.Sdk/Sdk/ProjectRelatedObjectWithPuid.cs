// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk
{
    /// <summary>
    /// A project object with a project-unique number (Puid).
    /// </summary>
    public class ProjectRelatedObjectWithPuid : ProjectRelatedObject
    {
        internal ProjectRelatedObjectWithPuid(global::Knx.Ets.Sdk.Project.Project _project)
            : base(_project)
        {
        }

        public int Puid { get { return RunningNumber; } }
    }
}
