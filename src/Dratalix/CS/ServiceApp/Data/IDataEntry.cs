namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Interface IDataEntry
	/// </summary>
	public interface IDataEntry
	{
		/// <summary>
		/// Name under which the entry is stored and looked up by the persister.
		/// </summary>
		string								Name { get; }
		byte[]								Data { get; }
	}
}
