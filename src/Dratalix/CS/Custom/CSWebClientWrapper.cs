using System.Net;

namespace Dratalix.CS.Custom
{
	/// <summary>
	/// <see cref="WebClient"/> behind <see cref="IWebClient"/>: Proxy, DownloadFile and Dispose are
	/// those of the web client, so a failed download throws its <see cref="WebException"/>.
	/// </summary>
	public class CSWebClientWrapper : WebClient, IWebClient
	{
		public CSWebClientWrapper()
		{
		}
	}
}
