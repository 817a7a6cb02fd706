namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Named data block as it is stored by a data persister.
	/// </summary>
	public class DataEntry : IDataEntry
	{
		#region Members

		private readonly string				m_sName;
		private readonly byte[]				m_baData;

		#endregion

		#region Properties

		/// <summary>
		/// Name under which the entry is stored and looked up by the persister.
		/// </summary>
		public string						Name { get { return m_sName; } }

		/// <summary>
		/// The stored bytes; the array is kept as given, not copied.
		/// </summary>
		public byte[]						Data { get { return m_baData; } }

		#endregion

		#region Constructors

		public DataEntry( string _sName, byte[] _baData )
		{
			m_sName								= _sName;
			m_baData							= _baData;
		}

		#endregion
	}
}
