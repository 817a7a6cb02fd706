/*
 * Declares a data store contract that adds lookup and bulk deletion by name or regular-expression
 * pattern to the persister and item-existence contracts.
 */
using Dratalix.CS.ServiceApp.Data.Persister;

namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Interface IDataManager
	/// </summary>
	public interface IDataManager : IDataPersister, IItemExistence
	{
		#region Functions

		void				DeleteDataEntriesByRegExPattern( string _sRegExPattern );
		bool				ExistsDataEntryByName( string _sName );
		bool				ExistsDataEntryByRegExPattern( string _sRegExPattern );

		#endregion
	}
}
