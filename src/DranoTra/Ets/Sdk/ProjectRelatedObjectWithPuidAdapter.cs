/*
 * Adds the PUID of the wrapped SDK object to the project-related adapter. Each layer holds the
 * same object in its own typed field.
 */
using Knx.Ets.Sdk;

namespace DranoTra.Ets.Sdk
{
	public class ProjectRelatedObjectWithPuidAdapter : ProjectRelatedObjectAdapter, IProjectRelatedObjectWithPuid
	{
    #region Constructor

    public ProjectRelatedObjectWithPuidAdapter(global::Knx.Ets.Sdk.ProjectRelatedObjectWithPuid _projectRelatedObjectWithPuid)
      : base(_projectRelatedObjectWithPuid)
		{
			this.m_projectRelatedObjectWithPuid = _projectRelatedObjectWithPuid;
		}

    #endregion Constructor

    #region Member Functions

    /// <summary>
    /// Like the RawObject of the base classes, this hides rather than overrides, returning the
    /// object typed for this level.
    /// </summary>
    public global::Knx.Ets.Sdk.ProjectRelatedObjectWithPuid RawObject
    {
      get { return this.m_projectRelatedObjectWithPuid; }
    }

    public int Puid
    {
      get { return this.m_projectRelatedObjectWithPuid.Puid; }
    }

    #endregion Member Functions

    #region Member Variables

    private global::Knx.Ets.Sdk.ProjectRelatedObjectWithPuid m_projectRelatedObjectWithPuid;

    #endregion
  }
}
