/*
 * Declares a disposable timer with a millisecond interval, start and stop calls, and an Elapsed
 * event. Raise takes the signal time explicitly.
 */
using System;

namespace Dratalix.CS.ServiceApp.Timer
{
	/// <summary>
	/// Interface IGenericTimer
	/// </summary>
	public interface IGenericTimer : IDisposable
	{
		double IntervalInMilliseconds { get; set; }
		event System.EventHandler<TimerElapsedEventArgs> Elapsed;
		bool IsStarted();
		void Raise(DateTime _dtSignalTime);
		void StartTimer();
		void StopTimer();
	}
}
