/*
 * Carries which CheckDevicesWideViewAction was executed. The parameterless constructor defaults
 * the action to CheckDevicesLater.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class CheckDevicesWideViewActionExecutedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Only the constructors assign this field, so the action stays fixed for the lifetime of
		/// the args.
		/// </summary>
		private CheckDevicesWideViewAction m_eAction;

		#endregion

		#region Constructors

		public CheckDevicesWideViewActionExecutedEventArgs() : this(CheckDevicesWideViewAction.CheckDevicesLater)
		{
		}

		public CheckDevicesWideViewActionExecutedEventArgs(CheckDevicesWideViewAction _eAction)
		{
			m_eAction = _eAction;
		}

		#endregion

		#region Properties

		public CheckDevicesWideViewAction Action
		{
			get { return m_eAction; }
		}
		
		#endregion
	}
}
