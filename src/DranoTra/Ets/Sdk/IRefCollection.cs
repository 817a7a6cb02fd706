namespace DranoTra.Ets.Sdk
{
  using System.Collections.Specialized;

  /// <summary>
  /// Collection holding references to objects owned by another collection.
  /// </summary>
  public interface IRefCollection : IDomCollectionBase, INotifyCollectionChanged
  {
  }
}
