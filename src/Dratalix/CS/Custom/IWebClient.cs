using System;
using System.Net;

namespace Dratalix.CS.Custom
{
 /// <summary>
 /// The <see cref="IWebClient"/>.
 /// </summary>
	public interface IWebClient : IDisposable
	{
		/// <summary>
		/// Proxy is set before the download so update files can be fetched through it.
		/// </summary>
		IWebProxy Proxy { get; set; }

		void DownloadFile(Uri _uriAddress, string _sFileName);
	}
}
