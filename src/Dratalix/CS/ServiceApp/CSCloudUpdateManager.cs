/*
 * Keeps the cloud-update state for the service and drives one CSCloudUpdateWorker, which downloads
 * and processes updates in the background. InitCloudUpdate stores the remote folder, the file-list
 * name and the local folder. DoCloudUpdate passes those values, together with the proxy settings
 * read from the configuration, to the worker. The worker's completion, progress and debug events
 * come back through the On... handlers and are raised again from this object, so callers subscribe
 * here and not on the worker. A successful run updates CloudUpdateState and the last-update time,
 * which is kept in memory and also written as ticks to the project configuration, from which the
 * constructor reads it back.
 */
using System;
using System.ComponentModel;
using Dratalix.CS.Base.Pattern;
using Dratalix.CS.Custom;
using System.Windows.Forms;
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	#region Class CSCloudUpdateManager

	public class CSCloudUpdateManager : DisposableBase, ICloudUpdateManager, IHasBackgroundWorker, ICanFireDebugMsgEvent
	{
		#region Private declarations

		private ILogger				m_log						;
		private IEtsInfo			m_etsInfo					;
		private IProjectConfigParameters	m_projectConfigParameters	;
		private IUpdateFileManager	m_updateFileManager			;

		private string				m_sUriRemoteUpdateFolder	;
		private string				m_sFileListName				;
		private string				m_sLocalUpdateFolder		;

		/// <summary>
		/// Set to cusUnknown by the constructor, DoCloudUpdate and ResetCloudUpdateState; only a
		/// successful worker result in OnCloudUpdateCompleteEvent replaces it.
		/// </summary>
		private CSECloudUpdateState	m_eCloudUpdateState			;
		/// <summary>
		/// Null means no update is recorded; the stored configuration value 0 maps to null here and
		/// back again in ResetDateTimeOfLastCloudUpdate.
		/// </summary>
		private DateTime?			m_dtnLastCloudUpdate		;

		/// <summary>
		/// Created by InitCloudUpdateWorker and set to null by DisposeWorker; DoCloudUpdate and
		/// IsWorkerBusy read it without a null check, so they are meant for calls between
		/// construction and Dispose.
		/// </summary>
		private ICloudUpdateWorker	m_cloudUpdateWorker			;

		#endregion

		#region Events/Delegates

		public event EventHandler<RunWorkerCompletedEventArgs> CloudUpdateCompleteEvent;

		public event EventHandler<ProgressChangedEventArgs> CloudUpdateProgressChangedEvent;

		public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;

		#endregion

		#region Properties

		public CSECloudUpdateState CloudUpdateState
		{
			get { return m_eCloudUpdateState; }
		}

		#region Interface IHasBackgroundWorker

		public bool IsWorkerBusy
		{
			get { return m_cloudUpdateWorker.IsBusy; }
		}

		#endregion

		public DateTime? LastCloudUpdate
		{
			get { return m_dtnLastCloudUpdate; }
		}

		#endregion

		#region Constructor

		#region Constructor CSCloudUpdateManager(...)

		public CSCloudUpdateManager(ILogger _log, IEtsInfo _etsInfo, IProjectConfigParameters _projectConfigParameters, IUpdateFileManager _updateFileManager)
		{
			m_log						= _log;
			m_etsInfo					= _etsInfo;
			m_projectConfigParameters	= _projectConfigParameters;
			m_updateFileManager			= _updateFileManager;

			m_eCloudUpdateState			= CSECloudUpdateState.cusUnknown;
			// The configuration holds the time as DateTime ticks, as written by
			// SetDateTimeOfLastCloudUpdate, and 0 marks "never updated".
			long lnDateTime				= m_projectConfigParameters.DateTimeOfLastCloudUpdate.Value;
			if (lnDateTime == 0)
			{
				m_dtnLastCloudUpdate	= null;
			}
			else
			{
				m_dtnLastCloudUpdate	= new DateTime(lnDateTime);
			}

			// The worker and its event wiring must exist before DoCloudUpdate or IsWorkerBusy is
			// used.
			InitCloudUpdateWorker();
		}

		#endregion

		#region Method Dispose(bool) [hidden]

		protected override void Dispose(bool _fDisposing)
		{
			if (!Disposed)
			{
				if (_fDisposing)
				{
					// The handlers are unhooked before the worker is disposed so that no later
					// worker event reaches a disposed manager; this happens only when _fDisposing
					// is true.
					DisposeWorker();
				}

				base.Dispose(_fDisposing);
			}
		}

		#endregion

		#region Method DisposeWorker() (hidden)

		private void DisposeWorker()
		{
			if (m_cloudUpdateWorker != null)
			{
				UnregisterEventHandlerOfCloudUpdateWorker(m_cloudUpdateWorker);
				m_cloudUpdateWorker.Dispose();
				m_cloudUpdateWorker = null;
			}
		}
		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Only stores the values and checks none of them; DoCloudUpdate hands them to the worker
		/// unchanged, so this must run first or the worker receives null folder and list names.
		/// </summary>
		public void InitCloudUpdate(string _sUriRemoteUpdateFolder, string _sFileListName, string _sLocalUpdateFolder)
		{
			m_sUriRemoteUpdateFolder	= _sUriRemoteUpdateFolder;
			m_sFileListName				= _sFileListName;
			m_sLocalUpdateFolder		= _sLocalUpdateFolder;
		}

		public void InitCloudUpdateWorker()
		{
			// The early return stops a second call from creating a second worker; after
			// DisposeWorker the field is null again, so a new worker is built.
			if(m_cloudUpdateWorker != null)
			{
				return;
			}

			m_cloudUpdateWorker = new CSCloudUpdateWorker(m_log, m_updateFileManager);
			RegisterEventHandlerOfCloudUpdateWorker(m_cloudUpdateWorker);
		}

		#region Method RegisterEventHandlerOfCloudUpdateWorker(ICloudUpdateWorker) (hidden)

		private void RegisterEventHandlerOfCloudUpdateWorker(ICloudUpdateWorker _cloudUpdateWorker)
		{
			// Removing first means a repeated call still leaves one subscription per event: a new
			// delegate for the same method and target matches the one already registered, so it is
			// removed before being added again.
			UnregisterEventHandlerOfCloudUpdateWorker(_cloudUpdateWorker);

			_cloudUpdateWorker.CompleteEvent			+= new EventHandler<RunWorkerCompletedEventArgs		>(OnCloudUpdateCompleteEvent		);
			_cloudUpdateWorker.ProgressChangedEvent		+= new EventHandler<ProgressChangedEventArgs		>(OnCloudUpdateProgressChangedEvent	);
			_cloudUpdateWorker.DebugMessageEvent		+= new EventHandler<DebugMessageEventArgs			>(OnDebugMessageEvent				);
		}

		#endregion

		#region Method UnregisterEventHandlerOfCloudUpdateWorker(ICloudUpdateWorker) (hidden)

		private void UnregisterEventHandlerOfCloudUpdateWorker(ICloudUpdateWorker _cloudUpdateWorker)
		{
			_cloudUpdateWorker.CompleteEvent			-= new EventHandler<RunWorkerCompletedEventArgs		>(OnCloudUpdateCompleteEvent		);
			_cloudUpdateWorker.ProgressChangedEvent		-= new EventHandler<ProgressChangedEventArgs		>(OnCloudUpdateProgressChangedEvent	);
			_cloudUpdateWorker.DebugMessageEvent		-= new EventHandler<DebugMessageEventArgs			>(OnDebugMessageEvent				);
		}
		#endregion

		#region Method IsCloudUpdateBusy() (hidden)

		private bool IsCloudUpdateBusy()
		{
			return IsWorkerBusy;
		}
		#endregion

		#region Method DoCancelCloudUpdate() (hidden)

		private void DoCancelCloudUpdate()
		{
			if (m_cloudUpdateWorker != null)
			{
				m_cloudUpdateWorker.DoCancel();
			}
		}
		#endregion

		#region Interface IHasBackgroundWorker

		public void DoCancelWorker()
		{
			DoCancelCloudUpdate();
		}

		/// <summary>
		/// Sends a cancel request only to a running update; an idle worker is left alone.
		/// </summary>
		public void DoCancelWorkerIfIsBusy()
		{
			if (IsWorkerBusy)
			{
				DoCancelWorker();
			}
		}

		#endregion

		/// <summary>
		/// The state is reset before the start, so CloudUpdateState reads cusUnknown while the
		/// worker runs. Proxy values are read from the configuration on every call, so changed
		/// proxy settings apply to the next run.
		/// </summary>
		public void DoCloudUpdate()
		{
			m_eCloudUpdateState = CSECloudUpdateState.cusUnknown;

			IConfigParameters cfgParameters	= m_etsInfo.ConfigParameters;
			bool	fUseProxy				= cfgParameters.UseProxy.Value;
			string	sProxyHost				= cfgParameters.ProxyHost.Value;
			int		nProxyPort				= Convert.ToInt32(cfgParameters.ProxyPort.Value);

			// The outcome arrives through OnCloudUpdateCompleteEvent, not as a return value.
			m_cloudUpdateWorker.DoCloudUpdate(m_sLocalUpdateFolder, m_sUriRemoteUpdateFolder, m_sFileListName,
												fUseProxy, sProxyHost, nProxyPort);
		}

		public void ResetCloudUpdateState()
		{
			m_eCloudUpdateState = CSECloudUpdateState.cusUnknown;
		}

		/// <summary>
		/// Clears both the in-memory value and the stored ticks, so a manager built later also
		/// starts with null.
		/// </summary>
		public void ResetDateTimeOfLastCloudUpdate()
		{
			m_dtnLastCloudUpdate = null;
			m_projectConfigParameters.DateTimeOfLastCloudUpdate.Value = 0;
		}

		private void SetDateTimeOfLastCloudUpdate(DateTime _dtLastCloudUpdate)
		{
			m_dtnLastCloudUpdate = _dtLastCloudUpdate;
			// Only the ticks are stored, not DateTime.Kind, so the constructor rebuilds a value
			// with the same ticks and unspecified kind.
			m_projectConfigParameters.DateTimeOfLastCloudUpdate.Value = _dtLastCloudUpdate.Ticks;
		}

		#endregion

		#region Method OnCloudUpdateCompleteEvent(object, RunWorkerCompletedEventArgs)

		public void OnCloudUpdateCompleteEvent(object sender, RunWorkerCompletedEventArgs e)
		{
			// Error and Cancelled are checked before Result because
			// RunWorkerCompletedEventArgs.Result throws when the run failed or was cancelled. When
			// the result is not Success, its cusOffline state is not copied, so CloudUpdateState
			// stays at the cusUnknown set by DoCloudUpdate.
			if ((e.Error == null) && (e.Cancelled == false) && (e.Result != null))
			{
				CSCloudUpdateWorkerResult result = (e.Result as CSCloudUpdateWorkerResult);

				if (result.Success)
				{
					m_eCloudUpdateState = result.CloudUpdateState;

					// The null check keeps the previously stored time whenever the result carries
					// no update time.
					if (result.DateTimeOfUpdate != null)
					{
						SetDateTimeOfLastCloudUpdate(result.DateTimeOfUpdate.Value);
					}
				}
			}

			// Raised for every outcome, and only after the state and time are updated, so a
			// subscriber can read CloudUpdateState and LastCloudUpdate from inside its handler.
			FireCloudUpdateCompleteEvent(e);
		}

		#endregion
		#region Method OnCloudUpdateProgressChangedEvent(object, ProgressChangedEventArgs)

		public void OnCloudUpdateProgressChangedEvent(object sender, ProgressChangedEventArgs e)
		{
			FireCloudUpdateProgressChangedEvent(e);
		}

		#endregion

		#region Method OnDebugMessageEvent(object, DebugMessageEventArgs)

		public void OnDebugMessageEvent(object sender, DebugMessageEventArgs e)
		{
			FireDebugMessageEvent(e);
		}

		#endregion

		#region Methods for Firing Events

		#region Method FireCloudUpdateCompleteEvent(RunWorkerCompletedEventArgs)

		/// <summary>
		/// Raised again with this manager, not the worker, as the sender.
		/// </summary>
		protected void FireCloudUpdateCompleteEvent(RunWorkerCompletedEventArgs e)
		{
			if (CloudUpdateCompleteEvent != null)
			{
				CloudUpdateCompleteEvent(this, e);
			}
		}

		#endregion
		#region Method FireCloudUpdateProgressChangedEvent(ProgressChangedEventArgs)

		protected void FireCloudUpdateProgressChangedEvent(ProgressChangedEventArgs e)
		{
			if (CloudUpdateProgressChangedEvent != null)
			{
				CloudUpdateProgressChangedEvent(this, e);
			}
		}

		#endregion
		#region Method FireDebugMessageEvent(DebugMessageEventArgs)

		protected void FireDebugMessageEvent(DebugMessageEventArgs e)
		{
			if (DebugMessageEvent != null)
			{
				DebugMessageEvent(this, e);
			}
		}

		#endregion

		#endregion
	}
	#endregion
}
