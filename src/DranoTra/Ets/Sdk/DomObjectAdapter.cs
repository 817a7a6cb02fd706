/*
 * Wraps an SDK DomObject behind IDomObject, passing the id through and wrapping the root in its
 * own adapter.
 */
using System.ComponentModel;

namespace DranoTra.Ets.Sdk
{
	public class DomObjectAdapter : IDomObject
	{
    #region Constructor

    public DomObjectAdapter(global::Knx.Ets.Sdk.DomObject _domObject)
    {
			this.m_domObject = _domObject;
    }

    #endregion Constructor

    #region Member Functions

    public global::Knx.Ets.Sdk.DomObject RawObject
    {
      get { return this.m_domObject; }
    }

    public string Id
    {
      get { return this.m_domObject.Id; }
    }

    public IRoot Root
    {
			// A new RootAdapter is created on every read, so two reads do not return the same
			// instance.
			get { return new RootAdapter(this.m_domObject.Root); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

    #endregion Member Functions

    #region Member Variables

    private global::Knx.Ets.Sdk.DomObject m_domObject;

    #endregion
  }
}
