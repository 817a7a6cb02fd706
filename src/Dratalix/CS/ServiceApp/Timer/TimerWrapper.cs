using System;
using System.Windows.Threading;

using Dratalix.CS.Base.Pattern;

namespace Dratalix.CS.ServiceApp.Timer
{
	using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

	/// <summary>
	/// Ticks are raised on the dispatcher thread that created the timer, so Elapsed handlers run
	/// there too.
	/// </summary>
	public class TimerWrapper : DisposableBase, IGenericTimer
	{
		#region Fields

		private readonly DispatcherTimer m_timer;
		/// <summary>
		/// One tick (100 ns), the interval used by the parameterless constructor.
		/// </summary>
		private readonly static TimeSpan tsMIN_INETRVAL = new TimeSpan(1);

		#endregion

		#region Events

		public event EventHandler<TimerElapsedEventArgs> Elapsed;

		#endregion

		#region Constructors

		public TimerWrapper():
			this(tsMIN_INETRVAL)
		{

		}

		public TimerWrapper(TimeSpan _tsInterval)
		{
			// 2017/09/18 Timers.Timer Wrapper function retrieves an StackOverFlow Exception.
			m_timer = new DispatcherTimer();
			// The timer is created stopped; nothing ticks until StartTimer is called.
			m_timer.IsEnabled = false;
			m_timer.Interval = _tsInterval;
			m_timer.Tick += OnTimerElapsed;
		}

		#endregion

		#region Functions

		protected override void Dispose(bool _fDisposing)
		{
			// Check to see if Dispose has already been called.
			if (Disposed)
			{
				return;
			}

			// If disposing equals true, dispose all managed 
			// and unmanaged resources.
			if (_fDisposing)
			{
                // Dispose managed resources.

				if (m_timer != null)
				{
					// The timer is stopped and its Tick handler detached.
					m_timer.Stop();
					m_timer.Tick -= OnTimerElapsed;
				}
			}

			base.Dispose(_fDisposing);
		}

		private void OnTimerElapsed(object sender, EventArgs e)
		{
			if (Elapsed != null)
			{
				// Each tick carries the current time rather than the dispatcher's tick time.
				Elapsed(this, new TimerElapsedEventArgs());
			}
		}

		public bool IsStarted()
		{
			return m_timer.IsEnabled;
		}

		/// <summary>
		/// Fires Elapsed directly with a caller-chosen time, whether or not the timer is running. The
		/// sender is null, which marks the call as a manual raise.
		/// </summary>
		public void Raise(DateTime _dtSignalTime)
		{
			Elapsed?.Invoke(null, new TimerElapsedEventArgs(_dtSignalTime));
		}

		public void StartTimer()
		{
			m_timer.Start();
		}

		public void StopTimer()
		{
			m_timer.Stop();
		}

		#region Properties

		/// <summary>
		/// Gets or sets the interval, in milliseconds, before the Timer raises the Elapsed event. 
		/// </summary>
		/// <value>The Elapsed event interval.</value>
		public double IntervalInMilliseconds
		{
			get { return m_timer.Interval.TotalMilliseconds; }
			// Setting a negative value makes DispatcherTimer throw.
			set { m_timer.Interval = TimeSpan.FromMilliseconds(value); }
		}

		#endregion // Properties

		#endregion // Functions
	}
}
