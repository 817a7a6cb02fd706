namespace DranoTra.Ets.Sdk
{
  using System.Collections;

  /// <summary>
  /// Collection of host objects. Only the non-generic IEnumerable is extended, so each typed
  /// collection interface adds exactly one IEnumerable&lt;T&gt; and foreach binds to it.
  /// </summary>
  public interface IDomCollectionBase : IDomObject, IEnumerable
  {
    int Count { get; }
  }
}
