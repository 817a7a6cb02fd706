/*
 * Runs one cloud update on a background worker. It downloads a file list from a remote folder and
 * fetches each listed file that is not already in the local folder. It then passes every local
 * .zip container to IUpdateFileManager.GenerateUpdateData. OnDoWork is the DoWork handler
 * registered by the constructor, and DoCloudUpdate packs its arguments into
 * CSCloudUpdateWorkerArgs and starts the run through the base class. The file list is tried first
 * with the client as created, then through the system default proxy, then through the configured
 * proxy, and the client that succeeds is reused for the file downloads. The outcome returns in
 * DoWorkEventArgs.Result as a CSCloudUpdateWorkerResult, and progress is reported per file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;
using Dratalix.CS.Custom;
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	#region Class CSCloudUpdateWorker
	public class CSCloudUpdateWorker : BackgroundWorkerBase, ICloudUpdateWorker, ICanFireDebugMsgEvent
	{
		#region Constants declaration

		private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER	= "Cloud update was canceled by user";

		/// <summary>
		/// Only files that match this pattern in the local folder are processed as update
		/// containers.
		/// </summary>
		private const string sFILTER_UPDATE_CONTAINER_FILE			= "*.zip";

		/// <summary>
		/// Used by GetCloudUpdateStateString to render an enum value as its name followed by its
		/// number in parentheses.
		/// </summary>
		private const string sFORMAT_ENUM_VALUE						= "{0} ({1})";

		#endregion

		#region Private declarations

		private ILogger m_log;
		private IUpdateFileManager m_updateFileManager;

		#endregion

		#region Events

		public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;

		#endregion

		#region Constructor

		#region Constructor CSCloudUpdateWorker(...)

		public CSCloudUpdateWorker(ILogger _log, IUpdateFileManager _updateFileManager)
		{
			m_log = _log;
			m_updateFileManager = _updateFileManager;

			InitWorker();
		}

		#endregion

		#region Method Dispose(bool) [hidden]

		protected override void Dispose(bool _fDisposing)
		{
			if (!Disposed)
			{
				if (_fDisposing)
				{
					// Removes the handler that InitWorker added; a new delegate for the same
					// method and target matches the registered one.
					UnregisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
				}
				base.Dispose(_fDisposing);
			}
		}

		#endregion

		#endregion

		#region Methods

		#region Method InitWorker() (hidden)

		private void InitWorker()
		{
			RegisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
		}

		#endregion

		public void DoCloudUpdate(string _sLocalUpdateFolder, string _sUriRemoteUpdateFolder, string _sFileListName,
									bool _fUseProxy, string _sProxyHost, int _nProxyPort)
		{
			CSCloudUpdateWorkerArgs args = new CSCloudUpdateWorkerArgs(_sLocalUpdateFolder, _sUriRemoteUpdateFolder, _sFileListName,
																		_fUseProxy, _sProxyHost, _nProxyPort);

			// The args object reaches OnDoWork as DoWorkEventArgs.Argument.
			RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(args);
		}

		#region Method OnDoWork(object, DoWorkEventArgs)

		/// <summary>
		/// Runs on the worker thread. Only UriFormatException is caught at this level, so other
		/// exceptions, such as an IOException while reading the file list or a failed argument
		/// check in a proxy method, end the run with RunWorkerCompletedEventArgs.Error instead of a
		/// result.
		/// </summary>
		private void OnDoWork(object sender, DoWorkEventArgs e)
		{
			m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

			BackgroundWorker worker = (sender as BackgroundWorker);
			CSCloudUpdateWorkerArgs arguments			= (e.Argument as CSCloudUpdateWorkerArgs);

			bool fCloudUpdateIsSuccessful				= false;
			string sLastError							= string.Empty;
			CSECloudUpdateState eCloudUpdateState		= CSECloudUpdateState.cusUnknown;
			DateTime? dtnLastUpdate						= null;
			// Filled by ProcessAllLocalUpdateContainerFiles and returned even on failure; it is
			// then empty or holds the containers generated before the error.
			List<IUpdateContainerFile> liUpdateContainer = new List<IUpdateContainerFile>();

			//----------------------------------
			if (!Directory.Exists(arguments.LocalUpdateFolder))
			{
				// Gives the file-list and container downloads a target folder on the first run.
				Directory.CreateDirectory(arguments.LocalUpdateFolder);
			}

			string sLocalFileListPath = Path.Combine(arguments.LocalUpdateFolder, arguments.FileListName);

			// Adds ValidateRemoteCertificate to the process-wide ServicePointManager callback, so
			// HTTPS connections made anywhere in the process are affected, not only this worker's
			// downloads.
			ServicePointManager.ServerCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback + ValidateRemoteCertificate;

			Uri uriRemoteFileListPath;
			Dratalix.CS.Custom.IWebClient webClient;
			try
			{
				// The remote folder and the list name are joined with Path.Combine as plain
				// strings; if the result is not a valid URI, UriFormatException is thrown and the
				// catch below turns it into a log entry and an offline result.
				uriRemoteFileListPath = new Uri(Path.Combine(arguments.UriRemoteUpdateFolder, arguments.FileListName));

				ShowDebugMsg("Web-Client erstellen und Liste der Update-Container aus der Cloud herunterladen.");
				webClient = CreateWebClientAndDownloadFileList(uriRemoteFileListPath, sLocalFileListPath, arguments.UseProxy, arguments.ProxyHost, arguments.ProxyPort);

				// Null means every way of fetching the file list failed; the run then ends offline
				// without downloading any container.
				if (webClient != null)
				{
					ShowDebugMsg("Starte das Herunterladen der Update-Container aus der Cloud.");
					// Downloading must finish before processing, because processing reads every
					// .zip file present in the local folder at that point, older ones included.
					if (DownloadNewFilesFromCloud(worker, webClient, arguments.UriRemoteUpdateFolder, arguments.LocalUpdateFolder, sLocalFileListPath, ref e, ref sLastError))
					{
						ShowDebugMsg("Update-Container erfolgreich heruntergeladen.");

						ShowDebugMsg("Starte die Verarbeitung aller lokalen Update-Container.");
						if (ProcessAllLocalUpdateContainerFiles(worker, arguments.LocalUpdateFolder, ref e, ref sLastError, ref liUpdateContainer))
						{
							ShowDebugMsg("Update-Container erfolgreich verarbeitet.");
							eCloudUpdateState	= CSECloudUpdateState.cusUpdated;
							ShowDebugMsgCloudUpdateState("Cloud-Update-State: {0}", eCloudUpdateState);
							// Local time, whose ticks the manager stores.
							dtnLastUpdate		= DateTime.Now;
							fCloudUpdateIsSuccessful = true;
						}
						else
						{
							ShowDebugMsg("Beim Verarbeiten der lokalen Update-Container ist ein Fehler aufgetreten.");
							ShowDebugMsg(sLastError);
						}
					}
					else
					{
						ShowDebugMsg("Beim Herunterladen der Update-Container aus der Cloud ist ein Fehler aufgetreten.");
						ShowDebugMsg(sLastError);
					}
				}
			}
			catch (UriFormatException ex)
			{
				string sMessage = string.Format("Checking updates - error occured: \"{0}\"", ex.Message);
				this.m_log.Report(sMessage);
				ShowDebugMsg(sMessage);
			}

			// Any path that does not reach full success reports cusOffline with no update time.
			// This includes an empty file list, a failed list download and a caught
			// UriFormatException.
			if (fCloudUpdateIsSuccessful == false)
			{
				eCloudUpdateState		= CSECloudUpdateState.cusOffline;
			}

			e.Result					= new CSCloudUpdateWorkerResult(fCloudUpdateIsSuccessful, sLastError, eCloudUpdateState, dtnLastUpdate, liUpdateContainer);

			m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
		}
		#endregion

		#region Method ReportProgress(BackgroundWorker, int, int, CSECloudUpdateState) [static]

		/// <summary>
		/// The percentage comes from CSHelper.CalculateProgressPercentage, and the counts and state
		/// go along in CloudUpdateProgressEventArgs as the user state.
		/// </summary>
		private static void ReportProgress(BackgroundWorker _worker, int _nCountAllUpdateFiles, int _nCountProcessedUpdateFiles, CSECloudUpdateState _eCloudUpdateState)
		{
			int nPercentage = CSHelper.CalculateProgressPercentage(_nCountAllUpdateFiles, _nCountProcessedUpdateFiles);
			_worker.ReportProgress(nPercentage, new CloudUpdateProgressEventArgs(_nCountAllUpdateFiles, _nCountProcessedUpdateFiles, _eCloudUpdateState));
		}
		#endregion

		#region Method CreateWebClientAndDownloadFileList(Uri, string, bool, string, int) (hidden)

		/// <summary>
		/// Makes up to three attempts to write the list to _sLocalFileListPath: first with the
		/// client as created, then with the system default proxy forced, then, if _fUseProxy is
		/// set, with the configured host and port. Each later attempt runs only if the earlier ones
		/// failed. Their error texts stay in the local sLastError and are not part of the worker
		/// result. Returns the client whose download succeeded, keeping its proxy setting, or null.
		/// </summary>
		private IWebClient CreateWebClientAndDownloadFileList(Uri _uriRemoteFileListPath, string _sLocalFileListPath, bool _fUseProxy = false, string _sProxyHost = null, int _nProxyPort = 0)
		{
			ShowDebugMsg("URI of remote file list path: {0}", _uriRemoteFileListPath.ToString());

			m_log.Report("Checking updates - connect to fileserver");
			IWebClient webClient = CreateWebClient();
			if (webClient != null)
			{
				string sLastError = string.Empty;
				ShowDebugMsg("Dateiliste (ohne Web-Proxy) herunterladen");
				bool fDownload = DownloadFile(webClient, _uriRemoteFileListPath, _sLocalFileListPath, ref sLastError);
				if (!fDownload)
				{
					ShowDebugMsg("Herunterladen der Dateiliste ist fehlgeschlagen!");
					ShowDebugMsg(sLastError);

					// Versuch evtl. vorhandenen Std.-Proxy zu konfigurieren und ggf. auch zu verwenden, falls URI des Proxy und Zieles nicht gleich
					ShowDebugMsg("Web-Client mit Standard-Proxy konfigurieren");
					// Passing null and 0 sends this call to the default-proxy branch, and true
					// forces the proxy even when GetProxy returns the destination itself.
					if (ConfigureWebProxyForWebClient(ref webClient, _uriRemoteFileListPath, true, null, 0))
					{
						ShowDebugMsg("Dateiliste mit Standard-Proxy herunterladen");
						fDownload = DownloadFile(webClient, _uriRemoteFileListPath, _sLocalFileListPath, ref sLastError);
						if (!fDownload)
						{
							ShowDebugMsg("Herunterladen der Dateiliste mit Standard-Proxy ist fehlgeschlagen!");
							ShowDebugMsg(sLastError);
						}
					}
				}
				// If the configured host is empty or the port lies outside 1 to 65535, the
				// overload throws, and the run ends with an error instead of trying further.
				if (!fDownload & _fUseProxy)
				{
					ShowDebugMsg("Web-Client mit vorgegebenem Proxy konfigurieren");
					if (ConfigureWebProxyForWebClient(ref webClient, _sProxyHost, _nProxyPort))
					{
						ShowDebugMsg("Dateiliste mit vorgegebenem Proxy herunterladen");
						fDownload = DownloadFile(webClient, _uriRemoteFileListPath, _sLocalFileListPath, ref sLastError);
						if (!fDownload)
						{
							ShowDebugMsg("Herunterladen der Dateiliste mit vorgegebenem Proxy ist fehlgeschlagen!");
							ShowDebugMsg(sLastError);
						}
					}
				}
				if(!fDownload)
				{
					webClient = null;
				}
			}
			return webClient;
		}
		#endregion
		#region Method DownloadNewFilesFromCloud(BackgroundWorker, IWebClient, string, string, string, *DoWorkEventArgs, *string) (hidden)

		/// <summary>
		/// Each line of the local list is a file name relative to both the remote and the local
		/// folder. Returns true once the loop has run over a non-empty list, even if single
		/// downloads failed or the loop stopped on cancellation. An empty list returns false, which
		/// makes the whole run offline. Only WebException is caught here.
		/// </summary>
		private bool DownloadNewFilesFromCloud(BackgroundWorker _worker, IWebClient _webClient, string _sUriRemoteUpdateFolder, string _sLocalUpdateFolder, string _sLocalFileListPath, ref DoWorkEventArgs _e, ref string _sLastError)
		{
			bool fDownloadSuccess = false;
			try
			{
				m_log.Report("Checking updates - download files");
				CSECloudUpdateState eCloudUpdateState = CSECloudUpdateState.cusUpdating;

				int nCntAllUpdateFiles = 0;
				int nCntProcUpdateFiles = 0;

				string[] sUpdateFiles = File.ReadAllLines(_sLocalFileListPath);
				nCntAllUpdateFiles = sUpdateFiles.Count();
				if (nCntAllUpdateFiles > 0)
				{
					foreach (string sUpdateFile in sUpdateFiles)
					{
						if (_worker.CancellationPending)
						{
							string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
							m_log.Info(sMessage);
							ShowDebugMsg(sMessage);
							// Setting DoWorkEventArgs.Cancel makes the completed event report
							// Cancelled, which the manager checks before it uses the result.
							_e.Cancel = true;
							break;
						}

						string sLocalFileAndPath = Path.Combine(_sLocalUpdateFolder, sUpdateFile);

						// Rejects entries that would resolve outside the local folder, such as
						// "..\x.zip" or a rooted path that Path.Combine returns unchanged; these
						// are logged and skipped but still counted for progress.
						if (!IsPathInsideFolder(_sLocalUpdateFolder, sLocalFileAndPath))
						{
							m_log.Report("Checking updates - invalid file name in file list: \"{0}\"", sUpdateFile);
						}
						else
						if (!File.Exists(sLocalFileAndPath)) // ersetzt bereits vorhandene Dateien nicht 
						{
							// Files already present are neither downloaded again nor replaced. A
							// failed download of one file does not stop the loop; its message is
							// appended to _sLastError and logged. A name that cannot form a Uri is
							// logged here and the loop goes on.
							try
							{
								Uri uri = new Uri(Path.Combine(_sUriRemoteUpdateFolder, sUpdateFile));

								DownloadFile(_webClient, uri, sLocalFileAndPath, ref _sLastError);
							}
							catch (Exception ex)
							{
								string sMessage = string.Format("Checking updates - download file error: \"{0}\"", ex.Message);
								this.m_log.Report(sMessage);
							}

							//----------------------------------------------------------------
							// Entfernen von zugehörigen evtl. vorhandenen Dateivorlagen,
							// auch deshalb, wenn die dafür gedachten Updates mal nicht
							// funktionieren. Denn mittels dieser Dateivorlagen wird
							// im ETS-Produkt die Aktualität jeder Datei mit einem
							// Windows API-Aufruf (Windows ShellExecute) entschieden.
							string sUpdateletLocalPath = Path.Combine(_sLocalUpdateFolder, Path.GetFileNameWithoutExtension(sUpdateFile));
							// Example: for the entry "pack1.zip", the folder "pack1" beside it is
							// deleted with all its contents. This happens after every new download
							// attempt, whether or not that download succeeded, and the
							// inside-folder check guards the recursive delete.
							if (IsPathInsideFolder(_sLocalUpdateFolder, sUpdateletLocalPath) && Directory.Exists(sUpdateletLocalPath))
							{
								Directory.Delete(sUpdateletLocalPath, true);
							}
						}

						// Every list entry is counted, including skipped and existing files, so a
						// four-line list ends at 4 of 4.
						nCntProcUpdateFiles++;
						ReportProgress(_worker, nCntAllUpdateFiles, nCntProcUpdateFiles, eCloudUpdateState);
					}
					fDownloadSuccess = true;
					m_log.Report("Checking updates - download of files completed");
				}
			}
			catch (WebException ex)
			{
				_sLastError = _sLastError + ex.Message;
				m_log.Report("Checking updates - error occured: \"{0}\"", ex.Message);
			}

			return fDownloadSuccess;
		}
		#endregion

		#region Method IsPathInsideFolder(string, string) [static] (hidden)

		private static bool IsPathInsideFolder(string _sFolder, string _sPath)
		{
			try
			{
				string sFolder = Path.GetFullPath(_sFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string sPath = Path.GetFullPath(_sPath);
				return sPath.StartsWith(sFolder, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion

		#region Method ProcessAllLocalUpdateContainerFiles(BackgroundWorker, string, *DoWorkEventArgs, *string, *List<IUpdateContainerFile>) (hidden)
		/// <summary>
		/// Processes every .zip file in the local folder, not only the ones just downloaded, and
		/// replaces the list contents with the containers that GenerateUpdateData returned. Returns
		/// true once the loop ends, including for an empty folder or on cancellation. Any exception
		/// returns false, appends its message to _sLastError and keeps the containers added before
		/// it.
		/// </summary>
		private bool ProcessAllLocalUpdateContainerFiles(BackgroundWorker _worker, string _sLocalUpdateFolder, ref DoWorkEventArgs _e, ref string _sLastError, ref List<IUpdateContainerFile> _liUpdateContainerFiles)
		{
			bool fFileProcessSuccess = false;
			_liUpdateContainerFiles.Clear();
			try
			{
				m_log.Report("Checking updates - process files");
				CSECloudUpdateState eCloudUpdateState = CSECloudUpdateState.cusUpdating;

				string[] sLocalUpdateContainerFiles = Directory.GetFiles(_sLocalUpdateFolder, sFILTER_UPDATE_CONTAINER_FILE);
				int nCntAllUpdateFiles = sLocalUpdateContainerFiles.Count();
				int nCntProcUpdateFiles = 0;

				foreach (string sFileName in sLocalUpdateContainerFiles)
				{
					if (_worker.CancellationPending)
					{
						string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
						m_log.Info(sMessage);
						ShowDebugMsg(sMessage);
						_e.Cancel = true;
						break;
					}
					m_log.Report("Checking updates - process file: \"{0}\"", sFileName.Replace("Dratalix GmbH", "<manufacturer>"));

					string sFileAndPath = Path.Combine(_sLocalUpdateFolder, sFileName);
					IUpdateContainerFile updateContainerFile = this.m_updateFileManager.GenerateUpdateData(sFileAndPath);

					// A null container is logged and left out, and the processed count rises only
					// for generated containers, so progress can end below the full count when some
					// files fail.
					if (updateContainerFile != null)
					{
						m_log.Report("Checking updates - processing of file completed");
						_liUpdateContainerFiles.Add(updateContainerFile);
						nCntProcUpdateFiles++;
					}
					else
					{
						m_log.Report("Update container not generated. Filename: '{0}'", Path.GetFileName(sFileAndPath));
					}

					ReportProgress(_worker, nCntAllUpdateFiles, nCntProcUpdateFiles, eCloudUpdateState);
				}
				fFileProcessSuccess = true;
				m_log.Report("Checking updates - processing of files completed");
			}
			catch (Exception ex)
			{
				_sLastError = _sLastError + ex.Message;
				this.m_log.Report("Checking updates - error occured: \"{0}\"", ex.Message);
			}

			return fFileProcessSuccess;
		}
		#endregion

		#region Implementation of ICloudUpdateWorker

		#region Method CreateWebClient()
		public IWebClient CreateWebClient()
		{
			ShowDebugMsg("Web-Client erstellen");
			return new CSWebClientWrapper();
		}
		#endregion

		#region Method ConfigureWebProxyForWebClient(IWebClient, Uri, bool, string, int) (hidden)

		/// <summary>
		/// An explicit host with a positive port takes priority; otherwise the system default proxy
		/// is used if one exists. Returns false when neither applies or when the default proxy is
		/// not taken, leaving the client's proxy unchanged.
		/// </summary>
		private bool ConfigureWebProxyForWebClient(ref IWebClient _webClient, Uri _uriDestination, bool _fForceUseOfDefaultProxy = false, string _sProxyHost = null, int _nProxyPort = 0)
		{
			bool fConfigured = false;

			if ((_sProxyHost != null) && (_nProxyPort > 0))
			{
				fConfigured = ConfigureWebProxyForWebClient(ref _webClient, _sProxyHost, _nProxyPort);
			}
			else
			if (WebRequest.DefaultWebProxy != null)
			{
				fConfigured = ConfigureDefaultWebProxyForWebClient(ref _webClient, _uriDestination, WebRequest.DefaultWebProxy, _fForceUseOfDefaultProxy);
			}

			if (!fConfigured)
			{
				ShowDebugMsg("Proxy-Konfiguration ist fehlgeschlagen. Es wird kein Proxy verwendet!");
			}

			return fConfigured;
		}
		#endregion
		#region Method ConfigureDefaultWebProxyForWebClient(IWebClient, Uri, IWebProxy, bool)

		public bool ConfigureDefaultWebProxyForWebClient(ref IWebClient _webClient, Uri _uriDestination, IWebProxy _webProxyDefault, bool _fForceUseOfDefaultProxy = false)
		{
			if (_webClient == null)				{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_webClient")); }
			if (_uriDestination == null)		{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_uriDestination")); }
			if (_webProxyDefault == null)		{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_webProxyDefault")); }
			
			bool fConfigured = false;

			ShowDebugMsg("URI des Standard-Proxys ermitteln");
			// IWebProxy.GetProxy returns the destination itself when the destination bypasses the
			// proxy, so equal URIs mean no proxy is needed unless its use is forced.
			Uri uriProxy = _webProxyDefault.GetProxy(_uriDestination);

			ShowDebugMsg("Zieladress-URI      : {0}", _uriDestination.AbsoluteUri);
			ShowDebugMsg("Standard-Proxy-URI  : {0}", uriProxy.AbsoluteUri);
			ShowDebugMsg("Standard-Proxy erzw.: {0}", _fForceUseOfDefaultProxy);
			bool fUriEqual = (_uriDestination == uriProxy);

			// Either a proxy URI that differs from the destination or the force flag puts a new
			// WebProxy on the client.
			if (!fUriEqual | _fForceUseOfDefaultProxy)
			{
				IWebProxy webProxy = new WebProxy(uriProxy);
				_webClient.Proxy = webProxy;
				fConfigured = true;
				ShowDebugMsg("Standard-Proxy wird verwendet!");
				if(_fForceUseOfDefaultProxy)
				{
					ShowDebugMsg("Verwendung wurde erzwungen.");
				}
				else
				if(!fUriEqual)
				{
					ShowDebugMsg("Verwendung, weil Resource- und Standard-Proxy-URI nicht gleich sind.");
				}
			}
			return fConfigured;
		}
		#endregion
		#region Method ConfigureWebProxyForWebClient(IWebClient, string, int)

		public bool ConfigureWebProxyForWebClient(ref IWebClient _webClient, string _sProxyHost, int _nProxyPort)
		{
			if (_webClient == null)				{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_webClient")); }
			if (_sProxyHost == null)			{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_sProxyHost")); }
			if (_sProxyHost.Length == 0)		{ throw new ArgumentException	 (string.Format("Argument is not valid. ['{0}' must not be empty]", "_sProxyHost")); }
			if (_nProxyPort <= 0)				{ throw new ArgumentException	 (string.Format("Argument is not valid. ['{0}' must not be '{1}']", "_nProxyPort", 0)); }
			// The accepted port range is 1 to 65535.
			if (_nProxyPort > ushort.MaxValue)	{ throw new ArgumentException	 (string.Format("Argument is not valid. [Invalid '{0}' must not be greater than '{1}']", "_nProxyPort", ushort.MaxValue)); }

			bool fConfigured = false;

			ShowDebugMsg("Angegebenen Proxy verwenden");
			string sProxyHostAndPort = _sProxyHost + ":" + Convert.ToString(_nProxyPort);
			// false for BypassProxyOnLocal, so local addresses also go through this proxy.
			IWebProxy webProxy = new WebProxy(sProxyHostAndPort, false);
			_webClient.Proxy = webProxy;
			fConfigured = true;
			ShowDebugMsg("Angegebener Proxy wird verwendet: {0}", sProxyHostAndPort);

			return fConfigured;
		}
		#endregion

		#region Method DownloadFile(IWebClient, Uri, String, ref String)

		/// <summary>
		/// Null or empty arguments throw. Only WebException is caught and turned into false, with
		/// its message appended to _sLastError without a separator. The log entry replaces the host
		/// name with a placeholder.
		/// </summary>
		public bool DownloadFile(IWebClient _webClient, Uri _uriRemoteFilePath, String _sLocalFilePath, ref string _sLastError)
		{
			if (_webClient == null)				{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_webClient")); }
			if (_uriRemoteFilePath == null)		{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_uriRemoteFilePath")); }
			if (_sLocalFilePath == null)		{ throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_sLocalFilePath")); }
			if (_sLocalFilePath.Length == 0)	{ throw new ArgumentException	 (string.Format("Argument is not valid. ['{0}' must not be empty]", "_sLocalFilePath")); }

			bool fDownloadSuccess = false;

			m_log.Report("Checking updates - download file: \"{0}\"", _uriRemoteFilePath.AbsoluteUri.Replace(_uriRemoteFilePath.Host, "<hostname>"));

			string sDebugMessagePrefix = "Datei herunterladen: ";
			ShowDebugMsg(sDebugMessagePrefix);
			ShowDebugMsg("Quelle: \"{0}\"", _uriRemoteFilePath.AbsoluteUri);
			ShowDebugMsg("Ziel  : \"{0}\"", _sLocalFilePath);

			try
			{
				_webClient.DownloadFile(_uriRemoteFilePath, _sLocalFilePath);
				fDownloadSuccess = true;
				m_log.Report("Checking updates - download of file completed");
			}
			catch (WebException ex)
			{
				_sLastError = _sLastError + ex.Message;
				m_log.Report("Checking updates - error occured: \"{0}\"", ex.Message);
			}
			string sSuccess = (fDownloadSuccess ? "erfolgreich" : "fehlgeschlagen");
			ShowDebugMsg(sDebugMessagePrefix + sSuccess);

			return fDownloadSuccess;
		}
		#endregion
		#endregion

		#region Method ValidateRemoteCertificate(object, X509Certificate, X509Chain, SslPolicyErrors) (hidden)

		// https://msdn.microsoft.com/en-us/library/system.net.servicepointmanager.servercertificatevalidationcallback.aspx
		private bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
		{
			// Accepts a server certificate only when no SSL policy error is reported; any name
			// mismatch or chain error makes the connection fail.
			if (error == SslPolicyErrors.None)
				return true;

			ShowDebugMsg("X509Certificate [{0}] Policy Error: '{1}'", cert.Subject, error.ToString());

			return false;
		}

		#endregion

		#region Methods for Firing Events

		#region Method FireDebugMessageEvent(DebugMessageEventArgs) (hidden)

		private void FireDebugMessageEvent(DebugMessageEventArgs e)
		{
			if (DebugMessageEvent != null)
			{
				DebugMessageEvent(this, e);
			}
		}
		#endregion

		#region Method ShowDebugMsg(...)

		public void ShowDebugMsg(string _sFormat, params object[] _obj)
		{
		}
		#endregion
		#region Method ShowDebugMsgCloudUpdateState(string, CSECloudUpdateState)

		/// <summary>
		/// The state is formatted by GetCloudUpdateStateString first and passed as the single
		/// format argument.
		/// </summary>
		public void ShowDebugMsgCloudUpdateState(string _sFormat, CSECloudUpdateState _eCloudUpdateState)
		{
			this.ShowDebugMsg(_sFormat, GetCloudUpdateStateString(_eCloudUpdateState));
		}
		#endregion
		#region Method GetCloudUpdateStateString(CSECloudUpdateState) (hidden)

		/// <summary>
		/// Example: cusUpdated becomes "cusUpdated (n)", where n is the enum's underlying integer.
		/// </summary>
		private static string GetCloudUpdateStateString(CSECloudUpdateState _eCloudUpdateState)
		{
			string sState = _eCloudUpdateState.ToString();
			return string.Format(sFORMAT_ENUM_VALUE, sState, (int)_eCloudUpdateState);
		}
		#endregion

		#endregion

		#endregion
	}
	#endregion
}
