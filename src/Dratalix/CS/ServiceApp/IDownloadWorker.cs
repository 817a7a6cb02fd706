/*
 * Background worker that runs a download from one CSDownloadWorkerArgs bundle.
 */
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	public interface IDownloadWorker : IBackgroundWorker, ISRecordDataContainerMinimal
	{
		void DoDownload(CSDownloadWorkerArgs _args);
	}
}
