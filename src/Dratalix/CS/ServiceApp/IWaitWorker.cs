/*
 * Declares a disposable background worker that waits a given number of seconds and passes a caller
 * object through.
 */
using System;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IWaitWorker
	/// </summary>
	public interface IWaitWorker : IBackgroundWorker, IDisposable, ICanFireDebugMsgEvent
	{
		#region Functions

		void	DoWait( int _nTimeToWaitInSeconds, object _objPassThrough );

		#endregion
	}
}
