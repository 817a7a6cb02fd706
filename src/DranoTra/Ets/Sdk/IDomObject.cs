namespace DranoTra.Ets.Sdk
{
  using System.ComponentModel;

  /// <summary>
  /// Object of the host's document model. Adapters are built anew on each read, so two objects are
  /// compared by Id, never by reference.
  /// </summary>
  public interface IDomObject : INotifyPropertyChanged
  {
    /// <summary>
    /// Identity key of the wrapped host object.
    /// </summary>
    string Id { get; }

    IRoot Root { get; }
  }
}
