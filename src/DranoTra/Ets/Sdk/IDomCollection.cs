namespace DranoTra.Ets.Sdk
{
  using System.Collections.Specialized;

  /// <summary>
  /// Collection whose CollectionChanged handlers are attached to the host collection itself.
  /// </summary>
  public interface IDomCollection : IDomCollectionBase, INotifyCollectionChanged
  {
    void FirstCollectionChangedSubscriberRegistered();

    void LastCollectionChangedSubscriberUnregistered();
  }
}
