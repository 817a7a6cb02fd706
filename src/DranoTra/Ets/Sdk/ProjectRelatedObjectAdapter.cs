/*
 * Extends the DOM object adapter for SDK objects tied to a project, wrapping their parent
 * installation and parent project in adapters on each read.
 */
namespace DranoTra.Ets.Sdk
{
  using DranoTra.Ets.Sdk.Project;

  public class ProjectRelatedObjectAdapter : DomObjectAdapter, IProjectRelatedObject
	{
    #region Constructor

    public ProjectRelatedObjectAdapter(global::Knx.Ets.Sdk.ProjectRelatedObject _projectRelatedObject)
      : base(_projectRelatedObject)
    {
      this.m_projectRelatedObject = _projectRelatedObject;
    }

    #endregion
    #region Member Functions

    /// <summary>
    /// Hides the base RawObject instead of overriding it, so the wrapped type returned depends on
    /// the static type of the reference used.
    /// </summary>
    public global::Knx.Ets.Sdk.ProjectRelatedObject RawObject
    {
      get { return this.m_projectRelatedObject; }
    }

    public IInstallation ParentInstallation
    {
			get { return new InstallationAdapter(this.m_projectRelatedObject.ParentInstallation); }
		}

		public IProject ParentProject
    {
			get { return new ProjectAdapter(this.m_projectRelatedObject.ParentProject); }
		}

    #endregion Member Functions

    #region Member Variables

    private global::Knx.Ets.Sdk.ProjectRelatedObject m_projectRelatedObject;

    #endregion
  }
}
