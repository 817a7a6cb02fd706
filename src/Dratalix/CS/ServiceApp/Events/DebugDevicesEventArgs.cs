using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Event arguments to update current devices list on page actions (select, refresh, clear devices).
	/// </summary>
	public class DebugDevicesEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The argument containing provided list of CSMode devices
		/// </summary>
		private readonly List<ICSDevice> m_liDevices;
		
		#endregion
		#region Constructors

		/// <summary>
		/// Create an new Debug Devices Event Args instance.
		/// </summary>
		/// <param name="_liDevices"> The provided list of Debug Devices. </param>
		public DebugDevicesEventArgs(List<ICSDevice> _liDevices)
		{
			m_liDevices = _liDevices;
		}
		
		#endregion
		#region Properties

		/// <summary>
		/// Gets the argument containing provided list of Debug Devices.
		/// </summary>
		public List<ICSDevice> Devices
		{
			get { return m_liDevices; }
		}
		
		#endregion
	}
}
