/*
 * Carries the newly selected firmware version as a nullable ushort. The parameterless constructor
 * passes null, so FWVersion may have no value.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class SelectedFWVersionChangedEventArgs : EventArgs
	{
		#region Fields

		private readonly ushort? m_wnFWVersion;

		#endregion

		#region Constructors

		public SelectedFWVersionChangedEventArgs() : this(null)
		{
		}

		public SelectedFWVersionChangedEventArgs(ushort? _wnFWVersion)
		{
			m_wnFWVersion = _wnFWVersion;
		}

		#endregion

		#region Properties

		public ushort? FWVersion
		{
			get { return m_wnFWVersion; }
		}

		#endregion
	}
}
