/*
 * Declares name-keyed storage of data entries: read, delete, and write with an overwrite flag that
 * defaults to true.
 */
namespace Dratalix.CS.ServiceApp.Data.Persister
{
	/// <summary>
	/// IDataPersister
	/// </summary>
	public interface IDataPersister
	{
		bool			DeleteDataEntry( string _sName );
		IDataEntry		ReadDataEntry( string _sName );
		bool			WriteDataEntry( IDataEntry _dataEntry, bool _fOverwriteExisting = true );
	}
}
