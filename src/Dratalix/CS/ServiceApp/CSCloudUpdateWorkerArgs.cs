/*
 * Holds the settings for one cloud update run; CSCloudUpdateWorker.DoCloudUpdate builds it and
 * OnDoWork reads it through DoWorkEventArgs.Argument, and the values are stored without any check.
 */
namespace Dratalix.CS.ServiceApp
{
	#region Class CSCloudUpdateWorkerArgs
	public class CSCloudUpdateWorkerArgs
	{
		#region Private declarations

		private string					m_sLocalUpdateFolder		;
		private string					m_sUriRemoteUpdateFolder	;
		private string					m_sFileListName				;

		private bool					m_fUseProxy					;
		private string					m_sProxyHost				;
		private int						m_nProxyPort				;

		#endregion

		#region Properties

		public string LocalUpdateFolder
		{
			get { return m_sLocalUpdateFolder; }
		}

		public string UriRemoteUpdateFolder
		{
			get { return m_sUriRemoteUpdateFolder; }
		}

		public string FileListName
		{
			get { return m_sFileListName; }
		}

		public  bool UseProxy
		{
			get { return m_fUseProxy; }
		}

		public string ProxyHost
		{
			get { return m_sProxyHost; }
		}

		public int ProxyPort
		{
			get { return m_nProxyPort; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Defaults are empty strings, UseProxy false and port 0.
		/// </summary>
		public CSCloudUpdateWorkerArgs()
			: this(string.Empty, string.Empty, string.Empty,
				   false, string.Empty, 0)
		{
		}

		/// <summary>
		/// Stores every value as given, nulls included. The proxy host and port are used only when
		/// UseProxy is set and the first two file-list attempts fail.
		/// </summary>
		public CSCloudUpdateWorkerArgs(string _sLocalUpdateFolder, string _sUriRemoteUpdateFolder, string _sFileListName,
		                               bool _fUseProxy, string _sProxyHost, int _nProxyPort)
		{
			this.m_sLocalUpdateFolder		= _sLocalUpdateFolder;
			this.m_sUriRemoteUpdateFolder	= _sUriRemoteUpdateFolder;
			this.m_sFileListName			= _sFileListName;

			this.m_fUseProxy				= _fUseProxy;
			this.m_sProxyHost				= _sProxyHost;
			this.m_nProxyPort				= _nProxyPort;
		}
		#endregion
	}
	#endregion
}
