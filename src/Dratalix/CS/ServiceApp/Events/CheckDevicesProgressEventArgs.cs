/*
 * Reports progress while devices are checked: the overall and completed counts, the device just
 * handled, and a string-keyed dictionary of failed devices.
 */
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp.Events
{
	public class CheckDevicesProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly int m_nNumberOfOverallDevices;
		private readonly int m_nNumberOfCompletedDevices;
		private readonly ICSDevice m_Device;
		/// <summary>
		/// This field is not readonly, unlike the others, but only the constructor assigns it.
		/// </summary>
		private Dictionary<string, ICSDevice> m_dicFailedDevices;

		#endregion

		#region Constructors

		public CheckDevicesProgressEventArgs(int _nNumberOfOverallDevices, int _nNumberOfCompletedDevices, ICSDevice _device, ref Dictionary<string, ICSDevice> _dicFailedDevices)
		{
			m_nNumberOfOverallDevices = _nNumberOfOverallDevices;
			m_nNumberOfCompletedDevices = _nNumberOfCompletedDevices;
			m_Device = _device;
			// The constructor stores the caller's dictionary reference rather than a copy.
			// FailedDevices therefore reflects later changes by the caller, and edits made by
			// handlers reach the caller's dictionary.
			m_dicFailedDevices = _dicFailedDevices;
		}

		#endregion

		#region Properties

		public int NumberOfOverallDevices
		{
			get { return m_nNumberOfOverallDevices; }
		}

		public int NumberOfCompletedDevices
		{
			get { return m_nNumberOfCompletedDevices; }
		}

		public ICSDevice Device
		{
			get { return m_Device; }
		}

		public Dictionary<string, ICSDevice> FailedDevices
		{
			get { return m_dicFailedDevices; }
		}

		#endregion
	}
}
