using System;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Remaining wait time in whole seconds.
	/// </summary>
	public class WaitProgressEventArgs : EventArgs
	{
		#region Fields

		private readonly int m_nRemainingTimeToWaitInSeconds;

		#endregion

		#region Constructors

		/// <summary>
		/// The parameter name differs, but the value is stored as the remaining wait time.
		/// </summary>
		public WaitProgressEventArgs(int _nRemainingActivationDurationInSeconds)
		{
			m_nRemainingTimeToWaitInSeconds = _nRemainingActivationDurationInSeconds;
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
