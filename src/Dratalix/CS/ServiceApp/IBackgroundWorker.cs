/*
 * Contract for a cancellable background job: it starts with an argument, reports percent progress,
 * and raises completion and progress events; helper methods combine cancelling with restarting,
 * either unconditionally or only when IsBusy.
 */
using System;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
	public interface IBackgroundWorker : IDisposable
	{
		event EventHandler<RunWorkerCompletedEventArgs> CompleteEvent;
		event EventHandler<ProgressChangedEventArgs> ProgressChangedEvent;

		bool CancellationPending { get; }
		bool IsBusy { get; }

		void DoCancel();
		void DoCancelAndRunWorkerAsync(object _oArgument);
		void DoCancelIfIsBusy();
		void ReportProgress(int _nPercentProgress, object _oUserState = null);
		void RunWorkerAsync(object _oArgument);
		void RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(object _oArgument);
	}
}
