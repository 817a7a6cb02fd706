/*
 * Wraps an SDK DomCollection behind IDomCollection and adds change notification to the count and
 * enumeration of the base adapter.
 */
using System;
using System.Collections.Specialized;

namespace DranoTra.Ets.Sdk
{
  public class DomCollectionAdapter : DomCollectionBaseAdapter, IDomCollection
  {
    public DomCollectionAdapter(global::Knx.Ets.Sdk.DomCollection _domCollection)
      : base(_domCollection)
    {
      m_domCollection = _domCollection;
    }

    /// <summary>
    /// Handlers are attached to and detached from the wrapped SDK collection directly, so this
    /// adapter keeps no subscriber list of its own.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      add
      {
        m_domCollection.CollectionChanged += value;
      }
      remove
      {
        m_domCollection.CollectionChanged -= value;
      }
    }

    public void FirstCollectionChangedSubscriberRegistered()
    {
      throw new NotImplementedException("FirstCollectionChangedSubscriberRegistered");
    }

    public void LastCollectionChangedSubscriberUnregistered()
    {
      throw new NotImplementedException("LastCollectionChangedSubscriberUnregistered");
    }

    private global::Knx.Ets.Sdk.DomCollection m_domCollection;
  }
}
