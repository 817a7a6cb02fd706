/*
 * Runs cloud updates: InitCloudUpdate receives the remote folder URI, file list name and local
 * folder, while DoCloudUpdate takes no arguments. Progress and completion arrive through events,
 * and the state and the last update time can be read and reset.
 */
using Dratalix.CS.ServiceApp.Events;
using System;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
	public interface ICloudUpdateManager : IHasBackgroundWorker, ICanFireDebugMsgEvent
	{
		event EventHandler<RunWorkerCompletedEventArgs> CloudUpdateCompleteEvent;
		event EventHandler<ProgressChangedEventArgs> CloudUpdateProgressChangedEvent;

		CSECloudUpdateState CloudUpdateState { get; }
		DateTime? LastCloudUpdate { get; }
		void InitCloudUpdate(string _sUriRemoteUpdateFolder, string _sFileListName, string _sLocalUpdateFolder);
		void DoCloudUpdate();
		void ResetDateTimeOfLastCloudUpdate();
		void ResetCloudUpdateState();
	}
}
