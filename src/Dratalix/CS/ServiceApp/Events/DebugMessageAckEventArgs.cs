using System;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Event arguments to inform Debug View from ACK functions of received messages.
	/// </summary>
	public class DebugMessageAckEventArgs : EventArgs
	{
		#region Fields
		
		/// <summary>
		/// The Debug Message Type argument
		/// </summary>
		private readonly string m_sType;

		/// <summary>
		/// The Debug Message Name argument
		/// </summary>
		private readonly string m_sName;

		/// <summary>
		/// The Debug Message Ack Function Counter argument
		/// </summary>
		private readonly uint m_nAckFunctionCounter;

		/// <summary>
		/// The Debug Message Ack Function Result OK argument
		/// </summary>
		private readonly bool m_fOK;

		#endregion
		#region Constructors

		/// <summary>
		/// Create an new Debug Ack Event Args instance.
		/// </summary>
		/// <param name="_sType"> The Debug Message Type. </param>
		/// <param name="_sName"> The Debug Message Name. </param>
		/// <param name="_nAckFunctionCounter"> The Debug Message Ack Function Counter. </param>
		/// <param name="_fOK"> The Debug Message Ack Function Result OK. </param>
		public DebugMessageAckEventArgs(string _sType, string _sName, uint _nAckFunctionCounter, bool _fOK)
		{
			m_sType = _sType;
			m_sName = _sName;
			m_nAckFunctionCounter = _nAckFunctionCounter;
			m_fOK = _fOK;
		}
		
		#endregion
		#region Properties

		/// <summary>
		/// Gets the Debug Message Type argument.
		/// </summary>
		public string Type
		{
			get { return m_sType; }
		}

		/// <summary>
		/// Gets the Debug Message Name argument.
		/// </summary>
		public string Name
		{
			get { return m_sName; }
		}

		/// <summary>
		/// Gets the Debug Message Ack Function Counter argument.
		/// </summary>
		public uint AckFunctionCounter
		{
			get { return m_nAckFunctionCounter; }
		}

		/// <summary>
		/// Gets the Debug Message Ack Function Result OK argument.
		/// </summary>
		public bool OK
		{
			get { return m_fOK; }
		}

		#endregion
	}
}
