/*
 * Carries the device to unload and whether the unload is full.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class UnloadDeviceRequestedEventArgs : EventArgs
	{
		#region Fields

		private readonly ICSDevice m_csDevice;
		private readonly bool m_fFullUnload;

		#endregion

		#region Constructors

		/// <summary>
		/// The defaults give a null device and a partial unload, so handlers must check Device
		/// before use.
		/// </summary>
		public UnloadDeviceRequestedEventArgs() : this(null, false)
		{
		}

		public UnloadDeviceRequestedEventArgs(ICSDevice _csDevice, bool _fFullUnload)
		{
			m_csDevice = _csDevice;
			m_fFullUnload = _fFullUnload;
		}

		#endregion

		#region Properties

		public ICSDevice Device
		{
			get { return m_csDevice; }
		}
		public bool FullUnload
		{
			get { return m_fFullUnload; }
		}
		
		#endregion
	}
}
