using System;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Snapshot of device counts while devices are loaded from the ETS project. Values are stored
	/// as given, so the sums in the field comments are not checked.
	/// </summary>
	public class LoadDevicesFromEtsProjectProgressEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The TotalNumberOfDevices is the total number of devices == this.NumberOfDevices + this.NumberOfSkippedDevices
		/// </summary>
		private int m_nNumberOfTotalDevices;

		/// <summary>
		/// The NumberOfProcessedDevices is the total number of devices already processed == TotalNumberOfDevices - this.NumberOfSkippedDevices(Currently not used)
		/// </summary>
		private int m_nNumberOfProcessedDevices;

		/// <summary>
		/// The NumberOfSkippedDevices is the number of devices that have been left unconsidered e.g. due to a missing ETS product instance value.
		/// </summary>
		private int m_nNumberOfSkippedDevices;

		/// <summary>
		/// The NumberOfDevices is the number of devices that are actually added to the CS device list.
		/// </summary>
		private int m_nNumberOfDevices;

		#endregion Fields

		#region Constructors

		public LoadDevicesFromEtsProjectProgressEventArgs(int _nNumberOfTotalDevices, int _nNumberOfProcessedDevices, int _nNumberOfSkippedDevices, int _nNumberOfDevices)
		{
			m_nNumberOfTotalDevices = _nNumberOfTotalDevices;
			m_nNumberOfProcessedDevices = _nNumberOfProcessedDevices;
			m_nNumberOfSkippedDevices = _nNumberOfSkippedDevices;
			m_nNumberOfDevices = _nNumberOfDevices;
		}
		
		#endregion

		#region Properties

		public int NumberOfTotalDevices
		{
			get { return m_nNumberOfTotalDevices; }
		}
		public int NumberOfProcessedDevices
		{
			get { return m_nNumberOfProcessedDevices; }
		}
		public int NumberOfSkippedDevices
		{
			get { return m_nNumberOfSkippedDevices; }
		}
		public int NumberOfDevices
		{
			get { return m_nNumberOfDevices; }
		}

		#endregion Properties
	}
}
