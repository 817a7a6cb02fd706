/*
 * Carries the device whose state check is requested. The parameterless constructor leaves Device
 * null, so handlers must allow for a null device.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class CheckDeviceStateRequestedEventArgs : EventArgs
	{
		#region Fields

		private readonly ICSDevice m_csDevice;

		#endregion

		#region Constructors

		public CheckDeviceStateRequestedEventArgs() : this(null)
		{
		}

		public CheckDeviceStateRequestedEventArgs(ICSDevice _csDevice)
		{
			m_csDevice = _csDevice;
		}

		#endregion

		#region Properties

		public ICSDevice Device
		{
			get { return m_csDevice; }
		}

		#endregion
	}
}
