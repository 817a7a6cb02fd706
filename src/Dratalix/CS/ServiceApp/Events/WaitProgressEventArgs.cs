/*
 * Carries how many seconds remain in a wait, fixed at construction. The value is not checked, so
 * zero or negative values pass through unchanged.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class WaitProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly int m_nRemainingTimeToWaitInSeconds;

		#endregion

		#region Constructors

		public WaitProgressEventArgs(int _nRemainingTimeToWaitInSeconds)
		{
			m_nRemainingTimeToWaitInSeconds = _nRemainingTimeToWaitInSeconds;
		}

		#endregion

		#region Properties

		public int RemainingTimeToWaitInSeconds
		{
			get { return m_nRemainingTimeToWaitInSeconds; }
		}
		
		#endregion
	}
}
