/*
 * Carries the time a timer signalled. The parameterless constructor stamps local DateTime.Now at
 * the moment the args are created.
 */
using System;

namespace Dratalix.CS.ServiceApp.Timer
{
	public class TimerElapsedEventArgs : EventArgs
	{
		#region Properties

		public DateTime SignalTime { get; private set; }

		#endregion

		#region Constructors

		public TimerElapsedEventArgs() : this(DateTime.Now) { }

		public TimerElapsedEventArgs(DateTime _dtSignalTime)
		{
			SignalTime = _dtSignalTime;
		}

		#endregion
	}
}
