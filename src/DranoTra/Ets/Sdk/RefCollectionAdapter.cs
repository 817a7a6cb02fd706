/*
 * Wraps an SDK RefCollection, taking count and enumeration from the collection base adapter and
 * offering a typed RawObject for direct SDK access.
 */
namespace DranoTra.Ets.Sdk
{
  using System.Collections.Specialized;

  public class RefCollectionAdapter :
    DomCollectionBaseAdapter, IRefCollection, INotifyCollectionChanged
  {
    #region Events

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    #endregion Events

    #region Constructor

    public RefCollectionAdapter(global::Knx.Ets.Sdk.RefCollection _refCollection)
      : base(_refCollection)
    {
      this.m_refCollection = _refCollection;
    }

    #endregion
    #region Member Functions

    public global::Knx.Ets.Sdk.RefCollection RawObject
    {
      get { return this.m_refCollection; }
    }

    #endregion Member Functions

    #region Member Variables

    /// <summary>
    /// The same object the base adapter stores, typed here as RefCollection.
    /// </summary>
    private readonly global::Knx.Ets.Sdk.RefCollection m_refCollection;

    #endregion
  }
}
