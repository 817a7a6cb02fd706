namespace DranoTra.Ets.Sdk
{
  /// <summary>
  /// Project-related object that also carries a project-unique id.
  /// </summary>
  public interface IProjectRelatedObjectWithPuid : IProjectRelatedObject
  {
    int Puid { get; }
  }
}
