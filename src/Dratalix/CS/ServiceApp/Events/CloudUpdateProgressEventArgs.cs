/*
 * Carries a cloud update progress snapshot: the overall and processed amounts plus the current
 * CSECloudUpdateState, all set once in the constructor.
 */
using System;

namespace Dratalix.CS.ServiceApp.Events
{
	public class CloudUpdateProgressEventArgs : EventArgs
	{
		#region Fields

		private int m_nOverallData;
		private int m_nProcessedData;
		private CSECloudUpdateState m_eCloudUpdateState;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Nothing ties the two amounts together. ProcessedData may exceed OverallData, and
		/// OverallData may be zero, so a handler computing a ratio must guard the divisor.
		/// </summary>
		public CloudUpdateProgressEventArgs(int _nOverallData, int _nProcessedData, CSECloudUpdateState _eCloudUpdateState)
		{
			m_nOverallData = _nOverallData;
			m_nProcessedData = _nProcessedData;
			m_eCloudUpdateState = _eCloudUpdateState;
		}

		#endregion

		#region Properties

		public int OverallData
		{
			get { return m_nOverallData; }
		}
		public int ProcessedData
		{
			get { return m_nProcessedData; }
		}
		public CSECloudUpdateState CloudUpdateState
		{
			get { return m_eCloudUpdateState; }
		}
		
		#endregion Properties
	}
}
