namespace DranoTra.Ets.Sdk
{
  using DranoTra.Ets.Sdk.Project;

  /// <summary>
  /// Object that belongs to a project and one of its installations.
  /// </summary>
  public interface IProjectRelatedObject : IDomObject
  {
    IInstallation ParentInstallation { get; }

    IProject ParentProject { get; }
  }
}
