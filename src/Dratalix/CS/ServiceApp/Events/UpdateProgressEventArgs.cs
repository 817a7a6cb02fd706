/*
 * Reports progress of updating devices: the overall and completed counts, the current device, and
 * whether the update runs during ETS commissioning.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class UpdateProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly int m_nOverallDevices;
		private readonly int m_nCompletedDevices;
		private readonly ICSDevice m_csDevice;
		private readonly bool m_fEtsCommissioning;

		#endregion

		#region Constructors

		/// <summary>
		/// The commissioning flag defaults to false. Nothing checks that the completed count stays
		/// within the overall count.
		/// </summary>
		public UpdateProgressEventArgs(int _nOverallDevices, int _nCompletedDevices, ICSDevice _csDevice, bool _fEtsCommissioning = false)
		{
			m_nOverallDevices = _nOverallDevices;
			m_nCompletedDevices = _nCompletedDevices;
			m_csDevice = _csDevice;
			m_fEtsCommissioning = _fEtsCommissioning;
		}

		#endregion

		#region Properties

		public int OverallDevices
		{
			get { return m_nOverallDevices; }
		}
		public int CompletedDevices
		{
			get { return m_nCompletedDevices; }
		}
		public ICSDevice Device
		{
			get { return m_csDevice; }
		}
		public bool EtsCommissioning
		{
			get { return m_fEtsCommissioning; }
		}

		#endregion
	}
}
