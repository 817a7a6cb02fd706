/*
 * Background worker for one cloud update run, given a local folder, a remote folder URI, a file
 * list name and optional proxy host and port.
 */
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	public interface ICloudUpdateWorker : IBackgroundWorker, ICanFireDebugMsgEvent
	{
		void DoCloudUpdate(string _sLocalUpdateFolder, string _sUriRemoteUpdateFolder, string _sFileListName,
			bool _fUseProxy, string _sProxyHost, int _nProxyPort);
	}
}
