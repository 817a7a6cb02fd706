/*
 * Background worker that determines S-record download data for devices, from a chosen or the
 * latest firmware version and an IUpdateDataManager.
 */
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IDetermineSRecordDataForDownloadWorker : IBackgroundWorker, ICanFireDebugMsgEvent
	{
		void DoDetermineSRecordDataForDownload(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, IUpdateDataManager _updateDataManager);
	}
}
