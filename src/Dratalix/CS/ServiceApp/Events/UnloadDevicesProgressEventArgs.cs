/*
 * Reports progress of unloading devices: the overall and completed counts, the current device,
 * whether the unload is full, and whether it happens during ETS commissioning.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class UnloadDevicesProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly int m_nOverallDevices;
		private readonly int m_nCompletedDevices;
		private readonly ICSDevice m_csDevice;
		private readonly bool m_fFullUnload;
		private readonly bool m_fEtsCommissioning;

		#endregion

		#region Constructors

		/// <summary>
		/// Both flags default to false, so a caller passing only counts and device gets a partial,
		/// non-commissioning report. The counts are not checked against each other.
		/// </summary>
		public UnloadDevicesProgressEventArgs(int _nOverallDevices, int _nCompletedDevices, ICSDevice _csDevice, bool _fFullUnload = false, bool _fEtsCommissioning = false)
		{
			m_nOverallDevices = _nOverallDevices;
			m_nCompletedDevices = _nCompletedDevices;
			m_csDevice = _csDevice;
			m_fFullUnload = _fFullUnload;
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
		public bool FullUnload
		{
			get { return m_fFullUnload; }
		}
		public bool EtsCommissioning
		{
			get { return m_fEtsCommissioning; }
		}
		
		#endregion
	}
}
