using System;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Event arguments to inform Debug View of new SRecord data.
	/// </summary>
	public class DebugSRecordDataContainerEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The SRecord data container argument
		/// </summary>
		private readonly ISRecordDataContainer m_srecDataContainer;

		#endregion
		#region Constructors

		/// <summary>
		/// Create an new Debug SRecord Data Container Event Args instance.
		/// </summary>
		/// <param name="_srecDataContainer"> The provided SRecord data container. </param>
		public DebugSRecordDataContainerEventArgs(ISRecordDataContainer _srecDataContainer)
		{
			m_srecDataContainer = _srecDataContainer;
		}
		
		#endregion
		#region Properties

		/// <summary>
		/// Gets the argument containing provided the SRecord data container.
		/// </summary>
		public ISRecordDataContainer SrecDataContainer
		{
			get { return m_srecDataContainer; }
		}
		
		#endregion
	}
}
