/*
 * Wraps a CSProgressInfoDuo for download progress, with an optional device and a flag marking ETS
 * commissioning.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class DLProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly CSProgressInfoDuo m_ProgressInfoDuo;
		private readonly ICSDevice m_csDevice;
		private readonly bool m_fEtsCommissioning;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Used for progress not tied to a device: Device is null and EtsCommissioning is false.
		/// </summary>
		public DLProgressEventArgs(CSProgressInfoDuo _progressInfoDuo) : this(_progressInfoDuo, null, false)
		{
		}

		/// <summary>
		/// The flag defaults to false, so a caller that passes only the info and the device gets a
		/// non-commissioning report.
		/// </summary>
		public DLProgressEventArgs(CSProgressInfoDuo _progressInfoDuo, ICSDevice _csDevice, bool _fEtsCommissioning = false)
		{
			m_ProgressInfoDuo = _progressInfoDuo;
			m_csDevice = _csDevice;
			m_fEtsCommissioning = _fEtsCommissioning;
		}

		#endregion // Constructors

		#region Properties

		public CSProgressInfoDuo ProgressInfoDuo
		{
			get { return m_ProgressInfoDuo; }
		}
		public ICSDevice Device
		{
			get { return m_csDevice; }
		}
		public bool EtsCommissioning
		{
			get { return m_fEtsCommissioning; }
		}
		
		#endregion // Properties
	}
}
