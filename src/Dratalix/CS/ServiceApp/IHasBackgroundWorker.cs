/*
 * Owner of a background worker that can report busy and cancel it.
 */
using System;

namespace Dratalix.CS.ServiceApp
{
	public interface IHasBackgroundWorker : IDisposable
	{
		bool IsWorkerBusy { get; }

		void DoCancelWorker();
		void DoCancelWorkerIfIsBusy();
	}
}
