/*
 * Wraps an SDK DomCollectionBase so its count and elements are reached through the
 * IDomCollectionBase interface.
 */
using System.Collections.Generic;

namespace DranoTra.Ets.Sdk
{
	public class DomCollectionBaseAdapter : DomObjectAdapter, IDomCollectionBase
	{
    #region Constructor

    public DomCollectionBaseAdapter(global::Knx.Ets.Sdk.DomCollectionBase _domCollectionBase)
      : base(_domCollectionBase)
    {
      this.m_domCollectionBase = _domCollectionBase;
    }

    #endregion
    #region Member Functions

    public global::Knx.Ets.Sdk.DomCollectionBase RawObject
    {
      get { return this.m_domCollectionBase; }
    }

    public int Count
		{
			get { return this.m_domCollectionBase.Count; }
		}

		/// <summary>
		/// Wraps each element in a new DomObjectAdapter as it is reached, so every enumeration
		/// yields new instances of the base adapter type.
		/// </summary>
		public IEnumerator<IDomObject> GetEnumerator()
		{
			var enumerator = this.m_domCollectionBase.GetEnumerator();

			while (enumerator.MoveNext())
			{
				yield return new DomObjectAdapter(enumerator.Current);
			}
		}

		/// <summary>
		/// The non-generic path returns the SDK enumerator unchanged, so its items are raw SDK
		/// objects, not adapters.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.m_domCollectionBase.GetEnumerator();
		}

    #endregion Member Functions

    #region Member Variables

    private global::Knx.Ets.Sdk.DomCollectionBase m_domCollectionBase;

    #endregion
  }
}
