/*
 * Carries the download priority just selected as an EnumDownloadPriority. It has no parameterless
 * constructor, so every instance names a priority.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class SelectedDLPriorityChangedEventArgs : EventArgs
	{
		#region Fields

		private readonly EnumDownloadPriority m_eDownloadPriority;

		#endregion

		#region Constructors

		public SelectedDLPriorityChangedEventArgs(EnumDownloadPriority _eDownloadPriority)
		{
			m_eDownloadPriority = _eDownloadPriority;
		}

		#endregion

		#region Properties

		public EnumDownloadPriority DLPriority
		{
			get { return m_eDownloadPriority; }
		}

		#endregion
	}
}
