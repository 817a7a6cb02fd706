/*
 * Runs the device firmware update workflow inside one tab. It loads devices from the ETS project,
 * gets update data from a cloud service or from imported local update containers, checks device
 * status, estimates and runs firmware downloads, and then activates, factory-resets, restarts or
 * unloads devices. Init must be called once after construction: it stores the injected managers,
 * creates the CSDownload object that this control owns and subscribes to the background workers'
 * events. User actions start workers asynchronously, and the workers' completion handlers pick the
 * next view, so control moves from a click to a Do* method, then to a worker, then to a handler
 * and on to the next view. Child views are swapped through ShowView for the standard area and
 * ShowStartWizardView for the wizard grid, and the wizard's visibility decides which set a flow
 * uses. Dispose detaches the handlers, disposes the download object and cancels a pending
 * scheduled download.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Dratalix.CS.KnxEtsAppLibrary;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using Dratalix.CS.ServiceApp.Helper;
using Dratalix.CS.ServiceApp.Manufacturer;
using Dratalix.CS.ServiceApp.Properties;
using Dratalix.CS.ServiceApp.Timer;
using Microsoft.Win32;
using MessageBoxButton = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxButton;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;
using MessageBoxResult = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxResult;
using TimerElapsedEventArgs = Dratalix.CS.ServiceApp.Timer.TimerElapsedEventArgs;

namespace Dratalix.CS.ServiceApp.Controls
{
    /// <summary>
    /// TabItemDeviceUpdateView UserControl.
    /// </summary>
    public partial class TabItemDeviceUpdateView : UserControl, IHasBackgroundWorker, IDisposable
    {
        #region Constants
        private const string sPROPERTY_NAME_INITIAL_FOLDER_FILE_IMPORT = "InitialFolderFileImport";
        /// <summary>
        /// Filled by GenerateElementProgressString with the number of elements still left and then
        /// the total, so 3 done out of 10 reads "7 / 10".
        /// </summary>
        private const string sFORMAT_ELEMENTS_PROGRESS = "{0} / {1}";
        /// <summary>
        /// Filled with the culture's short date string and then its short time string, separated by
        /// a single space.
        /// </summary>
        private const string sFORMAT_DATETIME_CLOUD_LAST_UPDATE = "{0} {1}";
        /// <summary>
        /// Shown in the last-cloud-update label when the cloud update manager reports no time of a
        /// last successful update.
        /// </summary>
        private const string sTEXT_INVALID_LAST_CLOUD_TIME = "-";
        private const string sSPACE = " ";
        /// <summary>
        /// Used to build the multi-line texts shown in the import progress boxes, where a blank
        /// line separates the item name from the progress counts.
        /// </summary>
        private const string sNEW_LINE = "\r\n";
        private const string sFORMAT_2_OCTET_HEX = "0x{0:X4}";

        public static string sFILE_EXT_ZIP_FILE = CSUpdateFileManager.sFILE_EXT_ZIP;
        public static string sFILE_EXT_ZIP_FILE_WITH_SEP = CSUpdateFileManager.sFILE_EXT_ZIP_SEP;
        /// <summary>
        /// Builds a file dialog filter entry of the form "label (*ext)|*ext". DoImportFirmware
        /// places the all-files entry first and this one second, so its 1-based FilterIndex of 2
        /// preselects this filter.
        /// </summary>
        public static string sFILTER_FILES_ZIP = Properties.Resources.sFilterFilesZip + " (*" + sFILE_EXT_ZIP_FILE_WITH_SEP + ")|*" + sFILE_EXT_ZIP_FILE_WITH_SEP;
        public static string sFILTER_FILES_ALL = Properties.Resources.sFilterFilesAll + " (*.*)|*.*";

        /// <summary>
        /// Chooses which pair of check-devices handlers is attached. Base is used for checks
        /// started from the base view, the wizard or the devices view, and UpdateFinished for the
        /// check that follows a firmware activation.
        /// </summary>
        public enum EnumDeviceUpdateViewId
        {
            Base = 0,
            UpdateFinished = 180
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Folder used as the fallback start folder for the firmware import dialog. It defaults to
        /// an empty string and is created on disk by DoImportFirmware if it does not exist.
        /// </summary>
        public static readonly DependencyProperty PropertyInitialFolderFileImport =
            DependencyProperty.Register("InitialFolderFileImport",
                typeof(string), typeof(TabItemDeviceUpdateView),
                new UIPropertyMetadata(string.Empty, OnProperty_InitialFolderFileImportChanged));
        #endregion

        #region Events
        public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
        public event EventHandler<DebugMessageAckEventArgs> DebugMessageAckEvent;
        public event EventHandler<DebugDevicesEventArgs> DebugDevicesEvent;
        public event EventHandler<DebugSRecordDataContainerEventArgs> DebugSRecordDataContainerEvent;
        #endregion

        #region Properties
        public string InitialFolderFileImport
        {
            get { return (string)GetValue(PropertyInitialFolderFileImport); }
            set { SetValue(PropertyInitialFolderFileImport, value); }
        }

        private static void OnProperty_InitialFolderFileImportChanged(DependencyObject _obj, DependencyPropertyChangedEventArgs e)
        {
            TabItemDeviceUpdateView view = _obj as TabItemDeviceUpdateView;
            view.InitialFolderFileImport = (string)e.NewValue;
        }

        /// <summary>
        /// True while the cloud update manager, the device manager or the download object reports a
        /// busy worker. It reads fields that are set only in Init, so it must not be queried before
        /// Init has run.
        /// </summary>
        public bool IsWorkerBusy
        {
            get
            {
                return m_cloudUpdateManager.IsWorkerBusy || m_deviceManager.IsWorkerBusy ||
                       m_download.IsWorkerBusy;
            }
        }
        #endregion

        #region Fields
        private bool m_fDisposed;
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private DranoTra.Ets.Sdk.Project.IProject m_project;
        private IProjectConfigParameters m_projectConfigParameters;
        private IDeviceManager m_deviceManager;
        private ICloudUpdateManager m_cloudUpdateManager;
        private IUpdateDataManager m_updateDataManager;
        private IUpdateFileManager m_updateFileManager;
        private IDownload m_download;
        /// <summary>
        /// Devices that need commissioning in ETS after a download or other operation. Entries are
        /// added through AddDeviceToListOfDevicesToBeCommissioned, which keeps the list free of
        /// nulls and duplicates, and the list is cleared before each download, update, factory
        /// reset and unload.
        /// </summary>
        private List<ICSDevice> m_liDevicesToBeCommissioned;
        /// <summary>
        /// Devices that need commissioning when an already loaded firmware is only activated. It is
        /// refilled by the determine-devices worker in activation-only mode and is copied from the
        /// main list when a download ends, and a non-empty list leads to the pre-update info view.
        /// </summary>
        private List<ICSDevice> m_liDevicesToBeCommissionedActivationOnly;
        /// <summary>
        /// Null unless a scheduled download is pending. StartFWDownloadScheduler creates it and
        /// CancelActiveScheduler stops, disposes and clears it.
        /// </summary>
        private TimerWrapper m_timerFWDownloadScheduler;
        /// <summary>
        /// The standard view last shown through ShowView. HideActiveView clears it when the wizard
        /// is hidden.
        /// </summary>
        private Border m_bdActiveView;
        /// <summary>
        /// The wizard view last shown through ShowStartWizardView. HideActiveView clears it while
        /// the wizard is visible.
        /// </summary>
        private Border m_bdActiveWideView;
        /// <summary>
        /// One saved view, standard or wizard, stored by SaveAndHideActiveView and consumed, then
        /// cleared, by RestoreLastActiveView.
        /// </summary>
        private Border m_bdSavedActiveView;
        /// <summary>
        /// Directory of the first file picked in the last import. It is tried first as the dialog's
        /// start folder as long as it still exists.
        /// </summary>
        private string m_sSelectedDirectoryFromPreviousFirmwareImport;
        /// <summary>
        /// Mirrors the last value passed to EnableUpdateBaseView, because the settings button is
        /// not changed while the wizard is visible and so cannot serve as the flag.
        /// </summary>
        private bool m_fIsUpdateBaseViewEnabled;
        /// <summary>
        /// Last result of CalculateDownloadDuration. StartScheduledDownload shows it on the
        /// scheduler view without computing it again.
        /// </summary>
        private TimeSpan m_tsLastCalculatedDownloadDuration;
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Constructor of TabItemDeviceUpdateView class
        /// </summary>
        public TabItemDeviceUpdateView()
        {
            // Creates the XAML-named child controls. Every btn*, mnu* and uc* member used below
            // exists only after this call; all wiring to managers and workers happens later in
            // Init.
            InitializeComponent();

            m_fDisposed = false;

            m_log = null;
            m_etsInfo = null;
        }

        /// <summary>
        /// Dispose method of TabItemDeviceUpdateView class
        /// </summary>
        public void Dispose()
        {
            // Dispose of the managed and unmanaged resources.
            Dispose(true);
            // Tell the system that the finalize doesn't need doing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method of TabItemDeviceUpdateView class
        /// </summary>
        protected virtual void Dispose(bool _fDisposing)
        {
            // Check to see
            // if Dispose has already been called.
            if (!m_fDisposed)
            {
                // Handlers are removed only on an explicit Dispose call. The managers are passed
                // in from outside and are not disposed here; only m_download, which Init creates,
                // is.
                if (_fDisposing)
                {
                    // Detaches the base view's button and menu handlers. These controls exist from
                    // the constructor on, so this is also valid when Init never ran.
                    UnregisterEventHandlerOfUpdateBaseView();

                    // m_download is null if Init never ran. The other unregister helpers below
                    // return early on a null argument themselves.
                    if (m_download != null)
                    {
                        // Handlers are removed before m_download.Dispose, because unregistering
                        // goes through the worker properties of the download object.
                        UnregisterEventHandlerOfDownload(m_download);
                        UnregisterEventHandlerOfCheckDevices(m_download);
                        UnregisterEventHandlerOfUpdateFirmware(m_download);
                        UnregisterEventHandlerOfFactoryReset(m_download);
                        UnregisterEventHandlerOfRestartDevices(m_download);
                        UnregisterEventHandlerOfUnloadDevices(m_download);
                        UnregisterEventHandlerOfWait(m_download);
                        UnregisterEventHandlerOfDetermineSRecordDataForDownload(m_download);
                        // This handler was attached directly in Init and not through a register
                        // helper, so it is removed here by hand.
                        m_download.DebugMessageEvent -= OnDebugMessageEvent;

                        m_download.Dispose();
                        m_download = null;
                    }

                    // These helpers take the injected managers and return early when a manager is
                    // null.
                    UnregisterEventHandlerOfDeviceManager(m_deviceManager);
                    UnregisterEventHandlerOfCloudUpdateManager(m_cloudUpdateManager);
                    UnregisterEventHandlerOfDetermineDevicesToBeCommissioned(m_updateDataManager);

                    if (m_cloudUpdateManager != null)
                    {
                        // Resets the shared cloud update manager's state so a later user of the
                        // manager does not start from this control's last state.
                        m_cloudUpdateManager.ResetCloudUpdateState();
                    }

                    // Stops and disposes a pending download timer so that no scheduled download
                    // fires after disposal.
                    CancelActiveScheduler();
                }
            }
            // Set outside the check, so a second Dispose call does nothing, and a call with
            // _fDisposing false also marks the object disposed.
            m_fDisposed = true;
        }

        /// <summary>
        /// Init method of TabItemDeviceUpdateView class.
        /// </summary>
        /// <param name="_log">ILogger object</param>
        /// <param name="_etsInfo">IEtsInfo object</param>
        /// <param name="_manufacturerSettings">IManufacturerSettings object</param>
        /// <param name="_project">IProject object</param>
        /// <param name="_projectConfigParameters">IProjectConfigParameters object</param>
        /// <param name="_deviceManager">IDeviceManager object</param>
        /// <param name="_updateDataManager">IUpdateDataManager object</param>
        /// <param name="_updateFileManager">IUpdateFileManager object</param>
        /// <param name="_cloudUpdateManager">ICloudUpdateManager object</param>
        /// <param name="_fHideStartWizard">To hide StartWizard.</param>
        public void Init(ILogger _log, IEtsInfo _etsInfo, IManufacturerSettings _manufacturerSettings,
            DranoTra.Ets.Sdk.Project.IProject _project, IProjectConfigParameters _projectConfigParameters,
            IDeviceManager _deviceManager, IUpdateDataManager _updateDataManager,
            IUpdateFileManager _updateFileManager,
            ICloudUpdateManager _cloudUpdateManager, bool _fHideStartWizard)
        {
            // All nine arguments are checked before any field is assigned, so an Init that throws
            // leaves the control as the constructor left it.
            if (_log == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_log"));
            }
            if (_etsInfo == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_etsInfo"));
            }
            if (_manufacturerSettings == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_manufacturerSettings"));
            }
            if (_project == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_project"));
            }
            if (_projectConfigParameters == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_projectConfigParameters"));
            }
            if (_deviceManager == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_deviceManager"));
            }
            if (_updateDataManager == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_updateDataManager"));
            }
            if (_updateFileManager == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_updateFileManager"));
            }
            if (_cloudUpdateManager == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']",
                    "_cloudUpdateManager"));
            }

            // Logs through the parameter because m_log is assigned only on the next line.
            _log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            m_log = _log;

            m_etsInfo = _etsInfo;
            m_project = _project;
            m_projectConfigParameters = _projectConfigParameters;
            m_deviceManager = _deviceManager;
            m_updateDataManager = _updateDataManager;
            m_updateFileManager = _updateFileManager;
            m_cloudUpdateManager = _cloudUpdateManager;

            // Persisted update data that the manager reports as invalid is dropped together with
            // the temporary update files and the last cloud update time. This happens before
            // devices are loaded, so the device load that follows uses the cleaned state.
            if (m_updateDataManager.IsUpdateDataValid() == false)
            {
                DeleteUpdateFileDataAndTempFilesAndResetDateTimeOfLastCloudUpdate();
            }

            // The device manager is initialised with the supported manufacturers before its events
            // are hooked and before CSDownload receives it.
            m_deviceManager.Init(_manufacturerSettings.SupportedManufacturers);
            RegisterEventHandlerOfDeviceManager(m_deviceManager);

            // Both cultures of the calling thread follow the presentation culture, so resource
            // strings and the date and time formatting in UpdateLastCloudUpdateTime match the host
            // UI language.
            Thread.CurrentThread.CurrentCulture = m_etsInfo.PresentationCulture;
            Thread.CurrentThread.CurrentUICulture = m_etsInfo.PresentationCulture;

            // The download object that Init creates and this control owns; Dispose detaches its
            // handlers and disposes it.
            m_download = new CSDownload(m_log, m_etsInfo, m_project, m_projectConfigParameters, m_deviceManager,
                m_updateDataManager);

            m_download.DebugMessageEvent += OnDebugMessageEvent;

            // Every worker handler is attached here, before DoCloudUpdate at the end of Init can
            // start the first background work. The check-devices handlers are attached later, per
            // run, in Base or UpdateFinished mode.
            RegisterEventHandlerOfDetermineDevicesToBeCommissioned(m_updateDataManager);
            RegisterEventHandlerOfDetermineSRecordDataForDownload(m_download);
            RegisterEventHandlerOfDownload(m_download);
            RegisterEventHandlerOfCheckDevices(m_download);
            RegisterEventHandlerOfUpdateFirmware(m_download);
            RegisterEventHandlerOfFactoryReset(m_download);
            RegisterEventHandlerOfRestartDevices(m_download);
            RegisterEventHandlerOfUnloadDevices(m_download);
            RegisterEventHandlerOfWait(m_download);

            // Both lists are created here, so code that adds to or reads them must not run before
            // Init.
            m_liDevicesToBeCommissioned = new List<ICSDevice>();
            m_liDevicesToBeCommissionedActivationOnly = new List<ICSDevice>();

            // Uses the configured URL when it is present and valid, and otherwise a built-in
            // default.
            string sCloudUpdateUrl = GetCloudUpdateUrlFromConfiguration(m_etsInfo.ConfigParameters);
            // Passes a fixed list file name and the shared download data folder, which is also the
            // target of local imports.
            m_cloudUpdateManager.InitCloudUpdate(sCloudUpdateUrl, "Updatelist.txt",
                CSDLConst.sDOWNLOAD_DATA_FOLDER);

            RegisterEventHandlerOfCloudUpdateManager(m_cloudUpdateManager);

            // Resets the view state, so the first ShowView or ShowStartWizardView call sets the
            // active views.
            m_timerFWDownloadScheduler = null;
            m_bdActiveView = null;
            m_bdActiveWideView = null;
            m_sSelectedDirectoryFromPreviousFirmwareImport = null;
            m_fIsUpdateBaseViewEnabled = false;
            m_tsLastCalculatedDownloadDuration = new TimeSpan();

            // Must follow the manager assignments, because the child views' Init calls receive
            // m_log, m_project, m_deviceManager and m_updateDataManager.
            InitControls();

            // Decided before DoCloudUpdate, because the cloud update and later device-load
            // handlers choose between wizard and standard views through IsStartWizardVisible.
            if (_fHideStartWizard)
            {
                HideStartWizard();
            }
            else
            {
                ShowStartWizard();
            }

            // Starts the cloud update asynchronously. Its completion handler reloads the devices
            // from the ETS project.
            DoCloudUpdate();

            _log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        /// <summary>
        /// Returns the configured cloud update URL only when the configuration has the entry and
        /// CSHelper.IsValidUrlString accepts it. A missing entry silently keeps the built-in
        /// default, and an invalid one is reported to the log before the default is used.
        /// </summary>
        private string GetCloudUpdateUrlFromConfiguration(IConfigParameters _configParameters)
        {
            string sCloudUpdateUrl = "https://updates.vendor.example/dataserv/Update";

            if (_configParameters.CloudUpdateUrl != null)
            {
                var sCloudUpdateUrlFromConfig = _configParameters.CloudUpdateUrl.Value;
                if (CSHelper.IsValidUrlString(sCloudUpdateUrlFromConfig))
                {
                    sCloudUpdateUrl = sCloudUpdateUrlFromConfig;
                }
                else
                {
                    m_log.Report("Cloud update url is not valid! [Url='{0}']", sCloudUpdateUrlFromConfig);
                }
            }

            return sCloudUpdateUrl;
        }

        /// <summary>
        /// Returns the fixed application name inserted into the message shown when the ETS
        /// project's device collection changes.
        /// </summary>
        private static string GetAppName()
        {
            return "Zenvidex Service App";
        }

        /// <summary>
        /// Replaces the contents of the main commissioning list with the given devices, skipping
        /// nulls and duplicates. The argument must not be that same list, because it is cleared
        /// before the loop reads it.
        /// </summary>
        private void AddDevicesToListOfDevicesToBeCommissioned(List<ICSDevice> _liDevices)
        {
            ClearListOfDevicesToBeCommissioned();

            foreach (ICSDevice csDevice in _liDevices)
            {
                AddDeviceToListOfDevicesToBeCommissioned(csDevice);
            }
        }

        /// <summary>
        /// Replaces the activation-only list. The download completion handler passes
        /// m_liDevicesToBeCommissioned here, which is a different list, so clearing first is
        /// harmless.
        /// </summary>
        private void AddDevicesToListOfDevicesToBeCommissionedActivationOnly(List<ICSDevice> _liDevices)
        {
            ClearListOfDevicesToBeCommissionedActivationOnly();

            foreach (ICSDevice csDevice in _liDevices)
            {
                AddDeviceToListOfDevicesToBeCommissionedActivationOnly(csDevice);
            }
        }

        /// <summary>
        /// Ignores null and devices already present by List.Contains equality, so repeated progress
        /// events for one device add it once.
        /// </summary>
        private void AddDeviceToListOfDevicesToBeCommissioned(ICSDevice _csDevice)
        {
            if (_csDevice != null && m_liDevicesToBeCommissioned.Contains(_csDevice) == false)
            {
                m_liDevicesToBeCommissioned.Add(_csDevice);
            }
        }

        private void AddDeviceToListOfDevicesToBeCommissionedActivationOnly(ICSDevice _csDevice)
        {
            if (_csDevice != null && m_liDevicesToBeCommissionedActivationOnly.Contains(_csDevice) == false)
            {
                m_liDevicesToBeCommissionedActivationOnly.Add(_csDevice);
            }
        }

        /// <summary>
        /// Deletes the stored update data and the temporary files, then resets the stored time and
        /// label of the last cloud update, so the base view no longer shows the time of data that
        /// is gone.
        /// </summary>
        private void DeleteUpdateFileDataAndTempFilesAndResetDateTimeOfLastCloudUpdate()
        {
            m_updateDataManager.DeleteUpdateData();
            m_updateFileManager.DeleteTempUpdateFiles();
            m_log.Report("Update file data and temp files deleted");

            ResetDateTimeOfLastCloudUpdate();
        }

        /// <summary>
        /// The manager's time is reset first, so UpdateLastCloudUpdateTime then shows the manager's
        /// new value.
        /// </summary>
        private void ResetDateTimeOfLastCloudUpdate()
        {
            m_cloudUpdateManager.ResetDateTimeOfLastCloudUpdate();
            UpdateLastCloudUpdateTime();
        }

        /// <summary>
        /// Unregisters first, so calling this again never attaches a handler twice; a C# event
        /// would otherwise call a doubly attached handler twice per click.
        /// </summary>
        private void RegisterEventHandlerOfUpdateBaseView()
        {
            UnregisterEventHandlerOfUpdateBaseView();

            btnCheckDeviceStatus.Click += OnBtnCheckDeviceStatus_Click;

            btnDeviceUpdateSettings.Click += OnBtnDeviceUpdateSettings_Click;
            mnuDeviceUpdateSettings.Opened += OnMnuDeviceUpdateSettings_Opened;
            mnuItemImportLocalUpdateFile.Click += OnMnuItemImportLocalUpdateFile_Click;
            mnuItemDeleteUpdateFileData.Click += OnMnuItemDeleteUpdateFileData_Click;

            btnCloudImportFirmware.Click += OnBtnCloudImportFirmware_Click;
            btnLoadDevicesFromEtsProject.Click += OnBtnLoadDevicesFromEtsProject_Click;
        }

        private void UnregisterEventHandlerOfUpdateBaseView()
        {
            btnCheckDeviceStatus.Click -= OnBtnCheckDeviceStatus_Click;

            btnDeviceUpdateSettings.Click -= OnBtnDeviceUpdateSettings_Click;
            mnuDeviceUpdateSettings.Opened -= OnMnuDeviceUpdateSettings_Opened;
            mnuItemImportLocalUpdateFile.Click -= OnMnuItemImportLocalUpdateFile_Click;
            mnuItemDeleteUpdateFileData.Click -= OnMnuItemDeleteUpdateFileData_Click;

            btnCloudImportFirmware.Click -= OnBtnCloudImportFirmware_Click;
            btnLoadDevicesFromEtsProject.Click -= OnBtnLoadDevicesFromEtsProject_Click;
        }

        /// <summary>
        /// Follows the same detach-then-attach pattern, tolerating a null manager. These three
        /// events drive the cloud controls and the reload of devices after a cloud update.
        /// </summary>
        private void RegisterEventHandlerOfCloudUpdateManager(ICloudUpdateManager _cloudUpdateManager)
        {
            if (_cloudUpdateManager == null)
            {
                return;
            }

            UnregisterEventHandlerOfCloudUpdateManager(_cloudUpdateManager);

            _cloudUpdateManager.CloudUpdateCompleteEvent += OnCloudUpdateManager_CloudUpdate_CompleteEvent;
            _cloudUpdateManager.CloudUpdateProgressChangedEvent += OnCloudUpdateManager_CloudUpdate_ProgressChangedEvent;
            _cloudUpdateManager.DebugMessageEvent += OnDebugMessageEvent;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing for a C# event, so this is safe to
        /// call before registration.
        /// </summary>
        private void UnregisterEventHandlerOfCloudUpdateManager(ICloudUpdateManager _cloudUpdateManager)
        {
            if (_cloudUpdateManager == null)
            {
                return;
            }

            _cloudUpdateManager.CloudUpdateCompleteEvent -= OnCloudUpdateManager_CloudUpdate_CompleteEvent;
            _cloudUpdateManager.CloudUpdateProgressChangedEvent -=
                OnCloudUpdateManager_CloudUpdate_ProgressChangedEvent;
            _cloudUpdateManager.DebugMessageEvent -= OnDebugMessageEvent;
        }

        /// <summary>
        /// Hooks the device-load progress and completion events and the project change event. It is
        /// null tolerant and detaches first, like the other register helpers.
        /// </summary>
        private void RegisterEventHandlerOfDeviceManager(IDeviceManager _deviceManager)
        {
            if (_deviceManager == null)
            {
                return;
            }

            UnregisterEventHandlerOfDeviceManager(_deviceManager);

            _deviceManager.DeviceCollectionChanged += OnDeviceManager_DeviceCollectionChanged;
            _deviceManager.DevicesCacheChanged += OnDeviceManager_DevicesCacheChanged;
            _deviceManager.DeviceCacheLoadDevicesCompleteEvent += OnDeviceManager_LoadDevicesComplete;
            _deviceManager.DeviceCacheLoadDevicesProgressChangedEvent += OnDeviceManager_LoadDevicesProgressChanged;
            _deviceManager.DebugMessageEvent += OnDebugMessageEvent;
        }

        private void UnregisterEventHandlerOfDeviceManager(IDeviceManager _deviceManager)
        {
            if (_deviceManager == null)
            {
                return;
            }

            _deviceManager.DeviceCollectionChanged -= OnDeviceManager_DeviceCollectionChanged;
            _deviceManager.DevicesCacheChanged -= OnDeviceManager_DevicesCacheChanged;
            _deviceManager.DeviceCacheLoadDevicesCompleteEvent -= OnDeviceManager_LoadDevicesComplete;
            _deviceManager.DeviceCacheLoadDevicesProgressChangedEvent -= OnDeviceManager_LoadDevicesProgressChanged;
            _deviceManager.DebugMessageEvent -= OnDebugMessageEvent;
        }

        /// <summary>
        /// Hooks the firmware download worker. Its progress handler also fills the commissioning
        /// list, so it must be attached before DoDownload runs.
        /// </summary>
        private void RegisterEventHandlerOfDownload(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfDownload(_download);

            _download.DownloadWorker.CompleteEvent += OnDownload_Download_CompleteEvent;
            _download.DownloadWorker.ProgressChangedEvent += OnDownload_Download_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfDownload(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.DownloadWorker.CompleteEvent -= OnDownload_Download_CompleteEvent;
            _download.DownloadWorker.ProgressChangedEvent -= OnDownload_Download_ProgressChangedEvent;
        }

        /// <summary>
        /// Only detaches. The check-devices handlers are attached per run by
        /// RegisterEventHandlerOfCheckDevicesProgressChangedAndCompleted, which picks Base or
        /// UpdateFinished handling.
        /// </summary>
        private void RegisterEventHandlerOfCheckDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfCheckDevices(_download);
        }

        private void UnregisterEventHandlerOfCheckDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(_download);
        }

        /// <summary>
        /// Attaches exactly one of two handler pairs to the check-devices worker. All four handlers
        /// are removed first, so switching from UpdateFinished back to Base never leaves both pairs
        /// attached; any other enum value throws after the removal.
        /// </summary>
        private void RegisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(IDownload _download,
            EnumDeviceUpdateViewId _eViewId)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(_download);

            if (_eViewId == EnumDeviceUpdateViewId.Base)
            {
                _download.CheckDevicesWorker.ProgressChangedEvent += OnDownload_CheckDevices_Base_ProgressChangedEvent;
                _download.CheckDevicesWorker.CompleteEvent += OnDownload_CheckDevices_Base_CompleteEvent;
            }
            else if (_eViewId == EnumDeviceUpdateViewId.UpdateFinished)
            {
                _download.CheckDevicesWorker.ProgressChangedEvent += OnDownload_CheckDevices_UpdateFinished_ProgressChangedEvent;
                _download.CheckDevicesWorker.CompleteEvent += OnDownload_CheckDevices_UpdateFinished_CompleteEvent;
            }
            else
            {
                throw new ArgumentException(String.Format("Argument is not valid. ['{0}' not supported]", "_eViewId"));
            }
        }

        /// <summary>
        /// Removes both pairs unconditionally. Removing a handler that is not attached has no
        /// effect.
        /// </summary>
        private void UnregisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.CheckDevicesWorker.ProgressChangedEvent -= OnDownload_CheckDevices_Base_ProgressChangedEvent;
            _download.CheckDevicesWorker.ProgressChangedEvent -= OnDownload_CheckDevices_UpdateFinished_ProgressChangedEvent;

            _download.CheckDevicesWorker.CompleteEvent -= OnDownload_CheckDevices_Base_CompleteEvent;
            _download.CheckDevicesWorker.CompleteEvent -= OnDownload_CheckDevices_UpdateFinished_CompleteEvent;
        }

        /// <summary>
        /// Hooks the activation worker. Its completion handler may chain into the wait worker and
        /// then into a check-devices run.
        /// </summary>
        private void RegisterEventHandlerOfUpdateFirmware(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfUpdateFirmware(_download);

            _download.UpdateFirmwareWorker.CompleteEvent += OnDownload_UpdateFirmware_CompleteEvent;
            _download.UpdateFirmwareWorker.ProgressChangedEvent += OnDownload_UpdateFirmware_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfUpdateFirmware(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.UpdateFirmwareWorker.CompleteEvent -= OnDownload_UpdateFirmware_CompleteEvent;
            _download.UpdateFirmwareWorker.ProgressChangedEvent -= OnDownload_UpdateFirmware_ProgressChangedEvent;
        }

        /// <summary>
        /// Hooks the factory reset worker, whose progress handler also deselects the processed
        /// devices in the tree.
        /// </summary>
        private void RegisterEventHandlerOfFactoryReset(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfFactoryReset(_download);

            _download.FactoryResetWorker.CompleteEvent += OnDownload_FactoryReset_CompleteEvent;
            _download.FactoryResetWorker.ProgressChangedEvent += OnDownload_FactoryReset_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfFactoryReset(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.FactoryResetWorker.CompleteEvent -= OnDownload_FactoryReset_CompleteEvent;
            _download.FactoryResetWorker.ProgressChangedEvent -= OnDownload_FactoryReset_ProgressChangedEvent;
        }

        /// <summary>
        /// Hooks the restart worker. It shares the update progress and update finished views with
        /// the update, reset and unload workers.
        /// </summary>
        private void RegisterEventHandlerOfRestartDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfRestartDevices(_download);

            _download.RestartDevicesWorker.CompleteEvent += OnDownload_RestartDevices_CompleteEvent;
            _download.RestartDevicesWorker.ProgressChangedEvent += OnDownload_RestartDevices_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfRestartDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.RestartDevicesWorker.CompleteEvent -= OnDownload_RestartDevices_CompleteEvent;
            _download.RestartDevicesWorker.ProgressChangedEvent -= OnDownload_RestartDevices_ProgressChangedEvent;
        }

        /// <summary>
        /// Hooks the unload worker, whose progress events carry a FullUnload flag that controls
        /// deselection in the tree.
        /// </summary>
        private void RegisterEventHandlerOfUnloadDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfUnloadDevices(_download);

            _download.UnloadDevicesWorker.CompleteEvent += OnDownload_UnloadDevices_CompleteEvent;
            _download.UnloadDevicesWorker.ProgressChangedEvent += OnDownload_UnloadDevices_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfUnloadDevices(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.UnloadDevicesWorker.CompleteEvent -= OnDownload_UnloadDevices_CompleteEvent;
            _download.UnloadDevicesWorker.ProgressChangedEvent -= OnDownload_UnloadDevices_ProgressChangedEvent;
        }

        /// <summary>
        /// Hooks the wait worker that counts down a device restart after activation.
        /// </summary>
        private void RegisterEventHandlerOfWait(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfWait(_download);

            _download.WaitWorker.CompleteEvent += OnDownload_Wait_CompleteEvent;
            _download.WaitWorker.ProgressChangedEvent += OnDownload_Wait_ProgressChangedEvent;
        }

        private void UnregisterEventHandlerOfWait(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.WaitWorker.CompleteEvent -= OnDownload_Wait_CompleteEvent;
            _download.WaitWorker.ProgressChangedEvent -= OnDownload_Wait_ProgressChangedEvent;
        }

        /// <summary>
        /// Only completion is hooked. Its handler turns the S-record byte total into the duration
        /// estimate shown in the prepare view.
        /// </summary>
        private void RegisterEventHandlerOfDetermineSRecordDataForDownload(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            UnregisterEventHandlerOfDetermineSRecordDataForDownload(_download);

            _download.DetermineSRecordDataForDownloadWorker.CompleteEvent +=
                OnDetermineSRecordDataForDownload_CompleteEvent;
        }

        private void UnregisterEventHandlerOfDetermineSRecordDataForDownload(IDownload _download)
        {
            if (_download == null)
            {
                return;
            }

            _download.DetermineSRecordDataForDownloadWorker.CompleteEvent -=
                OnDetermineSRecordDataForDownload_CompleteEvent;
        }

        /// <summary>
        /// Only completion is hooked. Its handler replaces one of the two commissioning lists and
        /// re-enables the update buttons.
        /// </summary>
        private void RegisterEventHandlerOfDetermineDevicesToBeCommissioned(IUpdateDataManager _updateDataManager)
        {
            if (_updateDataManager == null)
            {
                return;
            }

            UnregisterEventHandlerOfDetermineDevicesToBeCommissioned(_updateDataManager);
            _updateDataManager.DetermineDevicesToBeCommissionedWorker.CompleteEvent += OnDetermineDevicesToBeCommissioned_CompleteEvent;
        }

        private void UnregisterEventHandlerOfDetermineDevicesToBeCommissioned(
            IUpdateDataManager _updateDataManager)
        {
            if (_updateDataManager == null)
            {
                return;
            }

            _updateDataManager.DetermineDevicesToBeCommissionedWorker.CompleteEvent -= OnDetermineDevicesToBeCommissioned_CompleteEvent;
        }

        /// <summary>
        /// Order matters: the base view is set up first, then every child view is hidden, each
        /// child view is initialised and finally all views are refreshed for the current device and
        /// worker state.
        /// </summary>
        private void InitControls()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name,
                new StackFrame().GetMethod().Name);

            InitUpdateBaseView();
            HideViews();
            InitAllViews();
            UpdateAllViews();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name,
                new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Initialises the wizard views first and then the standard views. Both sets live side by
        /// side; only visibility decides which set is seen.
        /// </summary>
        private void InitAllViews()
        {
            InitStartWizardViews();
            InitStandardViews();
        }

        private void InitStartWizardViews()
        {
            InitLoadDevicesProgressWideView();
            InitCheckDevicesWideView();
            InitCheckDevicesProgressWideView();
            InitCheckDevicesFinishedWideView();
            InitCloudInfoWideView();
        }

        private void InitStandardViews()
        {
            InitLoadDevicesProgressView();
            InitCloudInfoView();
            InitDevicesView();
            InitUpdateInfoView();
            InitCheckDevicesProgressView();
            InitPrepareUpdateView();
            InitPreDownloadInfoView();
            InitDLProgressView();
            InitDLFinishedView();
            InitPreUpdateInfoView();
            InitSchedulerView();
            InitUpdateProgressView();
            InitUpdateFinishedView();
            InitWaitProgressView();
            InitReleaseNotesView();
        }

        /// <summary>
        /// The check button starts disabled; UpdateUpdateBaseView and EnableUpdateBaseView enable
        /// it later once devices are present.
        /// </summary>
        private void InitUpdateBaseView()
        {
            UpdateCloudUpdateControls(m_cloudUpdateManager.CloudUpdateState);

            //set check devices button to disabled at the beginning
            btnCheckDeviceStatus.IsEnabled = false;

            RegisterEventHandlerOfUpdateBaseView();
        }

        /// <summary>
        /// Each Init*View method follows this detach-then-attach pattern, so a second call keeps a
        /// single subscription per event.
        /// </summary>
        private void InitCheckDevicesFinishedWideView()
        {
            ucCheckDevicesFinishedWideView.Init();

            //events
            ucCheckDevicesFinishedWideView.BtnCloseClick -= OnCheckDevicesFinishedWideView_BtnCloseClick;
            ucCheckDevicesFinishedWideView.BtnCloseClick += OnCheckDevicesFinishedWideView_BtnCloseClick;
        }

        private void InitCheckDevicesProgressWideView()
        {
            ucCheckDevicesProgressWideView.Init();

            //events
            ucCheckDevicesProgressWideView.BtnCancelClick -= OnCheckDevicesProgressWideView_BtnCancelClick;
            ucCheckDevicesProgressWideView.BtnCancelClick += OnCheckDevicesProgressWideView_BtnCancelClick;
        }

        /// <summary>
        /// The question view gets the log and the project; its button choice comes back through
        /// CheckDevicesWideViewActionExecuted.
        /// </summary>
        private void InitCheckDevicesWideView()
        {
            ucCheckDevicesWideView.Init(m_log, m_project);

            //events
            ucCheckDevicesWideView.CheckDevicesWideViewActionExecuted -= OnCheckDevicesWideView_ActionExecuted;
            ucCheckDevicesWideView.CheckDevicesWideViewActionExecuted += OnCheckDevicesWideView_ActionExecuted;
        }

        /// <summary>
        /// Routes the device tree's context requests for check, restart, unload and factory reset
        /// to the Do* methods, and its selection changes to a refresh of the other views.
        /// </summary>
        private void InitDevicesView()
        {
            ucDevicesView.Init(m_log, m_etsInfo, m_project, m_deviceManager);

            //events
            ucDevicesView.CheckDeviceStateRequested -= OnDevicesView_CheckDeviceStateRequested;
            ucDevicesView.CheckDeviceStateRequested += OnDevicesView_CheckDeviceStateRequested;

            ucDevicesView.RestartDeviceRequested -= OnDevicesView_RestartDeviceRequested;
            ucDevicesView.RestartDeviceRequested += OnDevicesView_RestartDeviceRequested;

            ucDevicesView.UnloadDeviceRequested -= OnDevicesView_UnloadDeviceRequested;
            ucDevicesView.UnloadDeviceRequested += OnDevicesView_UnloadDeviceRequested;

            ucDevicesView.SelectedTreeViewItemChanged -= OnDevicesView_SelectedTreeViewItemChanged;
            ucDevicesView.SelectedTreeViewItemChanged += OnDevicesView_SelectedTreeViewItemChanged;

            ucDevicesView.FactoryResetDeviceRequested -= OnDevicesView_FactoryResetDeviceRequested;
            ucDevicesView.FactoryResetDeviceRequested += OnDevicesView_FactoryResetDeviceRequested;
        }

        /// <summary>
        /// Handles the wizard's question view. CheckDevicesNow replaces the question with the
        /// wizard progress view and checks all devices, CheckDevicesLater closes the wizard, and
        /// ShowWelcomeView or any other value changes nothing.
        /// </summary>
        private void OnCheckDevicesWideView_ActionExecuted(object sender, CheckDevicesWideViewActionExecutedEventArgs e)
        {
            switch (e.Action)
            {
                case CheckDevicesWideViewAction.CheckDevicesNow:
                {
                    HideCheckDevicesWideView();

                    // The wizard progress view is shown before the check starts.
                    // DoCheckDeviceStatus also shows the standard progress view, which sits
                    // outside the wizard grid.
                    ShowCheckDevicesProgressWideView();

                    DoCheckDeviceStatusFromUpdateBaseView();

                    break;
                }
                case CheckDevicesWideViewAction.CheckDevicesLater:
                {
                    HideStartWizard();

                    break;
                }
                case CheckDevicesWideViewAction.ShowWelcomeView:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Attaches the Base handlers before the worker starts, so this check's progress and
        /// completion go to the base handling. A null device falls back to all selected devices.
        /// </summary>
        private void OnDevicesView_CheckDeviceStateRequested(object sender, CheckDeviceStateRequestedEventArgs e)
        {
            ICSDevice csDevice = e.Device;

            RegisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(m_download, EnumDeviceUpdateViewId.Base);

            DoCheckDeviceStatus(csDevice);
        }

        /// <summary>
        /// Passing null to DoRestart restarts the selected devices; a given device is restarted
        /// only if it matches the allowed states.
        /// </summary>
        private void OnDevicesView_RestartDeviceRequested(object sender, RestartDeviceRequestedEventArgs e)
        {
            ICSDevice csDevice = e.Device;

            DoRestart(csDevice);
        }

        /// <summary>
        /// e.FullUnload is passed on; for a full unload the progress handler also deselects each
        /// processed device.
        /// </summary>
        private void OnDevicesView_UnloadDeviceRequested(object sender, UnloadDeviceRequestedEventArgs e)
        {
            ICSDevice csDevice = e.Device;

            DoUnload(csDevice, e.FullUnload);
        }

        private void OnDevicesView_FactoryResetDeviceRequested(object sender, FactoryResetDeviceRequestedEventArgs e)
        {
            ICSDevice csDevice = e.Device;

            DoFactoryReset(csDevice);
        }

        /// <summary>
        /// Refreshes everything but the device tree, which raised the change and is already up to
        /// date.
        /// </summary>
        private void OnDevicesView_SelectedTreeViewItemChanged(object sender, SelectedTreeViewItemChangedEventArgs e)
        {
            UpdateAllViewsExceptDevicesView();
        }

        /// <summary>
        /// The info view shown when no selected device can be updated, as decided by
        /// IsUpdatePossible.
        /// </summary>
        private void InitUpdateInfoView()
        {
            ucUpdateInfoView.Init(m_log, m_updateDataManager, m_deviceManager);
        }

        private void InitCheckDevicesProgressView()
        {
            ucCheckDevicesProgressView.Init();

            //events
            ucCheckDevicesProgressView.BtnCancelClick -= OnCheckDevicesProgressView_BtnCancelClick;
            ucCheckDevicesProgressView.BtnCancelClick += OnCheckDevicesProgressView_BtnCancelClick;
        }

        /// <summary>
        /// Fills in the last successful download time at start. UpdateAndShowCloudInfo refreshes it
        /// again before the view is shown.
        /// </summary>
        private void InitCloudInfoView()
        {
            ucCloudInfoView.Init();

            UpdateCloudInfoView();

            //events
            ucCloudInfoView.BtnRetryDownloadClick -= OnCloudInfoView_BtnRetryDownloadClick;
            ucCloudInfoView.BtnRetryDownloadClick += OnCloudInfoView_BtnRetryDownloadClick;
            ucCloudInfoView.BtnContinueClick -= OnCloudInfoView_BtnContinueClick;
            ucCloudInfoView.BtnContinueClick += OnCloudInfoView_BtnContinueClick;
        }

        private void InitCloudInfoWideView()
        {
            ucCloudInfoWideView.Init();

            UpdateCloudInfoWideView();

            //events
            ucCloudInfoWideView.BtnRetryDownloadClick -= OnCloudInfoWideView_BtnRetryDownloadClick;
            ucCloudInfoWideView.BtnRetryDownloadClick += OnCloudInfoWideView_BtnRetryDownloadClick;
            ucCloudInfoWideView.BtnContinueClick -= OnCloudInfoWideView_BtnContinueClick;
            ucCloudInfoWideView.BtnContinueClick += OnCloudInfoWideView_BtnContinueClick;
        }

        private void InitDLProgressView()
        {
            ucDLProgressView.Init();

            //events
            ucDLProgressView.BtnCancelClick -= OnDLProgressView_BtnCancelClick;
            ucDLProgressView.BtnCancelClick += OnDLProgressView_BtnCancelClick;
        }

        private void InitDLFinishedView()
        {
            ucDLFinishedView.Init(m_log, m_deviceManager);

            //events
            ucDLFinishedView.BtnContinueClick -= OnDLFinishedView_BtnContinue_Click;
            ucDLFinishedView.BtnContinueClick += OnDLFinishedView_BtnContinue_Click;

            ucDLFinishedView.BtnCloseClick -= OnDLFinishedView_BtnDLClose_Click;
            ucDLFinishedView.BtnCloseClick += OnDLFinishedView_BtnDLClose_Click;
        }

        private void InitLoadDevicesProgressView()
        {
            ucLoadDevicesProgressView.Init();

            //events
            ucLoadDevicesProgressView.BtnCancelClick -= OnLoadDevicesProgressView_BtnCancelClick;
            ucLoadDevicesProgressView.BtnCancelClick += OnLoadDevicesProgressView_BtnCancelClick;
        }

        private void InitLoadDevicesProgressWideView()
        {
            ucLoadDevicesProgressWideView.Init();
            
            //events
            ucLoadDevicesProgressWideView.BtnCancelClick -= OnLoadDevicesProgressWideView_BtnCancelClick;
            ucLoadDevicesProgressWideView.BtnCancelClick += OnLoadDevicesProgressWideView_BtnCancelClick;
        }

        private void InitPreDownloadInfoView()
        {
            ucPreDownloadInfoView.Init();

            //events
            ucPreDownloadInfoView.BtnContinueClick -= OnPreDownloadInfoView_BtnContinueClick;
            ucPreDownloadInfoView.BtnContinueClick += OnPreDownloadInfoView_BtnContinueClick;

            ucPreDownloadInfoView.BtnCloseClick -= OnPreDownloadInfoView_BtnCloseClick;
            ucPreDownloadInfoView.BtnCloseClick += OnPreDownloadInfoView_BtnCloseClick;
        }

        private void InitPreUpdateInfoView()
        {
            ucPreUpdateInfoView.Init();

            //events
            ucPreUpdateInfoView.BtnStartUpdateClick -= OnPreUpdateInfoView_BtnStartUpdateClick;
            ucPreUpdateInfoView.BtnStartUpdateClick += OnPreUpdateInfoView_BtnStartUpdateClick;

            ucPreUpdateInfoView.BtnCloseClick -= OnPreUpdateInfoView_BtnCloseClick;
            ucPreUpdateInfoView.BtnCloseClick += OnPreUpdateInfoView_BtnCloseClick;
        }

        /// <summary>
        /// The prepare view gets the managers it needs to list versions, plus two suffix texts from
        /// the resources. Its five events drive the version and priority changes and the download,
        /// factory reset and update actions.
        /// </summary>
        private void InitPrepareUpdateView()
        {
            ucPrepareUpdateView.Init(m_deviceManager, m_updateDataManager);
            ucPrepareUpdateView.TextExtLatestVersion = GetTextForLatestVersionExt();
            ucPrepareUpdateView.TextExtVersionToActivate = GetTextForVersionToActivateExt();

            //events
            ucPrepareUpdateView.SelectedFWVersionChanged -= OnPrepareUpdateView_SelectedFWVersionChanged;
            ucPrepareUpdateView.SelectedFWVersionChanged += OnPrepareUpdateView_SelectedFWVersionChanged;

            ucPrepareUpdateView.SelectedDLPriorityChanged -= OnPrepareUpdateView_SelectedDLPriorityChanged;
            ucPrepareUpdateView.SelectedDLPriorityChanged += OnPrepareUpdateView_SelectedDLPriorityChanged;

            ucPrepareUpdateView.BtnStartDLClick -= OnPrepareUpdateView_BtnStartDLClick;
            ucPrepareUpdateView.BtnStartDLClick += OnPrepareUpdateView_BtnStartDLClick;

            ucPrepareUpdateView.BtnStartFactoryResetClick -= OnPrepareUpdateView_BtnStartFactoryResetClick;
            ucPrepareUpdateView.BtnStartFactoryResetClick += OnPrepareUpdateView_BtnStartFactoryResetClick;

            ucPrepareUpdateView.BtnStartUpdateClick -= OnPrepareUpdateView_BtnStartUpdateClick;
            ucPrepareUpdateView.BtnStartUpdateClick += OnPrepareUpdateView_BtnStartUpdateClick;
        }

        private void InitUpdateProgressView()
        {
            ucUpdateProgressView.Init();

            //events
            ucUpdateProgressView.BtnCancelClick -= OnUpdateProgressView_BtnCancelClick;
            ucUpdateProgressView.BtnCancelClick += OnUpdateProgressView_BtnCancelClick;
        }

        private void InitUpdateFinishedView()
        {
            ucUpdateFinishedView.Init(m_log);

            //events
            ucUpdateFinishedView.BtnCloseClick -= OnUpdateFinishedView_BtnCloseClick;
            ucUpdateFinishedView.BtnCloseClick += OnUpdateFinishedView_BtnCloseClick;
        }

        private void InitWaitProgressView()
        {
            ucWaitProgressView.Init();

            //events
            ucWaitProgressView.BtnCancelClick -= OnWaitProgressView_BtnCancelClick;
            ucWaitProgressView.BtnCancelClick += OnWaitProgressView_BtnCancelClick;
        }

        /// <summary>
        /// The release notes view gets a version suffix of the form " (text)" from
        /// GetTextExtLatestVersion.
        /// </summary>
        private void InitReleaseNotesView()
        {
            ucReleaseNotesView.Init(m_etsInfo, m_updateDataManager);
            ucReleaseNotesView.TextExtLatestVersion = GetTextExtLatestVersion();
        }

        #region CloudInfoView events
        /// <summary>
        /// Continue keeps the current update data: the views are re-enabled only if no worker is
        /// busy, the view saved when the cloud update failed is brought back and the devices are
        /// reloaded.
        /// </summary>
        private void OnCloudInfoView_BtnContinueClick(object sender, RoutedEventArgs e)
        {
            EnableDevicesViewAndUpdateBaseViewIfPossible(true);
            HideCloudInfoView();
            RestoreLastActiveView();
            ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged();
        }

        /// <summary>
        /// Retry restores the saved view and starts the cloud update again. Its completion handler
        /// reloads the devices or shows this cloud info view once more.
        /// </summary>
        private void OnCloudInfoView_BtnRetryDownloadClick(object sender, RoutedEventArgs e)
        {
            EnableDevicesViewAndUpdateBaseViewIfPossible(true);
            HideCloudInfoView();
            RestoreLastActiveView();
            DoCloudUpdate();
        }


        #endregion
        #region CloudInfoWideView events
        /// <summary>
        /// In the wizard, Continue leaves the wizard entirely and reloads the devices.
        /// HideStartWizard re-enables the views without checking busy workers.
        /// </summary>
        private void OnCloudInfoWideView_BtnContinueClick(object sender, RoutedEventArgs e)
        {
            HideCloudInfoWideView();

            EnableDevicesViewAndUpdateBaseViewIfPossible(true);
            HideStartWizard();

            ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged();
        }

        /// <summary>
        /// RestoreLastActiveView shows the saved view through the wizard path here, because the
        /// wizard is still visible.
        /// </summary>
        private void OnCloudInfoWideView_BtnRetryDownloadClick(object sender, RoutedEventArgs e)
        {
            EnableDevicesViewAndUpdateBaseViewIfPossible(true);
            HideCloudInfoWideView();
            RestoreLastActiveView();
            DoCloudUpdate();
        }
        #endregion

        /// <summary>
        /// Skipped when the reset-to-factory-settings entry is selected, since that choice needs no
        /// download estimate. Otherwise the devices that need a download are collected and the
        /// estimate starts.
        /// </summary>
        private void PrepareUpdateViewSetDurationAsync()
        {
            if (IsResetToFactorySettingsSelected() == false)
            {
                List<ICSDevice> liSelectedDevices = new List<ICSDevice>();
                //get selected devices, which are valid
                GetSelectedDevicesForFWDownload(ref liSelectedDevices);

                PrepareUpdateViewSetDurationAsync(liSelectedDevices);
            }
        }

        /// <summary>
        /// Works out the version to pass to the worker: the invalid-version marker stands in when
        /// nothing is selected or the factory-reset entry is selected. The use-latest flag is taken
        /// from the raw selection.
        /// </summary>
        private void PrepareUpdateViewSetDurationAsync(List<ICSDevice> _liDevices)
        {
            ushort wSelectedFirmwareVersion = CSInterfaceObject.wVERSION_INVALID;
            ushort? wnSelectedFirmwareVersion = GetSelectedFirmwareVersion();

            if (wnSelectedFirmwareVersion.HasValue && IsVersionForResetToFactorySettings(wnSelectedFirmwareVersion) == false)
            {
                wSelectedFirmwareVersion = wnSelectedFirmwareVersion.Value;
            }

            bool fUseLatestVersion = IsVersionForUseLatestVersion(wnSelectedFirmwareVersion);

            PrepareUpdateViewSetDurationAsync(_liDevices, wSelectedFirmwareVersion, fUseLatestVersion);
        }

        /// <summary>
        /// Marks the duration as in progress. OnDetermineSRecordDataForDownload_CompleteEvent later
        /// sets the final state and value.
        /// </summary>
        private void PrepareUpdateViewSetDurationAsync(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion,
            bool _fUseLatestVersion)
        {
            ucPrepareUpdateView.SetDurationState(EnumControlState.InProgress);

            DetermineSRecordDataForDownloadAsync(_liDevices, _wSelectedFirmwareVersion, _fUseLatestVersion,
                m_updateDataManager);
        }

        /// <summary>
        /// Disables the download buttons until the completion handler re-enables them, depending on
        /// whether any bytes need to be downloaded.
        /// </summary>
        private void DetermineSRecordDataForDownloadAsync(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion,
            bool _fUseLatestVersion, IUpdateDataManager _updateDataManager)
        {
            ucPrepareUpdateView.UpdateViewDownloadFWButtons(false);

            m_download.DetermineSRecordDataForDownloadWorker.DoDetermineSRecordDataForDownload(
                _liDevices, _wSelectedFirmwareVersion, _fUseLatestVersion, _updateDataManager);
        }

        /// <summary>
        /// On error or cancel it returns without touching either list or the update buttons that
        /// FillListOfDevicesToBeCommissionedAsync disabled.
        /// </summary>
        private void OnDetermineDevicesToBeCommissioned_CompleteEvent(object sender,
            RunWorkerCompletedEventArgs e)
        {
            if ((e.Error != null) || (e.Cancelled))
            {
                return;
            }

            CSDetermineDevicesToBeCommissionedWorkerResult result =
                e.Result as CSDetermineDevicesToBeCommissionedWorkerResult;
            if (result != null)
            {
                // The worker result's ActivationOnly flag chooses which of the two lists gets
                // replaced.
                if (result.ActivationOnly)
                {
                    AddDevicesToListOfDevicesToBeCommissionedActivationOnly(result.DevicesToBeCommissioned);
                }
                else
                {
                    AddDevicesToListOfDevicesToBeCommissioned(result.DevicesToBeCommissioned);
                }

                // The update buttons are enabled when the device manager reports a selected device
                // whose state is update or open update.
                bool bHasDevicesToBeActivated = m_deviceManager.HasSelectedDeviceWithStateUpdateOrOpenUpdate();

                ucPrepareUpdateView.UpdateViewUpdateFWButtons(bHasDevicesToBeActivated);
            }
        }

        /// <summary>
        /// State Unknown with a zero duration is shown when the worker failed, was canceled or
        /// returned no usable result. In those cases the download buttons stay as
        /// DetermineSRecordDataForDownloadAsync left them.
        /// </summary>
        private void OnDetermineSRecordDataForDownload_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            TimeSpan tsDuration = new TimeSpan();
            EnumControlState eControlState = EnumControlState.Unknown;

            if ((e.Error == null) && (e.Cancelled == false))
            {
                CSDetermineSRecordDataForDownloadWorkerResult result =
                    e.Result as CSDetermineSRecordDataForDownloadWorkerResult;
                
                if (result != null)
                {
                    // The byte total drives both outputs: zero bytes gives a zero estimate and
                    // keeps the download buttons disabled, while any other total enables them.
                    ulong nTotalNumberOfSRecordDataBytes = result.TotalNumberOfSRecordDataBytes;

                    tsDuration = CalculateDownloadDurationWithLastTransmissionSpeed(nTotalNumberOfSRecordDataBytes);
                    eControlState = EnumControlState.Valid;
                    // The main commissioning list is replaced with the devices this worker found,
                    // so the pre-download info view can warn about them.
                    AddDevicesToListOfDevicesToBeCommissioned(result.DevicesToBeCommissioned);
                    bool fIsFirmwareAvailableForDownload = nTotalNumberOfSRecordDataBytes != 0;
                    ucPrepareUpdateView.UpdateViewDownloadFWButtons(fIsFirmwareAvailableForDownload);
                }
            }

            SetDurationOfPrepareUpdateView(eControlState, tsDuration);
        }

        private void SetDurationOfPrepareUpdateView(EnumControlState _eControlState, TimeSpan _tsDuration)
        {
            ucPrepareUpdateView.SetDurationState(_eControlState);
            ucPrepareUpdateView.SetDurationValue(_tsDuration);
        }

        /// <summary>
        /// A version change recomputes the download estimate unless the factory-reset entry was
        /// chosen. The release notes are refreshed either way, because they depend on the selected
        /// version.
        /// </summary>
        private void OnPrepareUpdateView_SelectedFWVersionChanged(object sender, SelectedFWVersionChangedEventArgs e)
        {
            List<ICSDevice> liSelectedDevices = new List<ICSDevice>();
            //get selected devices, which are valid
            GetSelectedDevicesForFWDownload(ref liSelectedDevices);

            bool fIsResetToFactorySettings = IsResetToFactorySettingsSelected();
            if (fIsResetToFactorySettings == false)
            {
                PrepareUpdateViewSetDurationAsync(liSelectedDevices);
            }

            UpdateReleaseNotesView();
        }

        /// <summary>
        /// A priority change needs no new worker run: it recomputes from the S-record byte total
        /// that m_download already holds. The low-priority factor is applied inside
        /// CalculateDownloadDuration.
        /// </summary>
        private void OnPrepareUpdateView_SelectedDLPriorityChanged(object sender, SelectedDLPriorityChangedEventArgs e)
        {
            TimeSpan tsDuration = CalculateDownloadDurationAfterDetermineAndAddSRecordDataForDownload();
            SetDurationOfPrepareUpdateView(EnumControlState.Valid, tsDuration);
        }

        /// <summary>
        /// Wraps the resource text in parentheses with a leading space, for appending to a version
        /// text.
        /// </summary>
        private string GetTextExtLatestVersion()
        {
            return String.Format(" ({0})", GetTextForLatestVersionExt());
        }

        private string GetTextForLatestVersionExt()
        {
            return Properties.Resources.sLatestVersionExt;
        }

        private string GetTextForVersionToActivateExt()
        {
            return Properties.Resources.sVersionToActivateExt;
        }

        /// <summary>
        /// Shows the wizard or the standard cloud info view, whichever matches the wizard's
        /// visibility, after refreshing its last-success time.
        /// </summary>
        private void UpdateAndShowCloudInfo()
        {
            if (IsStartWizardVisible())
            {
                UpdateCloudInfoWideView();
                ShowCloudInfoWideView();
            }
            else
            {
                UpdateCloudInfoView();
                ShowCloudInfoView();
            }
        }

        private void UpdateCloudInfoView()
        {
            ucCloudInfoView.SetDateTimeLastDownloadSuccess(m_cloudUpdateManager.LastCloudUpdate);
        }

        private void UpdateCloudInfoWideView()
        {
            ucCloudInfoWideView.SetDateTimeLastDownloadSuccess(m_cloudUpdateManager.LastCloudUpdate);
        }

        /// <summary>
        /// Shows the last successful cloud update in current-culture short formats, joined by a
        /// space, or the dash text when the manager has no time.
        /// </summary>
        private void UpdateLastCloudUpdateTime()
        {
            DateTime? dtnLastCloudUpdate = m_cloudUpdateManager.LastCloudUpdate;
            if (dtnLastCloudUpdate.HasValue)
            {
                DateTime dtLastCloudUpdate = dtnLastCloudUpdate.Value;
                string sLastCloudUpdateTime = String.Format(sFORMAT_DATETIME_CLOUD_LAST_UPDATE, dtLastCloudUpdate.ToShortDateString(),
                    dtLastCloudUpdate.ToShortTimeString());
                lbLastFWDLValue.Content = sLastCloudUpdateTime;
            }
            else
            {
                lbLastFWDLValue.Content = sTEXT_INVALID_LAST_CLOUD_TIME;
            }
        }

        /// <summary>
        /// Offline and Unknown share one image. FindResource throws if a key is missing; an
        /// unlisted state leaves the current image in place.
        /// </summary>
        private void UpdateCloudUpdateImage(CSECloudUpdateState _eCloudUpdateState)
        {
            switch (_eCloudUpdateState)
            {
                case CSECloudUpdateState.cusOffline:
                    imgCloudState.Content = FindResource("ImgCloudOffline") as Viewbox;
                    break;
                case CSECloudUpdateState.cusUnknown:
                    imgCloudState.Content = FindResource("ImgCloudOffline") as Viewbox;
                    break;
                case CSECloudUpdateState.cusUpdated:
                    imgCloudState.Content = FindResource("ImgCloudOk") as Viewbox;
                    break;
                case CSECloudUpdateState.cusUpdating:
                    imgCloudState.Content = FindResource("ImgCloudUpdating") as Viewbox;
                    break;
            }
        }

        private ContentControl CreateContentControlWithImage(Viewbox _vbImage, double _flHeight)
        {
            ContentControl ccButton = new ContentControl
            {
                Height = _flHeight,
                Content = _vbImage
            };

            return ccButton;
        }

        /// <summary>
        /// While updating, the label switches to the progress text and the progress image replaces
        /// the time value. The other three states show the label text and the formatted time; an
        /// unlisted state changes nothing.
        /// </summary>
        private void UpdateLastCloudUpdateTimeOrProgress(CSECloudUpdateState _eCloudUpdateState)
        {
            switch (_eCloudUpdateState)
            {
                case CSECloudUpdateState.cusUnknown:
                case CSECloudUpdateState.cusUpdated:
                case CSECloudUpdateState.cusOffline:
                {
                    lbLastFWDLText.Content = Properties.Resources.sLbLastFWDLText;
                    ccImgCloudUpdateProgress.Visibility = Visibility.Collapsed;
                    lbLastFWDLValue.Visibility = Visibility.Visible;

                    UpdateLastCloudUpdateTime();

                    break;
                }
                case CSECloudUpdateState.cusUpdating:
                {
                    lbLastFWDLText.Content = Properties.Resources.sLbProgressCloudUpdate; 
                    ccImgCloudUpdateProgress.Visibility = Visibility.Visible;
                    lbLastFWDLValue.Visibility = Visibility.Collapsed;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the cloud image and the time-or-progress label in step for one state value.
        /// </summary>
        private void UpdateCloudUpdateControls(CSECloudUpdateState _eCloudUpdateState)
        {
            UpdateCloudUpdateImage(_eCloudUpdateState);
            UpdateLastCloudUpdateTimeOrProgress(_eCloudUpdateState);
        }

        /// <summary>
        /// Starts a cloud update manually. This button is shown only when ShowDebugControls(true)
        /// was called.
        /// </summary>
        private void OnBtnCloudImportFirmware_Click(object sender, RoutedEventArgs e)
        {
            DoCloudUpdate();
        }

        /// <summary>
        /// Reloads the devices with the current update data. Like the cloud button above, it is
        /// visible only in debug mode.
        /// </summary>
        private void OnBtnLoadDevicesFromEtsProject_Click(object sender, RoutedEventArgs e)
        {
            ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged();
        }

        /// <summary>
        /// Opens the settings context menu anchored to the clicked button. The alignment happens in
        /// the Opened handler, once the menu's width is known.
        /// </summary>
        private void OnBtnDeviceUpdateSettings_Click(object sender, RoutedEventArgs e)
        {
            Button btnSettings = sender as Button;
            mnuDeviceUpdateSettings.PlacementTarget = btnSettings;
            mnuDeviceUpdateSettings.IsOpen = true;
        }

        /// <summary>
        /// Aligns the menu's right edge with the button's: the offset is the button width minus the
        /// menu width, so a 40-wide button and a 200-wide menu give -160. Deleting is offered only
        /// when update data exists.
        /// </summary>
        private void OnMnuDeviceUpdateSettings_Opened(object sender, EventArgs e)
        {
            var btnSettings = mnuDeviceUpdateSettings.PlacementTarget as Button;
            mnuDeviceUpdateSettings.HorizontalOffset = btnSettings.ActualWidth - mnuDeviceUpdateSettings.ActualWidth;
            mnuItemDeleteUpdateFileData.IsEnabled = m_updateDataManager.Exists();
        }

        private void OnMnuItemImportLocalUpdateFile_Click(object sender, RoutedEventArgs e)
        {
            DoImportFirmware();
        }

        /// <summary>
        /// Asks for confirmation; only a Yes answer deletes anything.
        /// </summary>
        private void OnMnuItemDeleteUpdateFileData_Click(object sender, RoutedEventArgs e)
        {
            string sTitle = Properties.Resources.sCaptionQuestion;

            MessageBoxResult boxResult = EtsMessageBox.Show(Properties.Resources.sQuestionDeleteUpdateFileData,
                sTitle, FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (boxResult == MessageBoxResult.Yes)
            {
                DeleteUpdateFileData();
            }
        }

        /// <summary>
        /// After deleting, the devices are reloaded, because the hardware-type dictionary used to
        /// filter them comes from the update data that was just removed.
        /// </summary>
        public void DeleteUpdateFileData()
        {
            DeleteUpdateFileDataAndTempFilesAndResetDateTimeOfLastCloudUpdate();
            ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged();
        }

        /// <summary>
        /// Ensures that the fallback import folder and the download data folder exist, opens a
        /// multi-select file dialog and passes the chosen files to ImportFirmwareFiles.
        /// </summary>
        public void DoImportFirmware()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (!Directory.Exists(InitialFolderFileImport))
            {
                Directory.CreateDirectory(InitialFolderFileImport);
            }

            if (!Directory.Exists(CSDLConst.sDOWNLOAD_DATA_FOLDER))
            {
                Directory.CreateDirectory(CSDLConst.sDOWNLOAD_DATA_FOLDER);
            }

            // The folder of the last import is preferred while it still exists; otherwise the
            // dialog starts in InitialFolderFileImport.
            string sInitialDirectory = m_sSelectedDirectoryFromPreviousFirmwareImport;

            if (string.IsNullOrEmpty(sInitialDirectory) || !Directory.Exists(sInitialDirectory))
            {
                sInitialDirectory = InitialFolderFileImport;
            }

            OpenFileDialog dlgFirmwareFile = new OpenFileDialog
            {
                InitialDirectory = sInitialDirectory,
                DefaultExt = sFILE_EXT_ZIP_FILE_WITH_SEP,
                Filter = sFILTER_FILES_ALL + "|" + sFILTER_FILES_ZIP,
                FilterIndex = 2,
                Multiselect = true
            };

            bool? bReturn;
            // If showing the dialog throws, it is retried once with the fallback folder as the
            // start folder; a second exception propagates to the caller.
            try
            {
                bReturn = dlgFirmwareFile.ShowDialog();
            }
            catch (Exception)
            {
                dlgFirmwareFile.InitialDirectory = InitialFolderFileImport;

                bReturn = dlgFirmwareFile.ShowDialog();
            }

            // ShowDialog returns a nullable bool, and only true means the user confirmed a
            // selection.
            if (bReturn == true)
            {
                var asFileNames = dlgFirmwareFile.FileNames;

                // A confirmed dialog with no file names gets an error box and no import.
                if (asFileNames.Length > 0)
                {
                    ImportFirmwareFiles(asFileNames);
                }
                else
                {
                    string sCaption = Properties.Resources.sCaptionError;
                    EtsMessageBox.Show(Properties.Resources.sErrorInvalidFilename, sCaption,
                        FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Runs two progress boxes in turn. The first imports the files and yields whether any was
        /// imported; after success or a cancel, the second reloads the devices synchronously. The
        /// final result picks the message and the acknowledgement flag, and _fSuppressMessages
        /// skips only the success prompt.
        /// </summary>
        public void ImportFirmwareFiles(string[] _arrFileNames, bool _fSuppressMessages = false)
        {
            // Layout of each progress text: the item name, a blank line, then the progress counts.
            const string sFormatProgressMessage = "{0}"+ sNEW_LINE + sNEW_LINE + "{1}";

            bool fFirmwareImportSuccessful = false;

            if (_arrFileNames.Length > 0)
            {
                string sCaption = Properties.Resources.sCaptionProgressImportUpdateFile;
                string sMessage = Properties.Resources.sProgressStartImportUpdateFile;

                ProgressBoxResult result = EtsProgressBox.Show(sMessage, sCaption,
                    FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                    MessageBoxImage.Import,
                    () =>
                    {
                        // Runs inside the progress box and returns true as soon as at least one
                        // file was imported, even if later files fail.
                        bool fAnyFileImported = false;

                        int nCountFilesTotal = _arrFileNames.Length;
                        int nCountFilesCurrent = 1;

                        // Stored before the loop, so the folder is remembered even when the import
                        // is canceled or fails.
                        StoreSelectedDirectoryFromFirstFilePath(_arrFileNames);

                        foreach (string sFilePath in _arrFileNames)
                        {
                            // A file is imported when its container is not yet in the data folder
                            // or its extracted data is missing. Otherwise it is skipped and the
                            // total shrinks, so the counts cover only files that are processed.
                            bool fIsUpdateContainerMissing = !m_updateFileManager.ExistsDataOfUpdateFile(sFilePath);

                            string sUpdateContainerName = Path.GetFileName(sFilePath);
                            string sUpdateContainerPath = Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, sUpdateContainerName);

                            bool fIsUpdateContainerImportedIntoSourceFolder = File.Exists(sUpdateContainerPath);

                            if (!fIsUpdateContainerImportedIntoSourceFolder || fIsUpdateContainerMissing)
                            {
                                string sMessageProgressValues = Properties.Resources.sLbProgressFilesText + sNEW_LINE + sNEW_LINE;
                                sMessageProgressValues += GenerateElementProgressString((uint)nCountFilesCurrent, (uint)nCountFilesTotal);

                                string sProgressMessage = string.Format(sFormatProgressMessage, sUpdateContainerName, sMessageProgressValues);
                                // A true return means the user canceled: the loop stops and files
                                // after this one are not processed. Worked example for files A
                                // new, B present, C new: A shows "2 / 3", B lowers the total to 2,
                                // and C shows "0 / 2".
                                if (EtsProgressBox.Current.ProgressContext.ReportWithCancellationCheck(sProgressMessage))
                                {
                                    break;
                                }

                                // Removes any old extracted folder for this container before
                                // generating and persisting the new update data.
                                if (DoImportFirmwareFileToEts(CSDLConst.sDOWNLOAD_DATA_FOLDER, sFilePath))
                                {
                                    ShowDebugMsg("{0} imported", sFilePath);
                                    fAnyFileImported = true;
                                }
                                else
                                {
                                    m_log.Report("Update container not imported. Filename: '{0}'", Path.GetFileName(sFilePath));
                                }

                                // Advances only for processed files, in step with the reduced
                                // total.
                                ++nCountFilesCurrent;
                            }
                            else
                            {
                                // all or only some files imported, reduce counter for UI output
                                if (nCountFilesTotal > 0)
                                {
                                    --nCountFilesTotal;
                                }
                            }
                        }

                        return fAnyFileImported;
                    }, true
                );

                // A non-null Result is the lambda's bool; false shows the invalid-firmware error.
                // A null Result is checked for a cancel first and then for a failed operation,
                // which is only logged.
                bool fImportSuccess = false;
                bool fIsUserCanceled = false;
                if (result != null)
                {
                    if (result.Result != null)
                    {
                        fImportSuccess = (bool)result.Result;

                        if (!fImportSuccess)
                        {
                            sCaption = Properties.Resources.sCaptionError;
                            EtsMessageBox.Show(Properties.Resources.sErrorInvalidFirmware, sCaption,
                                FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (result.Cancelled)
                    {
                        fIsUserCanceled = true;
                    }
                    else if (result.OperationFailed)
                    {
                        string sErrorMessage = string.Empty;
                        Exception error = result.Error;
                        if (error != null)
                        {
                            sErrorMessage += error.Message;
                        }

                        m_log.Error("Error occurred during manual firmware import '{0}'", sErrorMessage);
                    }

                    // The device reload also runs after a cancel, so files imported before the
                    // cancel are reflected in the device list.
                    if (fImportSuccess || fIsUserCanceled)
                    {
                        result = EtsProgressBox.Show(sMessage, sCaption,
                        FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                        MessageBoxImage.Progress,
                        () =>
                        {
                            // Reloads devices for the hardware types of all manufacturers in the
                            // current update data, reporting each step to the progress box as a
                            // remaining/total count.
                            var dicHardwareTypes = m_updateDataManager
                                .GetDictionaryOfHardwareTypesForAllManufacturers();

                            return m_deviceManager.DoLoadDevicesFromEtsProjectSync(
                                dicHardwareTypes,
                                (int nPercentProgress, object _oUserState) =>
                                {
                                    if (_oUserState != null)
                                    {
                                        LoadDevicesFromEtsProjectProgressEventArgs eventArgs =
                                            _oUserState as LoadDevicesFromEtsProjectProgressEventArgs;

                                        int nCountDevicesTotal = eventArgs.NumberOfTotalDevices;
                                        int nCountDevicesCurrent = eventArgs.NumberOfProcessedDevices;

                                        string sMessageProgressValues = Properties.Resources.sLbProgressDevicesText + sNEW_LINE + sNEW_LINE;
                                        sMessageProgressValues += GenerateElementProgressString((uint)nCountDevicesCurrent, (uint)nCountDevicesTotal);

                                        string sProgressMessage = string.Format(sFormatProgressMessage,
                                            Properties.Resources.sProgressInfoLoadingDevices,
                                            sMessageProgressValues);
                                        EtsProgressBox.Current.ProgressContext.Report(sProgressMessage);
                                    }

                                    return false;
                                });
                        });

                        // Refreshes every view with the reloaded devices, still within the branch
                        // that reloaded them.
                        UpdateAllViews();
                    }

                    // After a reload, result holds the reload's outcome; after a failed import it
                    // still holds the import's false result, which skips both branches below.
                    if (result != null)
                    {
                        if (result.Result != null)
                        {
                            // consider update of FW ext info, also if no FW for current devices available
                            if ((bool)result.Result)
                            {
                                fFirmwareImportSuccessful = true;

                                sCaption = Properties.Resources.sCaptionInfo;
                                string sInfoMessage = Properties.Resources.sInfoUpdateFileImportedSuccessfully + Environment.NewLine + Properties.Resources.sInfoUpdateFileImportedSuccessfullyExt;
                                var result2 = MessageBoxResult.Cancel;
                                // With messages suppressed, result2 stays Cancel, so no prompt
                                // appears and no device check starts. The no-matching-device error
                                // below is shown in either case.
                                if (!_fSuppressMessages)
                                {
                                    result2 = EtsMessageBox.ShowCustomOKCancel(sInfoMessage, sCaption,
                                        FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                                        Properties.Resources.sBtnOkCheckDeviceStatus, Properties.Resources.sBtnCancelCheckDeviceStatus,
                                        MessageBoxImage.Information);
                                }

                                // The OK button of the custom prompt starts a check of all devices
                                // from the base view.
                                if (result2 == MessageBoxResult.Ok)
                                {
                                    DoCheckDeviceStatusFromUpdateBaseView();
                                }
                            }
                            else if (fImportSuccess)
                            {
                                fFirmwareImportSuccessful = true;

                                sCaption = Properties.Resources.sCaptionError;
                                EtsMessageBox.Show(Properties.Resources.sErrorNoCorrespondingDeviceFoundForFirmware, sCaption,
                                    FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }

            // Reports the outcome of the whole import for this button.
            SendDebugMessageAck("Button", "btnImportFirmwareFiles", 255, fFirmwareImportSuccessful);

            return;
        }
        
        /// <summary>
        /// Stores the directory of the first selected file into the field read by DoImportFirmware.
        /// </summary>
        private void StoreSelectedDirectoryFromFirstFilePath(string[] _asFilePaths)
        {
            StoreSelectedDirectoryFromFirstFilePath(_asFilePaths, ref m_sSelectedDirectoryFromPreviousFirmwareImport);
        }

        /// <summary>
        /// Clears the target first, so an empty array or a first path without a directory part
        /// leaves it null; for example "C:\fw\a.zip" stores "C:\fw".
        /// </summary>
        private void StoreSelectedDirectoryFromFirstFilePath(string[] _asFilePaths, ref string _sSelectedDirectory)
        {
            _sSelectedDirectory = null;

            string sFileDirectory = null;
            if (_asFilePaths.Length > 0)
            {
                sFileDirectory = Path.GetDirectoryName(_asFilePaths[0]);
            }

            if (!string.IsNullOrEmpty(sFileDirectory))
            {
                _sSelectedDirectory = sFileDirectory;
            }
        }

        /// <summary>
        /// Disables the wizard buttons when the wizard is up, disables the base view and the device
        /// tree, resets the load counts and starts the asynchronous load.
        /// OnDeviceManager_LoadDevicesComplete re-enables everything afterwards.
        /// </summary>
        private void ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged()
        {
            if (IsStartWizardVisible())
            {
                EnableCheckDevicesWideViewButtons(false);
            }

            EnableDevicesViewAndUpdateBaseView(false);
            ResetLoadDevicesProgress();

            Dictionary<ushort, HashSet<ulong>> dicHardwareTypes = m_updateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers();
            // The progress view appears when the dictionary is null or has entries. An empty
            // dictionary still starts the load, but without a progress view.
            if ((dicHardwareTypes == null) || (dicHardwareTypes.Count > 0))
            {
                ShowLoadDevicesProgress();
            }
            m_deviceManager.DoLoadDevicesFromEtsProject(dicHardwareTypes);
        }

        /// <summary>
        /// Disables the wizard buttons while the cloud update runs. Completion arrives in
        /// OnCloudUpdateManager_CloudUpdate_CompleteEvent.
        /// </summary>
        private void DoCloudUpdate()
        {
            if (IsStartWizardVisible())
            {
                EnableCheckDevicesWideViewButtons(false);
            }

            m_cloudUpdateManager.DoCloudUpdate();
        }

        private void OnCloudUpdateManager_CloudUpdate_ProgressChangedEvent(object sender,
            ProgressChangedEventArgs e)
        {
            ShowDebugMsg("{0}% der Daten verarbeitet", e.ProgressPercentage);
            // The event's UserState carries the cloud state, which drives the cloud image and
            // label.
            if (e.UserState != null)
            {
                CloudUpdateProgressEventArgs cloudUpdateEventArgs = e.UserState as CloudUpdateProgressEventArgs;
                UpdateCloudUpdateControls(cloudUpdateEventArgs.CloudUpdateState);
            }
        }

        /// <summary>
        /// An error or a cancel keeps the existing data and reloads the devices. A result persists
        /// the received container files and updates the cloud controls; success reloads the
        /// devices, while failure saves and hides the active view, disables the views and shows the
        /// cloud info view with Retry and Continue.
        /// </summary>
        private void OnCloudUpdateManager_CloudUpdate_CompleteEvent(object sender,
            RunWorkerCompletedEventArgs e)
        {
            ShowDebugMsg("Verarbeitung der Daten abgeschlossen");

            bool fReloadDevices = false;
            if (e.Error != null)
            {
                string sInfoMessage = "CloudUpdate was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                fReloadDevices = true;
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "CloudUpdate was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);
                fReloadDevices = true;
            }
            else if (e.Result != null)
            {
                var result = e.Result as CSCloudUpdateWorkerResult;

                // Files are persisted before Success is checked, so containers delivered by a
                // failed run are still kept.
                m_updateFileManager.PersistUpdateContainerFiles(result.UpdateContainerFiles);

                UpdateCloudUpdateControls(result.CloudUpdateState);

                if (result.Success)
                {
                    ShowDebugMsg("Update erfolgreich");
                    fReloadDevices = true;
                }
                else
                {
                    ShowDebugMsg("CloudUpdate wurde mit Fehler beendet");
                    // Saves the active view so that Retry or Continue can bring it back through
                    // RestoreLastActiveView.
                    SaveAndHideActiveView();
                    EnableDevicesViewAndUpdateBaseView(false);

                    UpdateAndShowCloudInfo();
                }
            }

            if (fReloadDevices)
            {
                ReloadDevicesAndUpdateAffectedViewsAfterUpdateFileDataChanged();
            }
        }

        /// <summary>
        /// Forwards debug text from the managers and the download object to ShowDebugMsg.
        /// </summary>
        private void OnDebugMessageEvent(object sender, DebugMessageEventArgs e)
        {
            ShowDebugMsg(e.Format, e.Obj);
        }

        /// <summary>
        /// Deletes the extracted data folder of a previous import of the same file, then generates
        /// and persists the new update data, returning the generator's result.
        /// </summary>
        private bool DoImportFirmwareFileToEts(string _sDLDataFolder, string _sFilePath)
        {
            DeleteUpdateFileDataFolderIfExists(_sDLDataFolder, _sFilePath);
            return m_updateFileManager.GenerateAndPersistUpdateData(_sFilePath);
        }

        /// <summary>
        /// The folder is named after the file without extension, so "fw_1.zip" maps to "&lt;data
        /// folder&gt;\fw_1". It is deleted recursively, and the return value tells whether it
        /// existed.
        /// </summary>
        private bool DeleteUpdateFileDataFolderIfExists(string _sDLDataFolder, string _sUpdateFilePath)
        {
            bool fIsDeleted = false;

            string sUpdateFileDataFolderPath = Path.Combine(_sDLDataFolder,
                Path.GetFileNameWithoutExtension(_sUpdateFilePath));
            if (Directory.Exists(sUpdateFileDataFolderPath))
            {
                Directory.Delete(sUpdateFileDataFolderPath, true);
                fIsDeleted = true;
            }

            return fIsDeleted;
        }

        #region CheckDevicesFinishedWideView events
        /// <summary>
        /// Closing the wizard's finished view leaves the wizard; HideStartWizard re-enables and
        /// refreshes the standard views.
        /// </summary>
        private void OnCheckDevicesFinishedWideView_BtnCloseClick(object sender, RoutedEventArgs e)
        {
            HideStartWizard();
        }
        #endregion

        #region CheckDevicesProgressView events
        private void OnCheckDevicesProgressView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_CheckDevicesWorker();
        }
        #endregion
        #region CheckDevicesProgressWideView events
        private void OnCheckDevicesProgressWideView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_CheckDevicesWorker();
        }
        #endregion

        #region DLProgressView events
        private void OnDLProgressView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_DownloadWorker();
        }
        #endregion

        #region LoadDevicesProgressView events
        private void OnLoadDevicesProgressView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_LoadDevicesWorker();
        }
        #endregion
        #region LoadDevicesProgressWideView events
        private void OnLoadDevicesProgressWideView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_LoadDevicesWorker();
        }
        #endregion

        #region UpdateProgressView events
        /// <summary>
        /// The update progress view is shared by the update, factory reset, restart and unload
        /// operations. This control does not record which one is running, so all four workers are
        /// asked to cancel.
        /// </summary>
        private void OnUpdateProgressView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_UpdateFirmwareWorker();
            DoCancel_FactoryResetWorker();
            DoCancel_RestartDevicesWorker();
            DoCancel_UnloadDevicesWorker();
        }
        #endregion

        #region WaitProcessView events
        private void OnWaitProgressView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DoCancel_WaitWorker();
        }
        #endregion

        /// <summary>
        /// Checks all devices, not only the selected ones, through the Base handlers.
        /// </summary>
        private void OnBtnCheckDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            DoCheckDeviceStatusFromUpdateBaseView();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Public entry point: attaches the Base handlers before starting, so progress and
        /// completion are handled for the base view.
        /// </summary>
        public void DoCheckDeviceStatusFromUpdateBaseView()
        {
            RegisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(m_download, EnumDeviceUpdateViewId.Base);

            DoCheckDeviceStatus();
        }

        /// <summary>
        /// Takes the devices from the tree plus any further cached devices, verifies the hardware
        /// type and passes no extra object through.
        /// </summary>
        private void DoCheckDeviceStatus()
        {
            List<ICSDevice> liAllCachedDevices = GetAllDevicesSorted();

            DoCheckDeviceStatus(liAllCachedDevices, true, null);
        }

        /// <summary>
        /// A given device is checked alone; null means all selected devices.
        /// </summary>
        private void DoCheckDeviceStatus(ICSDevice _csDevice)
        {
            List<ICSDevice> liSelectedCachedDevices = new List<ICSDevice>();
            if (_csDevice == null)
            {
                GetSelectedDevices(ref liSelectedCachedDevices);
            }
            else
            {
                liSelectedCachedDevices.Add(_csDevice);
            }

            DoCheckDeviceStatus(liSelectedCachedDevices, true, null);
        }

        /// <summary>
        /// A null or empty list does nothing, so no view changes and nothing is disabled. Otherwise
        /// the views are disabled, the devices' shown states are reset and the progress starts at
        /// "n / n" (five devices show "5 / 5") before the worker starts.
        /// </summary>
        private void DoCheckDeviceStatus(List<ICSDevice> _liDevices, bool _fVerifyHardwareType, Object _objPassThrough)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if ((_liDevices != null) && (_liDevices.Count > 0))
            {
                EnableDevicesViewAndUpdateBaseView(false);
                ResetStateOfDevicesAndUpdateDevicesView(_liDevices);
                SetCheckDevicesProgress(0, _liDevices.Count);
                ShowCheckDevicesProgressView();

                m_download.CheckDevicesWorker.DoCheckDevices(_liDevices, _fVerifyHardwareType, _objPassThrough);
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Counts down the device restart after an activation. A negative time starts nothing and
        /// shows no view. _objPassThrough comes back in the wait worker's result.
        /// </summary>
        private void DoWaitForRestartOfDevices(int _nTimeToWaitInSeconds, Object _objPassThrough)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (_nTimeToWaitInSeconds >= 0)
            {
                SetWaitProgress(_nTimeToWaitInSeconds);
                ShowWaitProgressView();

                m_download.WaitWorker.DoWait(_nTimeToWaitInSeconds, _objPassThrough);
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Resets the shown state of all cached devices, used after a canceled wizard check.
        /// </summary>
        private void ResetStateOfDevicesAndUpdateDevicesView()
        {
            List<ICSDevice> liCSDevicesToHandle = m_deviceManager.GetListOfCachedDevices();

            ucDevicesView.ResetStateAndObjectInfoOfDevicesAndUpdateView(liCSDevicesToHandle);
        }

        private void ResetStateOfDevicesAndUpdateDevicesView(List<ICSDevice> _liDevices)
        {
            ucDevicesView.ResetStateAndObjectInfoOfDevicesAndUpdateView(_liDevices);
        }

        private void EnableDevicesView(bool _fIsEnabled)
        {
            ucDevicesView.Enabled(_fIsEnabled);
        }

        /// <summary>
        /// Enabling is refused while any worker is busy, so a view closed early during a running
        /// operation does not unlock the controls. Disabling is always applied.
        /// </summary>
        private void EnableDevicesViewAndUpdateBaseViewIfPossible(bool _fIsEnabled)
        {
            if (_fIsEnabled && IsWorkerBusy)
            {
                return;
            }

            EnableDevicesViewAndUpdateBaseView(_fIsEnabled);
        }

        private bool AreDevicesViewAndUpdateBaseViewEnabled()
        {
            return IsDevicesViewEnabled() && IsUpdateBaseViewEnabled();
        }

        private bool IsDevicesViewEnabled()
        {
            return ucDevicesView.IsEnabled;
        }

        private bool IsUpdateBaseViewEnabled()
        {
            return m_fIsUpdateBaseViewEnabled;
        }

        private void EnableDevicesViewAndUpdateBaseView(bool _fIsEnabled)
        {
            EnableUpdateBaseView(_fIsEnabled);
            EnableDevicesView(_fIsEnabled);
        }
        /// <summary>
        /// Stores the flag and sets the check button. The settings button is changed only outside
        /// the wizard, because in the wizard UpdateUpdateBaseView keeps it disabled.
        /// </summary>
        private void EnableUpdateBaseView(bool _fIsEnabled)
        {
            m_fIsUpdateBaseViewEnabled = _fIsEnabled;
            if (!IsStartWizardVisible())
            {
                btnDeviceUpdateSettings.IsEnabled = _fIsEnabled;
            }
            btnCheckDeviceStatus.IsEnabled = _fIsEnabled;
        }

        /// <summary>
        /// An update is possible when a selected device's state is neither unknown nor error. This
        /// picks the prepare view over the info view.
        /// </summary>
        private bool IsUpdatePossible()
        {
            return m_deviceManager.HasSelectedDeviceWithStateExceptUnknownAndError();
        }

        /// <summary>
        /// The wizard grid's visibility is the switch the whole control uses to choose between
        /// wizard and standard views.
        /// </summary>
        private bool IsStartWizardVisible()
        {
            return gridStartWizard.Visibility == Visibility.Visible;
        }

        private void ShowCheckDevicesFinishedWideView()
        {
            Border view = ucCheckDevicesFinishedWideView.GetView();
            ShowStartWizardView(view);
        }

        private void ShowCheckDevicesProgressView()
        {
            ucCheckDevicesProgressView.SetHintText(Properties.Resources.sLbHintCheckDevicesProgress);
            ucCheckDevicesProgressView.EnableBtnCancel(true);

            Border view = ucCheckDevicesProgressView.GetView();
            ShowView(view);
        }

        private void ShowCheckDevicesProgressWideView()
        {
            ucCheckDevicesProgressWideView.SetHintText(Properties.Resources.sLbHintCheckDevicesProgress);
            ucCheckDevicesProgressWideView.EnableBtnCancel(true);

            Border view = ucCheckDevicesProgressWideView.GetView();
            ShowStartWizardView(view);
        }

        private void ShowCheckDevicesWideView()
        {
            UpdateCheckDevicesWideView();

            Border view = ucCheckDevicesWideView.GetView();
            ShowStartWizardView(view);
        }

        private void ShowCloudInfoView()
        {
            Border view = ucCloudInfoView.GetView();
            ShowView(view);
        }

        private void ShowCloudInfoWideView()
        {
            Border view = ucCloudInfoWideView.GetView();
            ShowStartWizardView(view);
        }

        /// <summary>
        /// Re-initialises the progress view each time, so values from an earlier download are
        /// cleared before the new one starts.
        /// </summary>
        private void ShowDLProgressView()
        {
            ucDLProgressView.Init();

            Border view = ucDLProgressView.GetView();
            ShowView(view);
        }

        private void ShowDLFinishedView()
        {
            Border view = ucDLFinishedView.GetView();
            ShowView(view);
        }

        /// <summary>
        /// Shows the wizard or standard load progress view to match where the user is.
        /// </summary>
        private void ShowLoadDevicesProgress()
        {
            if (IsStartWizardVisible())
            {
                ShowLoadDevicesProgressWideView();
            }
            else
            {
                ShowLoadDevicesProgressView();
            }
        }

        private void ShowLoadDevicesProgressView()
        {
            ucLoadDevicesProgressView.SetHintText(Properties.Resources.sLbHintLoadDevicesProgress);
            ucLoadDevicesProgressView.EnableBtnCancel(true);

            Border view = ucLoadDevicesProgressView.GetView();
            ShowView(view);
        }

        private void ShowLoadDevicesProgressWideView()
        {
            ucLoadDevicesProgressWideView.SetHintText(Properties.Resources.sLbHintLoadDevicesProgress);
            ucLoadDevicesProgressWideView.EnableBtnCancel(true);

            Border view = ucLoadDevicesProgressWideView.GetView();
            ShowStartWizardView(view);
        }

        /// <summary>
        /// Shows the prepare view when an update is possible, and the info view otherwise.
        /// </summary>
        private void ShowUpdateInfoOrPrepareUpdateView()
        {
            if (IsUpdatePossible())
            {
                ShowPrepareUpdateView();
            }
            else
            {
                ShowUpdateInfoView();
            }
        }

        /// <summary>
        /// Refreshes the prepare view, optionally starts a new download estimate, and then
        /// recomputes the activation-only list. Both run as background workers.
        /// </summary>
        private void UpdatePrepareUpdateView(bool _fUpdateDuration)
        {
            ucPrepareUpdateView.UpdateView();

            if (_fUpdateDuration)
            {
                PrepareUpdateViewSetDurationAsync();
            }

            FillListOfDevicesToBeCommissionedActivationOnlyAsync();
        }

        private void UpdateUpdateInfoView()
        {
            ucUpdateInfoView.UpdateView();
        }

        private void ShowPrepareUpdateView()
        {
            Border view = ucPrepareUpdateView.GetView();
            ShowView(view);
        }

        private void ShowUpdateInfoView()
        {
            Border view = ucUpdateInfoView.GetView();
            ShowView(view);
        }

        private void ShowUpdateFinishedView()
        {
            Border view = ucUpdateFinishedView.GetView();
            ShowView(view);
        }

        /// <summary>
        /// Clears the duration and device texts left over from an earlier run. The progress
        /// handlers fill in the device counts later.
        /// </summary>
        private void ShowUpdateProgressView()
        {
            ucUpdateProgressView.SetHintText(Properties.Resources.sLbHintUpdateProgress);
            ucUpdateProgressView.HideDuration();
            ucUpdateProgressView.SetDurationValue(string.Empty);
            ucUpdateProgressView.SetDevicesValue(string.Empty);
            ucUpdateProgressView.ShowDevices();
            ucUpdateProgressView.EnableBtnCancel(true);

            Border view = ucUpdateProgressView.GetView();
            ShowView(view);
        }

        private void ShowWaitProgressView()
        {
            ucWaitProgressView.SetHintText(Properties.Resources.sLbHintWaitProgress);
            ucWaitProgressView.SetDurationValue(string.Empty);
            ucWaitProgressView.EnableBtnCancel(true);

            Border view = ucWaitProgressView.GetView();
            ShowView(view);
        }

        /// <summary>
        /// Both warnings are hidden first and shown again only for manual update. The downdate
        /// warning appears when the selected version is a downdate; the commissioning warning when
        /// the list is not empty.
        /// </summary>
        private void ShowPreDownloadInfoView()
        {
            bool fIsDowndate = IsSelectedFirmwareVersionForDowndate();
            UpdatePreDownloadInfoView(fIsDowndate);

            ucPreDownloadInfoView.HidePreDownloadInfoViewDowndateWarning();
            ucPreDownloadInfoView.HidePreDownloadInfoViewWarning();

            if (ucPrepareUpdateView.GetSelectedUpdateType() == EnumUpdateType.DownloadAndManualUpdate)
            {
                if (fIsDowndate)
                {
                    ucPreDownloadInfoView.ShowPreDownloadInfoViewDowndateWarning();
                }

                if (IsListOfDevicesToBeCommissionedEmpty() == false)
                {
                    ucPreDownloadInfoView.ShowPreDownloadInfoViewWarning();
                }
            }

            Border view = ucPreDownloadInfoView.GetView();
            ShowView(view);
        }

        /// <summary>
        /// Hides both warnings, then shows the downdate warning when the flag is set and the
        /// commissioning warning when the activation-only list has entries. The pre-download view
        /// uses the main list instead.
        /// </summary>
        private void ShowPreUpdateInfoView(bool _fIsDowndate)
        {
            UpdatePreUpdateInfoView(_fIsDowndate);

            ucPreUpdateInfoView.HidePreUpdateInfoViewDowndateWarning();
            ucPreUpdateInfoView.HidePreUpdateInfoViewWarning();

            if (_fIsDowndate)
            {
                ucPreUpdateInfoView.ShowPreUpdateInfoViewDowndateWarning();
            }

            if (IsListOfDevicesToBeCommissionedActivationOnlyEmpty() == false)
            {
                ucPreUpdateInfoView.ShowPreUpdateInfoViewWarning();
            }

            Border view = ucPreUpdateInfoView.GetView();
            ShowView(view);
        }

        /// <summary>
        /// Used while loading or updating from the cloud, so the wizard's check-now and check-later
        /// choices are not offered before the device list is ready.
        /// </summary>
        private void EnableCheckDevicesWideViewButtons(bool _fIsEnabled)
        {
            ucCheckDevicesWideView.EnableBtnCheckDevicesNow(_fIsEnabled);
            ucCheckDevicesWideView.EnableBtnCheckDevicesLater(_fIsEnabled);
        }

        /// <summary>
        /// Hides both sets of views. It is used only while InitControls builds the initial state.
        /// </summary>
        private void HideViews()
        {
            HideStartWizardViews();
            HideStandardViews();
        }

        private void HideStartWizardViews()
        {
            HideLoadDevicesProgressWideView();
            HideCheckDevicesWideView();
            HideCheckDevicesProgressWideView();
            HideCheckDevicesFinishedWideView();
            HideCloudInfoWideView();
        }

        private void HideStandardViews()
        {
            HideLoadDevicesProgressView();
            HideCloudInfoView();
            HideUpdateInfoView();
            HideCheckDevicesProgressView();
            HidePrepareUpdateView();
            HidePreDownloadInfoView();
            HideDLProgressView();
            HideDLFinishedView();
            HidePreUpdateInfoView();
            HideSchedulerView();
            HideUpdateProgressView();
            HideUpdateFinishedView();
            HideWaitProgressView();
            HideReleaseNotes();
        }

        /// <summary>
        /// The grid is collapsed before the refresh, so UpdateUpdateBaseView sees the wizard as
        /// hidden and enables the settings button and shows the check button again.
        /// </summary>
        private void HideStartWizard()
        {
            EnableDevicesViewAndUpdateBaseView(true);
            HideStartWizardViews();

            gridStartWizard.Visibility = Visibility.Collapsed;

            UpdateAllViewsExceptDevicesView();
        }

        /// <summary>
        /// The grid is made visible first, so UpdateUpdateBaseView hides the check button and
        /// disables settings, and the question view opens inside the wizard.
        /// </summary>
        private void ShowStartWizard()
        {
            gridStartWizard.Visibility = Visibility.Visible;

            UpdateUpdateBaseView();

            ShowCheckDevicesWideView();
        }

        /// <summary>
        /// Exactly one wizard view is visible at a time. It is remembered as the active wizard view
        /// for saving and restoring.
        /// </summary>
        private void ShowStartWizardView(Border _bdrView)
        {
            HideStartWizardViews();
            _bdrView.Visibility = Visibility.Visible;
            m_bdActiveWideView = _bdrView;
        }

        /// <summary>
        /// Hides every standard view before showing the new one. This also clears the release
        /// notes, which is why callers refresh the notes after switching views.
        /// </summary>
        private void ShowView(Border _bdrView)
        {
            HideStandardViews();
            _bdrView.Visibility = Visibility.Visible;
            m_bdActiveView = _bdrView;
        }

        private void HideUpdateInfoView()
        {
            ucUpdateInfoView.Hide();
        }

        private void HideCheckDevicesFinishedWideView()
        {
            ucCheckDevicesFinishedWideView.Hide();
        }

        private void HideCheckDevicesWideView()
        {
            ucCheckDevicesWideView.Hide();
        }

        private void HideCheckDevicesProgressView()
        {
            ucCheckDevicesProgressView.Hide();
        }

        private void HideCheckDevicesProgressWideView()
        {
            ucCheckDevicesProgressWideView.Hide();
        }

        private void HideCloudInfoView()
        {
            ucCloudInfoView.Hide();
        }

        private void HideCloudInfoWideView()
        {
            ucCloudInfoWideView.Hide();
        }

        private void HideLoadDevicesProgressView()
        {
            ucLoadDevicesProgressView.Hide();
        }

        private void HideLoadDevicesProgressWideView()
        {
            ucLoadDevicesProgressWideView.Hide();
        }

        private void HidePrepareUpdateView()
        {
            ucPrepareUpdateView.Hide();
        }

        private void HidePreDownloadInfoView()
        {
            ucPreDownloadInfoView.Hide();
        }

        private void HidePreUpdateInfoView()
        {
            ucPreUpdateInfoView.Hide();
        }

        private void HideDLProgressView()
        {
            ucDLProgressView.Hide();
        }

        private void HideUpdateProgressView()
        {
            ucUpdateProgressView.Hide();
        }

        private void HideDLFinishedView()
        {
            ucDLFinishedView.Hide();
        }

        private void HideUpdateFinishedView()
        {
            ucUpdateFinishedView.Hide();
        }

        /// <summary>
        /// The release notes view is cleared rather than hidden, so HideStandardViews empties its
        /// content.
        /// </summary>
        private void HideReleaseNotes()
        {
            ucReleaseNotesView.Clear();
        }

        private void HideSchedulerView()
        {
            ucSchedulerView.Hide();
        }

        private void HideWaitProgressView()
        {
            ucWaitProgressView.Hide();
        }

        /// <summary>
        /// The scheduler view shows the planned time, the estimated duration and the number of
        /// devices to download.
        /// </summary>
        private void ShowSchedulerView()
        {
            Border view = ucSchedulerView.GetView();
            ShowView(view);
        }

        #region DLFinishedView events
        /// <summary>
        /// Closing the download finished view returns to the prepare or info view with refreshed
        /// release notes.
        /// </summary>
        private void OnDLFinishedView_BtnDLClose_Click(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            HideDLFinishedView();
            EnableAndUpdateViewsAfterFinishedViewClosed();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        #region UpdateFinishedView events
        private void OnUpdateFinishedView_BtnCloseClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            HideUpdateFinishedView();
            EnableAndUpdateViewsAfterFinishedViewClosed();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion
        /// <summary>
        /// The release notes are refreshed last, because showing the prepare or info view clears
        /// them.
        /// </summary>
        private void EnableAndUpdateViewsAfterFinishedViewClosed()
        {
            EnableDevicesViewAndUpdateBaseView(true);
            UpdateUpdateInfoOrPrepareUpdateView(true);
            UpdateReleaseNotesView();
        }

        private ushort? GetSelectedFirmwareVersion()
        {
            return ucPrepareUpdateView.GetSelectedFirmwareVersion();
        }

        /// <summary>
        /// Returns null for a null device. Otherwise the prepare view supplies the selected version
        /// as it applies to this device.
        /// </summary>
        private ushort? GetSelectedFirmwareVersionForDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                return null;
            }

            return ucPrepareUpdateView.GetSelectedFirmwareVersionAndCheckForDevice(_csDevice);
        }

        /// <summary>
        /// The use-latest entry is replaced by the newest application firmware that the update data
        /// holds for this device; any other selection is returned unchanged.
        /// </summary>
        private ushort? GetSelectedOrLatestFirmwareVersionForDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                return null;
            }

            ushort? wnSelectedOrLatestFirmwareVersion = GetSelectedFirmwareVersionForDevice(_csDevice);

            if (IsVersionForUseLatestVersion(wnSelectedOrLatestFirmwareVersion))
            {
                wnSelectedOrLatestFirmwareVersion = m_updateDataManager.GetLatestFirmwareAppVersionForDevice(_csDevice);
            }

            return wnSelectedOrLatestFirmwareVersion;
        }

        #region PreDownloadInfoView events
        /// <summary>
        /// An automatic-update download starts at once and ignores the scheduler. A manual
        /// download, and any other update type, uses the scheduler when it is enabled.
        /// </summary>
        private void OnPreDownloadInfoView_BtnContinueClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            var eUpdateType = ucPrepareUpdateView.GetSelectedUpdateType();
            switch (eUpdateType)
            {
                case EnumUpdateType.DownloadAndAutoUpdate:
                {
                    const bool fDownloadAndAutoUpdate = true;
                    StartDownload(fDownloadAndAutoUpdate);
                    break;
                }
                case EnumUpdateType.DownloadAndManualUpdate:
                default:
                {
                    if (ucPrepareUpdateView.IsSchedulerEnabled())
                    {
                        StartScheduledDownload();
                    }
                    else
                    {
                        const bool fDownloadAndAutoUpdate = false;
                        StartDownload(fDownloadAndAutoUpdate);
                    }
                    break;
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Canceling the pre-download info returns to the prepare or info view without starting
        /// anything.
        /// </summary>
        private void OnPreDownloadInfoView_BtnCloseClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            HidePreDownloadInfoView();
            EnableAndShowViewsAfterInfoViewCanceled();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        #region PreUpdateInfoView events
        /// <summary>
        /// Confirming the pre-update info starts the activation of the selected open-update
        /// devices.
        /// </summary>
        private void OnPreUpdateInfoView_BtnStartUpdateClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            DoUpdates();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void OnPreUpdateInfoView_BtnCloseClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            HidePreUpdateInfoView();
            EnableAndShowViewsAfterInfoViewCanceled();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        /// <summary>
        /// Re-enables the views, shows the prepare or info view and refreshes the release notes, in
        /// that order.
        /// </summary>
        private void EnableAndShowViewsAfterInfoViewCanceled()
        {
            EnableDevicesViewAndUpdateBaseView(true);
            UpdateUpdateInfoOrPrepareUpdateView(true);
            UpdateReleaseNotesView();
        }

        /// <summary>
        /// Public entry point: only selected devices that actually need the chosen firmware are
        /// downloaded, as filtered by GetSelectedDevicesForFWDownload.
        /// </summary>
        public void StartDownload(bool _fDownloadAndAutoUpdate = false)
        {
            List<ICSDevice> liDownloadSourceDevices = new List<ICSDevice>();
            GetSelectedDevicesForFWDownload(ref liDownloadSourceDevices);
            StartDownload(liDownloadSourceDevices, _fDownloadAndAutoUpdate);
        }

        private void StartDownload(List<ICSDevice> _liDevices, bool _fDownloadAndAutoUpdate = false)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            DoDownload(_liDevices, _fDownloadAndAutoUpdate);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Hides the pre-download info, fills the scheduler view with the device count, the chosen
        /// time and the last estimate, and starts the timer. A missing or past time fires the timer
        /// at once.
        /// </summary>
        private void StartScheduledDownload()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            HidePreDownloadInfoView();
            ShowSchedulerView();
            int nDevices = GetNumberOfDevicesForFWDownload();
            DateTime? dtnScheduler = ucPrepareUpdateView.GetSchedulerDateTime();

            UpdateSchedulerView(dtnScheduler, m_tsLastCalculatedDownloadDuration, nDevices);
            StartFWDownloadScheduler(dtnScheduler);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Counts the devices that need a download; the list itself is discarded.
        /// </summary>
        private int GetNumberOfDevicesForFWDownload()
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            return GetSelectedDevicesForFWDownload(ref liDevices);
        }

        /// <summary>
        /// Returns the remembered wizard view while the wizard is visible, and the remembered
        /// standard view otherwise.
        /// </summary>
        private Border GetActiveView()
        {
            Border bdrActiveView = m_bdActiveView;
            if (IsStartWizardVisible())
            {
                bdrActiveView = m_bdActiveWideView;
            }
            return bdrActiveView;
        }

        private bool HasActiveView()
        {
            bool fHasView = m_bdActiveView != null;
            if (IsStartWizardVisible())
            {
                fHasView = m_bdActiveWideView != null;
            }
            return fHasView;
        }

        /// <summary>
        /// Collapses the active view of the current mode and forgets it, so a later GetActiveView
        /// returns null for that mode.
        /// </summary>
        private void HideActiveView()
        {
            Border bdrView = GetActiveView();
            if (bdrView != null)
            {
                bdrView.Visibility = Visibility.Collapsed;
                if (IsStartWizardVisible())
                {
                    m_bdActiveWideView = null;
                }
                else
                {
                    m_bdActiveView = null;
                }
            }
        }

        private Border GetSavedActiveView()
        {
            return m_bdSavedActiveView;
        }

        private bool HasSavedActiveView()
        {
            return m_bdSavedActiveView != null;
        }

        private bool SaveActiveView()
        {
            bool fResult = false;

            Border bdrView = GetActiveView();
            if (bdrView != null)
            {
                m_bdSavedActiveView = bdrView;
                fResult = true;
            }

            return fResult;
        }

        /// <summary>
        /// Returns false and leaves the saved view untouched when the current mode has no active
        /// view.
        /// </summary>
        private bool SaveAndHideActiveView()
        {
            bool fResult = false;

            Border bdrView = GetActiveView();
            if (bdrView != null)
            {
                m_bdSavedActiveView = bdrView;
                HideActiveView();
                fResult = true;
            }

            return fResult;
        }

        /// <summary>
        /// Shows the saved view through the wizard or standard path, depending on the wizard's
        /// visibility at restore time, then forgets it. It returns false when nothing was saved.
        /// </summary>
        private bool RestoreLastActiveView()
        {
            bool fResult = false;

            Border bdrView = GetSavedActiveView();
            if (bdrView != null)
            {
                if (IsStartWizardVisible())
                {
                    ShowStartWizardView(bdrView);
                }
                else
                {
                    ShowView(bdrView);
                }

                m_bdSavedActiveView = null;
                fResult = true;
            }

            return fResult;
        }

        /// <summary>
        /// Replaces the caller's list with the devices chosen for download, ordered as the
        /// dictionary enumerates its keys, and returns their count.
        /// </summary>
        private int GetSelectedDevicesForFWDownload(ref List<ICSDevice> _liDevices)
        {
            Dictionary<ICSDevice, ushort> dicDevicesAndFirmwareVersion = new Dictionary<ICSDevice, ushort>();
            GetSelectedDevicesAndFWVersionForFWDownload(ref dicDevicesAndFirmwareVersion);
            _liDevices = new List<ICSDevice>(dicDevicesAndFirmwareVersion.Keys);
            return _liDevices.Count;
        }

        private int GetSelectedDevicesAndFWVersionForFWDownload(
            ref Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion)
        {
            return GetSelectedDevicesAndFWVersionForFWDownload(ref _dicDevicesAndFirmwareVersion, m_updateDataManager);
        }

        /// <summary>
        /// For each selected device in an allowed state, the selected or latest version is
        /// resolved. Devices whose version is invalid or whose installed version is unknown are
        /// skipped; update firmware not newer than the installed version is skipped, and so is
        /// downdate firmware whose unflagged version is not older. With 20 installed: update 20 is
        /// skipped, update 21 added, downdate 18 added, downdate 20 skipped.
        /// </summary>
        private int GetSelectedDevicesAndFWVersionForFWDownload(
            ref Dictionary<ICSDevice,ushort> _dicDevicesAndFirmwareVersion, IUpdateDataManager _updateDataManager)
        {
            _dicDevicesAndFirmwareVersion.Clear();

            List<ICSDevice> liSelectedDevices = new List<ICSDevice>();
            GetSelectedDevices(ref liSelectedDevices, EnumDeviceState.dsNoUpdate |
                                                      EnumDeviceState.dsOpenUpdate |
                                                      EnumDeviceState.dsUpdate |
                                                      EnumDeviceState.dsError |
                                                      EnumDeviceState.dsUpgrade |
                                                      EnumDeviceState.dsNewerFirmware);

            foreach (var csDevice in liSelectedDevices)
            {
                ushort? wnSelectedOrLatestFirmwareVersion = GetSelectedOrLatestFirmwareVersionForDevice(csDevice);
                if ((wnSelectedOrLatestFirmwareVersion.HasValue) &&
                    CSInterfaceObject.IsValidVersion(wnSelectedOrLatestFirmwareVersion.Value))
                {
                    ushort wSelectedOrLatestFirmwareVersion = wnSelectedOrLatestFirmwareVersion.Value;

                    ushort? wnInstalledFirmwareVersion = csDevice.GetInstalledFirmwareVersion();
                    
                    if (wnInstalledFirmwareVersion.HasValue)
                    {
                        ushort wInstalledFirmwareVersion = wnInstalledFirmwareVersion.Value;
                        bool fDownload = true;
                        if (_updateDataManager.IsFirmwareForUpdate(wSelectedOrLatestFirmwareVersion) && (wSelectedOrLatestFirmwareVersion <= wInstalledFirmwareVersion))
                        {
                            fDownload = false;
                        }
                        else if (_updateDataManager.IsFirmwareForDowndate(wSelectedOrLatestFirmwareVersion) && (_updateDataManager.GetVersionWithoutDowndateFlag(wSelectedOrLatestFirmwareVersion) >= wInstalledFirmwareVersion))
                        {
                            fDownload = false;
                        }

                        if (fDownload)
                        {
                            _dicDevicesAndFirmwareVersion.Add(csDevice, wSelectedOrLatestFirmwareVersion);
                        }
                    }
                }
            }

            return _dicDevicesAndFirmwareVersion.Count;
        }

        /// <summary>
        /// Reads selected open-update devices straight from the device manager's cache, after
        /// clearing the caller's list.
        /// </summary>
        private int GetSelectedDevicesWithOpenUpdate(ref List<ICSDevice> _liDevices)
        {
            _liDevices.Clear();

            m_deviceManager.GetSelectedDevicesFromCache(ref _liDevices, EnumDeviceState.dsOpenUpdate);

            return _liDevices.Count;
        }

        #region SchedulerView events
        /// <summary>
        /// Stops and disposes the timer, then returns to the prepare view with the controls
        /// enabled.
        /// </summary>
        private void OnSchedulerView_BtnCancelClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Download timer canceled");
            CancelActiveScheduler();
            HideSchedulerView();
            ShowPrepareUpdateView();
            EnableDevicesViewAndUpdateBaseView(true);
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Starts the scheduled download early by raising the timer now. It is ignored when no
        /// timer is running.
        /// </summary>
        private void OnSchedulerView_BtnStartDLClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' called", GetType().Name, new StackFrame().GetMethod().Name);
            if (!IsSchedulerStarted())
            {
                return;
            }
            m_timerFWDownloadScheduler.Raise(DateTime.Now);
        }
        #endregion

        private void OnPrepareUpdateView_BtnStartFactoryResetClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            DoFactoryReset();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Shows the progress view, builds the worker arguments from the download constants,
        /// applies the priority delay, locks the related buttons and views, clears the
        /// commissioning list and starts the worker. The completion handler releases the buttons
        /// again.
        /// </summary>
        private void DoDownload(List<ICSDevice> _liDevices, bool _fDownloadAndAutoUpdate = false)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            ShowDLProgressView();

            CSDownloadWorkerArgs args = new CSDownloadWorkerArgs(m_deviceManager, _liDevices,
                CSDLConst.nMAX_APDU_LENGTH, Knx.Ets.Sdk.Network.WriteOptions.NoVerify,
                Knx.Ets.Sdk.Network.ResourceAddressSpace.Entity, CSDLConst.nMAX_BLOCK_SIZE,
                CSDLConst.nINITIAL_PRIORITY, _fDownloadAndAutoUpdate);

            // Low priority sets the worker delay to 100, otherwise 0. The duration estimate adds
            // its 20 % buffer under the same condition.
            if (ucPrepareUpdateView.GetSelectedDownloadPriority() == EnumDownloadPriority.Low)
            {
                args.Delay = CSDLConst.nLOW_PRIORITY_DELAY;
            }
            else
            {
                args.Delay = CSDLConst.nHIGH_PRIORITY;
            }

            ucPreDownloadInfoView.EnableBtnContinue(false);
            ucPrepareUpdateView.EnableBtnStartUpdate(false);
            EnableDevicesViewAndUpdateBaseView(false);
            // Cleared so that the list gathers only the devices the progress handler flags during
            // this download.
            ClearListOfDevicesToBeCommissioned();

            m_download.DownloadWorker.DoDownload(args);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        /// <summary>
        /// Uses the S-record byte total that m_download holds from the last determine run.
        /// </summary>
        private TimeSpan CalculateDownloadDurationAfterDetermineAndAddSRecordDataForDownload()
        {
            ulong nTotalNumberOfBytesToDownload = m_download.GetTotalNumberOfSRecordDataBytes();
            return CalculateDownloadDurationWithLastTransmissionSpeed(nTotalNumberOfBytesToDownload);
        }
        
        /// <summary>
        /// The speed comes from the project's configured transmission speed, so the estimate
        /// changes when that setting changes.
        /// </summary>
        private TimeSpan CalculateDownloadDurationWithLastTransmissionSpeed(ulong _nTotalNumberOfBytesToDownload)
        {
            var dTransmissionSpeed = m_projectConfigParameters.KnxTransmissionSpeed.Value;
            return CalculateDownloadDuration(_nTotalNumberOfBytesToDownload, dTransmissionSpeed);
        }

        /// <summary>
        /// Estimate = bytes / transmission speed, in whole seconds, so the speed is taken as bytes
        /// per second. Example: 48,000 bytes at 80 gives 600 s (10 min). With Low priority 20 % is
        /// added, giving 720 s. Convert.ToInt32 rounds to the nearest integer, with halves going to
        /// even. A speed of zero makes the quotient infinite (NaN for zero bytes), and
        /// Convert.ToInt32 then throws OverflowException.
        /// </summary>
        private TimeSpan CalculateDownloadDuration(ulong _nTotalNumberOfBytesToDownload, double _dTransmissionSpeed)
        {
            // Dividing the ulong by a double gives a double number of seconds.
            var dTimeInSec = (_nTotalNumberOfBytesToDownload) / _dTransmissionSpeed;
            var tsTimespan = new TimeSpan(0, 0, Convert.ToInt32(dTimeInSec));

            if (ucPrepareUpdateView.GetSelectedDownloadPriority() == EnumDownloadPriority.Low)
            {
                var dTimeInSecPlusBuffer = (dTimeInSec) * CSDLConst.dLOW_PRIO_FACTOR;
                tsTimespan = new TimeSpan(0, 0, Convert.ToInt32(dTimeInSecPlusBuffer));
            }

            // Kept for the scheduler view, which shows the latest estimate without computing it
            // again.
            m_tsLastCalculatedDownloadDuration = tsTimespan;

            return tsTimespan;
        }

        /// <summary>
        /// Determines which selected open-update devices need commissioning when only their loaded
        /// firmware is activated.
        /// </summary>
        private void FillListOfDevicesToBeCommissionedActivationOnlyAsync()
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            GetSelectedDevicesWithOpenUpdate(ref liDevices);

            bool fActivationOnly = true;
            FillListOfDevicesToBeCommissionedAsync(liDevices, fActivationOnly);
        }

        /// <summary>
        /// Unlike the duration path, this passes the selected value unchanged, the factory-reset
        /// entry included; only a missing selection becomes the invalid version.
        /// </summary>
        private void FillListOfDevicesToBeCommissionedAsync(List<ICSDevice> _liDevices, bool _fActivationOnly = false)
        {
            ushort wSelectedFirmwareVersion = CSInterfaceObject.wVERSION_INVALID;

            ushort? wnSelectedFirmwareVersion = GetSelectedFirmwareVersion();
            if (wnSelectedFirmwareVersion.HasValue)
            {
                wSelectedFirmwareVersion = wnSelectedFirmwareVersion.Value;
            }

            bool fUseLatestVersion = IsVersionForUseLatestVersion(wnSelectedFirmwareVersion);

            FillListOfDevicesToBeCommissionedAsync(_liDevices, wSelectedFirmwareVersion, fUseLatestVersion, _fActivationOnly);
        }

        /// <summary>
        /// Disables the update buttons until OnDetermineDevicesToBeCommissioned_CompleteEvent
        /// re-enables them from its result.
        /// </summary>
        private void FillListOfDevicesToBeCommissionedAsync(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion,
            bool _fUseLatestVersion, bool _fActivationOnly)
        {
            ucPrepareUpdateView.UpdateViewUpdateFWButtons(false);

            m_updateDataManager.DetermineDevicesToBeCommissionedWorker.DoDetermineDevicesToBeCommissioned(_liDevices, _wSelectedFirmwareVersion, _fUseLatestVersion, _fActivationOnly);
        }

        private ushort? GetFWVersionForDevice(ICSDevice _csDevice, bool _fActivationOnly = false)
        {
            ushort? wnVersion;
            if (_fActivationOnly && (_csDevice.Info != null) && (_csDevice.Info.State == EnumDeviceState.dsOpenUpdate))
            {
                wnVersion = _csDevice.GetLoadedFirmwareVersion();
            }
            else
            {
                wnVersion = GetSelectedOrLatestFirmwareVersionForDevice(_csDevice);
            }
            return wnVersion;
        }

        /// <summary>
        /// Shows the time left for the current device and in total, and the devices left out of the
        /// total. For the reported device it refreshes the tree entry and adds the device to the
        /// commissioning list when the event flags ETS commissioning.
        /// </summary>
        private void OnDownload_Download_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                DLProgressEventArgs eventArgs = e.UserState as DLProgressEventArgs;

                if (eventArgs.ProgressInfoDuo != null)
                {
                    CSProgressInfoDuo progressInfo = eventArgs.ProgressInfoDuo;

                    ucDLProgressView.SetDurationValues(
                        HelperViews.GenerateTimeDurationString(progressInfo.InfoDevice.TimeLeft,
                            EnumTimeDurationUnit.Minutes),
                        HelperViews.GenerateTimeDurationString(progressInfo.InfoTotal.TimeLeft,
                            EnumTimeDurationUnit.Minutes));
                    ucDLProgressView.SetDevicesValue(GenerateElementProgressString(
                        progressInfo.InfoTotal.TransmittedDevices, progressInfo.InfoTotal.TotalDevices));
                }

                if (eventArgs.Device != null)
                {
                    ICSDevice csDevice = eventArgs.Device;

                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);
                    ucDevicesView.UpdateTreeViewItemFirmwareOfDevice(csDevice);

                    if (eventArgs.EtsCommissioning)
                    {
                        AddDeviceToListOfDevicesToBeCommissioned(csDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the remaining devices, refreshes the reported device's state and firmware in the
        /// tree and collects devices flagged for ETS commissioning.
        /// </summary>
        private void OnDownload_UpdateFirmware_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (e.UserState != null)
            {
                UpdateProgressEventArgs eventArgs = e.UserState as UpdateProgressEventArgs;

                ucUpdateProgressView.SetHintText(Properties.Resources.sLbHintUpdateProgress);
                string sDevicesValue = GenerateElementProgressString((uint)eventArgs.CompletedDevices,
                    (uint)eventArgs.OverallDevices);
                ucUpdateProgressView.SetDevicesValue(sDevicesValue);
                ucUpdateProgressView.ShowDevices();

                if (eventArgs.Device != null)
                {
                    ICSDevice csDevice = eventArgs.Device;

                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);
                    ucDevicesView.UpdateTreeViewItemFirmwareOfDevice(csDevice);

                    if (eventArgs.EtsCommissioning)
                    {
                        AddDeviceToListOfDevicesToBeCommissioned(csDevice);
                    }
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// An error or a cancel shows the finished view at once, the cancel path with the
        /// commissioning list. A result with devices that can be checked after the update starts
        /// the restart wait and passes the result through; without such devices the finished view
        /// appears directly. The action buttons are re-enabled in all cases.
        /// </summary>
        private void OnDownload_UpdateFirmware_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Update was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, false, false);
                SendDebugMessageAck("Button", "btnStartUpdate", 255, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Update was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    eFinishedState, false, false, false);
                SendDebugMessageAck("Button", "btnStartUpdate", 255, false);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                CSUpdateFirmwareWorkerResult result = e.Result as CSUpdateFirmwareWorkerResult;
                // Devices that can be checked need a restart wait and a follow-up check, so the
                // finished view is shown only after those steps.
                if ((result.CheckableDevicesAfterUpdate != null) && (result.CheckableDevicesAfterUpdate.Count > 0))
                {
                    DoWaitForRestartOfDevices(result.MaxActivationDurationInSeconds, result);
                }
                else
                {
                    ucUpdateFinishedView.UpdateView(result.CountFailedDevices,
                        GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                        result.IsAtLeastOneDowndate, eFinishedState, false, false, false);
                    ShowUpdateFinishedView();
                    SendDebugMessageAck("Button", "btnStartUpdate", 255, true);
                }
            }

            // Also covers the case with no error, no cancel and no result, in which the view keeps
            // whatever content it had.
            if (eFinishedState != EnumFinishedState.OK)
            {
                ShowUpdateFinishedView();
            }

            // Re-enables the buttons that DoUpdates disabled. SetButtonIsEnabled moves to the UI
            // thread if needed.
            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), true);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Besides the count and tree refresh, each processed device is deselected in the tree and
        /// added to the commissioning list when flagged.
        /// </summary>
        private void OnDownload_FactoryReset_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (e.UserState != null)
            {
                UpdateProgressEventArgs eventArgs = e.UserState as UpdateProgressEventArgs;

                ucUpdateProgressView.SetHintText(Properties.Resources.sLbHintUpdateProgress);
                string sDevicesValue = GenerateElementProgressString((uint)eventArgs.CompletedDevices,
                    (uint)eventArgs.OverallDevices);
                ucUpdateProgressView.SetDevicesValue(sDevicesValue);
                ucUpdateProgressView.ShowDevices();

                if (eventArgs.Device != null)
                {
                    ICSDevice csDevice = eventArgs.Device;

                    ucDevicesView.DeselectTreeViewItemCorrespondingToDeviceWithoutNotification(csDevice);
                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);
                    ucDevicesView.UpdateTreeViewItemFirmwareOfDevice(csDevice);

                    if (eventArgs.EtsCommissioning)
                    {
                        AddDeviceToListOfDevicesToBeCommissioned(csDevice);
                    }
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Shows the finished view for every outcome, with the factory-reset flag set, and releases
        /// the action buttons.
        /// </summary>
        private void OnDownload_FactoryReset_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fFactoryReset = true;
            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Factory reset was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, fFactoryReset, false, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Factory reset was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    eFinishedState, fFactoryReset, false, false);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                CSFactoryResetWorkerResult result = e.Result as CSFactoryResetWorkerResult;

                ucUpdateFinishedView.UpdateView(result.CountFailedDevices,
                    GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    false, eFinishedState, fFactoryReset, false, false);
            }

            ShowUpdateFinishedView();

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), true);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Only the tree state is refreshed for restarted devices; a restart does not add to the
        /// commissioning list.
        /// </summary>
        private void OnDownload_RestartDevices_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (e.UserState != null)
            {
                UpdateProgressEventArgs eventArgs = e.UserState as UpdateProgressEventArgs;

                ucUpdateProgressView.SetHintText(Properties.Resources.sLbHintUpdateProgress);
                string sDevicesValue = GenerateElementProgressString((uint)eventArgs.CompletedDevices,
                    (uint)eventArgs.OverallDevices);
                ucUpdateProgressView.SetDevicesValue(sDevicesValue);
                ucUpdateProgressView.ShowDevices();

                if (eventArgs.Device != null)
                {
                    ICSDevice csDevice = eventArgs.Device;

                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Restart outcomes set the restart flag in the finished view and never include a
        /// commissioning list.
        /// </summary>
        private void OnDownload_RestartDevices_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Restart of devices was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, true, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Restart of devices was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, true, false);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                CSRestartDevicesWorkerResult result = e.Result as CSRestartDevicesWorkerResult;

                ucUpdateFinishedView.UpdateView(result.CountFailedDevices, string.Empty, false, eFinishedState,
                    false, true, false);
            }

            ShowUpdateFinishedView();

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), true);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Only a full unload deselects the device in the tree; devices flagged for ETS
        /// commissioning are collected either way.
        /// </summary>
        private void OnDownload_UnloadDevices_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (e.UserState != null)
            {
                UnloadDevicesProgressEventArgs eventArgs = e.UserState as UnloadDevicesProgressEventArgs;

                ucUpdateProgressView.SetHintText(Properties.Resources.sLbHintUpdateProgress);
                string sDevicesValue = GenerateElementProgressString((uint)eventArgs.CompletedDevices,
                    (uint)eventArgs.OverallDevices);
                ucUpdateProgressView.SetDevicesValue(sDevicesValue);
                ucUpdateProgressView.ShowDevices();

                if (eventArgs.Device != null)
                {
                    ICSDevice csDevice = eventArgs.Device;

                    if (eventArgs.FullUnload)
                    {
                        ucDevicesView.DeselectTreeViewItemCorrespondingToDeviceWithoutNotification(csDevice);
                    }

                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);

                    if (eventArgs.EtsCommissioning)
                    {
                        AddDeviceToListOfDevicesToBeCommissioned(csDevice);
                    }
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Unload outcomes set the unload flag in the finished view; cancel and success include the
        /// commissioning list.
        /// </summary>
        private void OnDownload_UnloadDevices_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Unload of devices was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, false, true);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Unload of devices was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    eFinishedState, false, false, true);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                CSUnloadDevicesWorkerResult result = e.Result as CSUnloadDevicesWorkerResult;

                ucUpdateFinishedView.UpdateView(result.CountFailedDevices,
                    GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    false, eFinishedState, false, false, true);
            }

            ShowUpdateFinishedView();

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), true);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Shows the remaining wait time in minutes.
        /// </summary>
        private void OnDownload_Wait_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (e.UserState != null)
            {
                WaitProgressEventArgs eventArgs = e.UserState as WaitProgressEventArgs;

                ucWaitProgressView.SetHintText(Properties.Resources.sLbHintWaitForRestartOfDevices);
                SetWaitProgress(eventArgs.RemainingTimeToWaitInSeconds);
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// On success, the passed-through update result decides the next step: devices that can be
        /// checked start a check in UpdateFinished mode without hardware verification, and the
        /// finished view follows when that check completes; otherwise the finished view is shown
        /// now.
        /// </summary>
        private void OnDownload_Wait_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Waiting was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, false, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Waiting was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                    eFinishedState, false, false, false);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                CSWaitWorkerResult result = e.Result as CSWaitWorkerResult;
                if (result.ObjectPassThrough != null)
                {
                    CSUpdateFirmwareWorkerResult updateFimwareResult =
                        result.ObjectPassThrough as CSUpdateFirmwareWorkerResult;
                    if (updateFimwareResult != null)
                    {
                        var liCheckableDevicesAfterUpdate = updateFimwareResult.CheckableDevicesAfterUpdate;
                        if ((liCheckableDevicesAfterUpdate != null) && (liCheckableDevicesAfterUpdate.Count > 0))
                        {
                            // UpdateFinished handlers merge the check's failures with the update's
                            // own failures before the finished view is shown.
                            RegisterEventHandlerOfCheckDevicesProgressChangedAndCompleted(m_download, EnumDeviceUpdateViewId.UpdateFinished);
                            DoCheckDeviceStatus(liCheckableDevicesAfterUpdate, false, updateFimwareResult);
                        }
                        else
                        {
                            ucUpdateFinishedView.UpdateView(updateFimwareResult.CountFailedDevices,
                                GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress),
                                updateFimwareResult.IsAtLeastOneDowndate, eFinishedState, false, false, false);
                            ShowUpdateFinishedView();
                        }
                    }
                }
            }

            if (eFinishedState != EnumFinishedState.OK)
            {
                ShowUpdateFinishedView();
            }

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), true);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), true);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        /// <summary>
        /// The ETS project's device collection changed. A plain WPF message box shows the resource
        /// text formatted with the application name and two line breaks.
        /// </summary>
        private void OnDeviceManager_DeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            System.Windows.MessageBox.Show(string.Format(Properties.Resources.sInfoDontChangeEtsProject,
                    GetAppName(), Environment.NewLine + Environment.NewLine), Properties.Resources.sCaptionInfo, System.Windows.MessageBoxButton.OK);
        }

        private void OnDeviceManager_DevicesCacheChanged(object sender, NotifyCollectionChangedEventArgs e)
        {}

        /// <summary>
        /// Runs after every load, whatever its outcome. It re-enables the views if no worker is
        /// busy and hides the load progress; in the wizard it returns to the check-devices
        /// question, and UpdateDevicesView reloads the tree and refreshes the other views.
        /// </summary>
        private void OnDeviceManager_LoadDevicesComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            EnableDevicesViewAndUpdateBaseViewIfPossible(true);

            if (IsStartWizardVisible())
            {
                HideLoadDevicesProgressWideView();
                ShowCheckDevicesWideView();
            }
            else
            {
                HideLoadDevicesProgressView();
            }

            UpdateDevicesView();
        }

        /// <summary>
        /// Only the processed and total counts reach the progress text, shown as devices left out
        /// of the total.
        /// </summary>
        private void OnDeviceManager_LoadDevicesProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage >= 0)
            {
                ShowDebugMsg("{0}% der Geräte geladen", e.ProgressPercentage);
            }

            if (e.UserState != null)
            {
                LoadDevicesFromEtsProjectProgressEventArgs eventArgs = e.UserState as LoadDevicesFromEtsProjectProgressEventArgs;

                int nNumberOfTotalDevices = eventArgs.NumberOfTotalDevices;
                int nNumberOfSkippedDevices = eventArgs.NumberOfSkippedDevices;
                int nNumberOfProcessedDevices = eventArgs.NumberOfProcessedDevices;
                int nNumberOfDevices = eventArgs.NumberOfDevices;

                SetLoadDevicesProgress(nNumberOfTotalDevices, nNumberOfProcessedDevices, nNumberOfSkippedDevices, nNumberOfDevices);
            }
        }

        /// <summary>
        /// Reports how many elements are left, not how many are done: 3 done out of 10 gives "7 /
        /// 10". The subtraction is done in unsigned arithmetic before the cast to int.
        /// </summary>
        private string GenerateElementProgressString(uint _nNumberOfElementsDone, uint _nTotalNumberOfElements)
        {
            int nNumberOfElementsLeft = (int)(_nTotalNumberOfElements - _nNumberOfElementsDone);

            return string.Format(sFORMAT_ELEMENTS_PROGRESS, nNumberOfElementsLeft, _nTotalNumberOfElements);
        }

        /// <summary>
        /// An error shows DownloadError with zero counts. A cancel copies the commissioning list
        /// into the activation-only list and shows DownloadCancel. Otherwise the state is
        /// DownloadOK with the result's counts, and the download counts as successful only when no
        /// device failed.
        /// </summary>
        private void OnDownload_Download_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            var liFailedDevices = new List<ICSDevice>();
            var liSuccessfulDevices = new List<ICSDevice>();
            var bDoUpdate = false;
            var eDLFinishedState = EnumDLReadyState.Unknown;
            var fIsDownloadSuccessful = false;

            if (e.Error != null)
            {
                string sInfoMessage = "Download was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eDLFinishedState = EnumDLReadyState.DownloadError;
                ucDLFinishedView.UpdateView(0, 0, eDLFinishedState);
                SendDebugMessageAck("Button", "btnStartDownload", 255, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Download was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eDLFinishedState = EnumDLReadyState.DownloadCancel;
                AddDevicesToListOfDevicesToBeCommissionedActivationOnly(m_liDevicesToBeCommissioned);
                ucDLFinishedView.UpdateView(0, 0, eDLFinishedState);
                SendDebugMessageAck("Button", "btnStartDownload", 255, false);
            }
            else
            {
                // With a null result both lists stay empty and no update is requested, so the
                // outcome counts as a successful download with zero devices.
                if (e.Result != null)
                {
                    var downloadworkerresult = e.Result as CSDownloadWorkerResult;
                    liFailedDevices = downloadworkerresult.FailedDevices;
                    liSuccessfulDevices = downloadworkerresult.SuccessfulDevices;
                    bDoUpdate = downloadworkerresult.DoUpdate;
                }

                eDLFinishedState = EnumDLReadyState.DownloadOK;
                // After a download, the devices flagged for commissioning become the
                // activation-only list for the following activation step.
                AddDevicesToListOfDevicesToBeCommissionedActivationOnly(m_liDevicesToBeCommissioned);
                ucDLFinishedView.UpdateView(liSuccessfulDevices.Count, liFailedDevices.Count, eDLFinishedState);

                if (liFailedDevices.Count > 0)
                {
                    ShowDebugMsg("Mindestens ein Download ist fehlgeschlagen");
                    SendDebugMessageAck("Button", "btnStartDownload", 255, false);
                }
                else
                {
                    ShowDebugMsg("Download abgeschlossen");
                    SendDebugMessageAck("Button", "btnStartDownload", 255, true);
                    fIsDownloadSuccessful = true;
                }
            }

            // Clears the progress texts, re-enables Continue and enables Start Update only after a
            // fully successful download.
            ucDLProgressView.SetDurationValues(string.Empty, string.Empty);
            ucDLProgressView.SetDevicesValue(string.Empty);
            ucPreDownloadInfoView.EnableBtnContinue(true);
            ucPrepareUpdateView.EnableBtnStartUpdate(fIsDownloadSuccessful);
            ShowDLFinishedView();

            // For an automatic-update download, activation of the successfully downloaded devices
            // starts right after the finished view is shown.
            if (fIsDownloadSuccessful)
            {
                if (bDoUpdate)
                {
                    DoUpdates(liSuccessfulDevices);
                }
            }

            // Drops the S-record data after every outcome, so the next estimate needs a new
            // determine run.
            m_download.RemoveAllSRecordData();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Cancels a running commissioning determination, locks the views and switches from the
        /// prepare view to the pre-download info view.
        /// </summary>
        private void OnPrepareUpdateView_BtnStartDLClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_updateDataManager.DetermineDevicesToBeCommissionedWorker.DoCancelIfIsBusy();
            EnableDevicesViewAndUpdateBaseView(false);
            HidePrepareUpdateView();
            ShowPreDownloadInfoView();
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Cancels a running download estimate. If the activation-only list has entries, or a
        /// selected open-update device has a downdate loaded, the pre-update info view is shown
        /// first; otherwise activation starts at once.
        /// </summary>
        private void OnPrepareUpdateView_BtnStartUpdateClick(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            m_download.DetermineSRecordDataForDownloadWorker.DoCancelIfIsBusy();

            List<ICSDevice> liDevices = new List<ICSDevice>();
            GetSelectedDevicesWithOpenUpdate(ref liDevices);

            var bListContainsOneDeviceWithLoadedDowndate = CSDeviceManager.ListContainsOneDeviceWithLoadedDowndate(liDevices);

            if (IsListOfDevicesToBeCommissionedActivationOnlyEmpty() == false || bListContainsOneDeviceWithLoadedDowndate)
            {
                EnableDevicesViewAndUpdateBaseView(false);
                HidePrepareUpdateView();
                ShowPreUpdateInfoView(bListContainsOneDeviceWithLoadedDowndate);
            }
            else
            {
                DoUpdates();
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Applies the same decision as the prepare view's update button, but for continuing after
        /// the download finished view.
        /// </summary>
        private void OnDLFinishedView_BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            List<ICSDevice> liDevices = new List<ICSDevice>();
            GetSelectedDevicesWithOpenUpdate(ref liDevices);

            var bListContainsOneDeviceWithLoadedDowndate = CSDeviceManager.ListContainsOneDeviceWithLoadedDowndate(liDevices);

            if (IsListOfDevicesToBeCommissionedActivationOnlyEmpty() == false || bListContainsOneDeviceWithLoadedDowndate)
            {
                HideDLFinishedView();
                ShowPreUpdateInfoView(bListContainsOneDeviceWithLoadedDowndate);
            }
            else
            {
                DoUpdates();
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Null stands for the currently selected devices.
        /// </summary>
        private void DoFactoryReset()
        {
            DoFactoryReset((ICSDevice)null);
        }

        /// <summary>
        /// Only devices in one of the six listed states are reset. Error and unknown are not in the
        /// mask, and a single device that does not match gives an empty list, so nothing happens.
        /// </summary>
        private void DoFactoryReset(ICSDevice _csDevice)
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            EnumDeviceState eStates = (EnumDeviceState.dsNoUpdate | EnumDeviceState.dsOpenUpdate | EnumDeviceState.dsUpdate | EnumDeviceState.dsUpdateSecure | EnumDeviceState.dsUpgrade | EnumDeviceState.dsNewerFirmware);
            if (_csDevice == null)
            {
                GetSelectedDevices(ref liDevices, eStates);
            }
            else
            {
                if (_csDevice.IsMatchDevice(true, eStates))
                {
                    liDevices.Add(_csDevice);
                }
            }

            DoFactoryReset(liDevices);
        }

        /// <summary>
        /// A null or empty list does nothing. Otherwise the action buttons and views are locked,
        /// the progress view is shown, the commissioning list is cleared and the worker starts.
        /// </summary>
        private void DoFactoryReset(List<ICSDevice> _liDevices)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (_liDevices == null)
            {
                return;
            }

            if (_liDevices.Count <= 0)
            {
                return;
            }

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), false);

            EnableDevicesViewAndUpdateBaseView(false);
            ShowUpdateProgressView();
            ClearListOfDevicesToBeCommissioned();

            m_download.FactoryResetWorker.DoFactoryReset(_liDevices);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Activates only the selected devices whose state is open update, meaning their firmware
        /// is already loaded.
        /// </summary>
        public void DoUpdates()
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            GetSelectedDevices(ref liDevices, EnumDeviceState.dsOpenUpdate);

            DoUpdates(liDevices);
        }

        /// <summary>
        /// Same guards and locking as the factory reset. The completion handler may then wait for
        /// restarts and check the devices.
        /// </summary>
        private void DoUpdates(List<ICSDevice> _liDevices)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (_liDevices == null)
            {
                return;
            }

            if (_liDevices.Count <= 0)
            {
                return;
            }

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), false);

            EnableDevicesViewAndUpdateBaseView(false);
            ShowUpdateProgressView();
            ClearListOfDevicesToBeCommissioned();

            m_download.UpdateFirmwareWorker.DoUpdateFirmware(_liDevices);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Uses the same state mask as the factory reset. Null restarts all matching selected
        /// devices.
        /// </summary>
        public void DoRestart(ICSDevice _csDevice)
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            EnumDeviceState eStates = (EnumDeviceState.dsNoUpdate | EnumDeviceState.dsOpenUpdate | EnumDeviceState.dsUpdate | EnumDeviceState.dsUpdateSecure | EnumDeviceState.dsUpgrade | EnumDeviceState.dsNewerFirmware);
            if (_csDevice == null)
            {
                GetSelectedDevices(ref liDevices, eStates);
            }
            else
            {
                if (_csDevice.IsMatchDevice(true, eStates))
                {
                    liDevices.Add(_csDevice);
                }
            }

            DoRestart(liDevices);
        }
        
        /// <summary>
        /// Unlike update, reset and unload, a restart leaves the commissioning list untouched.
        /// </summary>
        public void DoRestart(List<ICSDevice> _liDevices)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            if (_liDevices == null)
            {
                return;
            }

            if (_liDevices.Count <= 0)
            {
                return;
            }

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), false);

            EnableDevicesViewAndUpdateBaseView(false);
            ShowUpdateProgressView();

            m_download.RestartDevicesWorker.DoRestartDevices(_liDevices);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Uses the same state mask as restart and reset. _fFullUnload is passed through to the
        /// worker.
        /// </summary>
        public void DoUnload(ICSDevice _csDevice, bool _fFullUnload)
        {
            List<ICSDevice> liDevices = new List<ICSDevice>();
            EnumDeviceState eStates = (EnumDeviceState.dsNoUpdate | EnumDeviceState.dsOpenUpdate | EnumDeviceState.dsUpdate | EnumDeviceState.dsUpdateSecure | EnumDeviceState.dsUpgrade | EnumDeviceState.dsNewerFirmware);
            if (_csDevice == null)
            {
                GetSelectedDevices(ref liDevices, eStates);
            }
            else
            {
                if (_csDevice.IsMatchDevice(true, eStates))
                {
                    liDevices.Add(_csDevice);
                }
            }

            DoUnload(liDevices, _fFullUnload);
        }

        /// <summary>
        /// A null or empty list does nothing. Otherwise the buttons and views are locked, the
        /// commissioning list is cleared and the unload worker starts.
        /// </summary>
        public void DoUnload(List<ICSDevice> _liDevices, bool _fFullUnload)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            if (_liDevices == null)
            {
                return;
            }

            if (_liDevices.Count <= 0)
            {
                return;
            }

            SetButtonIsEnabled(ucPrepareUpdateView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnStartUpdate(), false);
            SetButtonIsEnabled(ucPreUpdateInfoView.GetBtnClose(), false);

            EnableDevicesViewAndUpdateBaseView(false);
            ShowUpdateProgressView();
            ClearListOfDevicesToBeCommissioned();

            m_download.UnloadDevicesWorker.DoUnloadDevices(_liDevices, _fFullUnload);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private bool IsListOfDevicesToBeCommissionedEmpty()
        {
            return m_liDevicesToBeCommissioned.Count <= 0;
        }

        private bool IsListOfDevicesToBeCommissionedActivationOnlyEmpty()
        {
            return m_liDevicesToBeCommissionedActivationOnly.Count <= 0;
        }

        private void ClearListOfDevicesToBeCommissioned()
        {
            m_liDevicesToBeCommissioned.Clear();
        }

        private void ClearListOfDevicesToBeCommissionedActivationOnly()
        {
            m_liDevicesToBeCommissionedActivationOnly.Clear();
        }

        /// <summary>
        /// Shared by both check modes: it refreshes the reported device's state and firmware in the
        /// tree and updates the progress count.
        /// </summary>
        private void CheckDevicesProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage >= 0)
            {
                ShowDebugMsg("{0}% der Geräte geprüft", e.ProgressPercentage);
            }

            if (e.UserState != null)
            {
                CheckDevicesProgressEventArgs eventArgs = e.UserState as CheckDevicesProgressEventArgs;

                ICSDevice device = eventArgs.Device;
                ucDevicesView.UpdateTreeViewItemStateOfDevice(device);
                ucDevicesView.UpdateTreeViewItemFirmwareOfDevice(device);
                SetCheckDevicesProgress(eventArgs.NumberOfCompletedDevices, eventArgs.NumberOfOverallDevices);
            }
        }

        private void OnDownload_CheckDevices_Base_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            CheckDevicesProgressChanged(sender, e);
        }

        /// <summary>
        /// Before the worker's next status check, a device still in error state is reset to
        /// unknown, and a loaded downdate is removed from the FailedDevices dictionary carried by
        /// the event. A device with an open update is marked open update and added to that
        /// dictionary. The tree is refreshed only if the state changed, and the device is always
        /// deselected.
        /// </summary>
        private void OnDownload_CheckDevices_UpdateFinished_ProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            CheckDevicesProgressEventArgs eventArgs = e.UserState as CheckDevicesProgressEventArgs;
            if ((eventArgs != null) && (eventArgs.Device != null))
            {
                var csDevice = eventArgs.Device;
                var dicFailedDevices = eventArgs.FailedDevices;

                CheckDevicesProgressChanged(sender, e);

                //For devices, which are necessary for update after resetting, but which were reported bad in update status,
                //during corresponding check just before resetting.
                //After the update of these devices an CheckDevices is started. These devices must be updated with their loaded state.
                var eDeviceStateBeforeCheck = csDevice.Info.State;
                if (eDeviceStateBeforeCheck == EnumDeviceState.dsError)
                {
                    //reset state, so that state will be set correctly by following CheckDevices
                    csDevice.SetDeviceState(EnumDeviceState.dsUnknown);

                    if (csDevice.Info.LoadedFirmwareType == EnumLoadedFirmwareType.Downdate)
                    {
                        var sDeviceId = csDevice.Device.Id;
                        if (dicFailedDevices.ContainsKey(sDeviceId))
                        {
                            dicFailedDevices.Remove(sDeviceId);
                        }
                    }
                }
                else if (csDevice.IsUpdateOpen() == true)
                {
                    csDevice.Info.State = EnumDeviceState.dsOpenUpdate;

                    var sDeviceId = csDevice.Device.Id;
                    if (!dicFailedDevices.ContainsKey(sDeviceId))
                    {
                        dicFailedDevices.Add(sDeviceId, csDevice);
                    }
                }

                // The state was read after the shared progress handler ran, so this compares it
                // with the value the edits above may have changed.
                if (eDeviceStateBeforeCheck != csDevice.Info.State)
                {   
                    ucDevicesView.UpdateTreeViewItemStateOfDevice(csDevice);
                    ucDevicesView.UpdateTreeViewItemFirmwareOfDevice(csDevice);
                }

                ucDevicesView.DeselectTreeViewItemCorrespondingToDeviceWithoutNotification(csDevice);
            }
        }

        /// <summary>
        /// Maps the check outcome to a finished state: error, canceled, error when any device
        /// failed, OK otherwise, and Unknown when there is no result. In the wizard, a cancel
        /// resets the device states and returns to the question view, and any other outcome shows
        /// the wizard's finished view.
        /// </summary>
        private EnumFinishedState CheckDevicesComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowDebugMsg("Alle Geräte geprüft");

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "CheckDevices was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucCheckDevicesFinishedWideView.UpdateView(eFinishedState);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "CheckDevices was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
            }
            else
            {
                if (e.Result != null)
                {
                    var checkDevicesResult = e.Result as CSCheckDevicesWorkerResult;
                    if (checkDevicesResult.FailedDevices.Count > 0)
                    {
                        ShowDebugMsg("Mindestens eine Geräteprüfung ist fehlgeschlagen");
                        eFinishedState = EnumFinishedState.Error;
                    }
                    else
                    {
                        ShowDebugMsg("Geräteprüfung abgeschlossen");
                        eFinishedState = EnumFinishedState.OK;
                    }
                }

                ucCheckDevicesFinishedWideView.UpdateView(eFinishedState);
            }

            if (IsStartWizardVisible())
            {
                HideCheckDevicesProgressView();

                if (eFinishedState == EnumFinishedState.Canceled)
                {
                    ResetStateOfDevicesAndUpdateDevicesView();
                    ShowCheckDevicesWideView();
                }
                else
                {
                    ShowCheckDevicesFinishedWideView();
                }
            }

            return eFinishedState;
        }

        /// <summary>
        /// Re-enables the views and refreshes them for every outcome; the acknowledgement reports
        /// success only for an OK outcome.
        /// </summary>
        private void OnDownload_CheckDevices_Base_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            EnumFinishedState eFinishedState = CheckDevicesComplete(sender, e);
            EnableDevicesViewAndUpdateBaseView(true);
            UpdateAllViewsExceptDevicesView();

            bool fSendDebugMessageAck = (eFinishedState == EnumFinishedState.OK);
            SendDebugMessageAck("Button", "btnCheckDevices", 255, fSendDebugMessageAck);
        }

        /// <summary>
        /// Keeps only the failed devices whose loaded firmware is an update, and takes them out of
        /// the commissioning list. A loaded downdate only sets the downdate flag, and devices with
        /// no loaded firmware are dropped. The failed count is the kept devices plus the update's
        /// own failures, so one kept device and two update failures give 3; outside the result path
        /// it stays -1.
        /// </summary>
        private void OnDownload_CheckDevices_UpdateFinished_CompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            var nCountFailedDevices = -1;
            var fIsAtLeastOneDowndate = false;
            List<ICSDevice> liDevicesToBeCommissioned = null;

            EnumFinishedState eFinishedState = EnumFinishedState.Unknown;
            if (e.Error != null)
            {
                string sInfoMessage = "Update was canceled because of an error";
                string sFuncName = String.Format("Function '{0}.{1}(...)' " + sInfoMessage, GetType().Name,
                    new StackFrame().GetMethod().Name);
                ShowDebugMsg(sInfoMessage);
                ShowDebugMsg(e.Error.Message);
                m_log.Error(sFuncName);
                m_log.Error(e.Error.Message);

                eFinishedState = EnumFinishedState.Error;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, false, false);
            }
            else if (e.Cancelled)
            {
                string sInfoMessage = "Update was canceled by user";
                ShowDebugMsg(sInfoMessage);
                m_log.Info(sInfoMessage);

                eFinishedState = EnumFinishedState.Canceled;
                ucUpdateFinishedView.UpdateView(eFinishedState, false, false, false);
            }
            else if (e.Result != null)
            {
                eFinishedState = EnumFinishedState.OK;
                var checkdevicesresult = e.Result as CSCheckDevicesWorkerResult;
                var updatefirmwareresult = checkdevicesresult.ObjectPassThrough as CSUpdateFirmwareWorkerResult;
                if ((checkdevicesresult != null) && (updatefirmwareresult != null))
                {
                    Dictionary<string, ICSDevice> dicFailedDevices = checkdevicesresult.FailedDevices;
                    Dictionary<string, ICSDevice> dicDevicesToKeep = new Dictionary<string, ICSDevice>();
                    foreach (KeyValuePair<string, ICSDevice> keyValuePair in dicFailedDevices)
                    {
                        var sDeviceId = keyValuePair.Key;
                        var csDevice = keyValuePair.Value;
                        switch (csDevice.Info.LoadedFirmwareType)
                        {
                            case EnumLoadedFirmwareType.Update:
                            {
                                if (dicDevicesToKeep.ContainsKey(sDeviceId) == false)
                                {
                                    dicDevicesToKeep.Add(sDeviceId, csDevice);

                                    if ((m_liDevicesToBeCommissioned != null) &&
                                        (m_liDevicesToBeCommissioned.Contains(csDevice)))
                                    {
                                        m_liDevicesToBeCommissioned.Remove(csDevice);
                                    }
                                }
                                break;
                            }
                            case EnumLoadedFirmwareType.Downdate:
                            {
                                fIsAtLeastOneDowndate = true;
                                break;
                            }
                            case EnumLoadedFirmwareType.None:
                            {
                                break;
                            }
                        }
                    }
                    // Rebuilds the same dictionary object in place, so the worker result now holds
                    // only the devices kept above.
                    dicFailedDevices.Clear();
                    foreach (KeyValuePair<string, ICSDevice> keyValuePair in dicDevicesToKeep)
                    {
                        var sDeviceId = keyValuePair.Key;
                        var csDevice = keyValuePair.Value;
                        dicFailedDevices.Add(sDeviceId, csDevice);
                    }

                    if (m_liDevicesToBeCommissioned != null)
                    {
                        liDevicesToBeCommissioned = m_liDevicesToBeCommissioned;
                    }

                    nCountFailedDevices = dicFailedDevices.Count + updatefirmwareresult.CountFailedDevices;
                }
            }

            // Runs the shared completion steps for logging and wizard handling, then fills the
            // finished view with the combined count and the commissioning list.
            CheckDevicesComplete(sender, e);
            ucUpdateFinishedView.UpdateView(nCountFailedDevices,
                GetListOfDevicesToBeCommissionedAsString(liDevicesToBeCommissioned, EnumSortType.IndividualAddress), 
                fIsAtLeastOneDowndate,
                eFinishedState, false, false, false);
            ShowUpdateFinishedView();

            // The acknowledgement is positive only for an OK outcome with zero failed devices; the
            // initial -1 never qualifies.
            bool fFirmwareUpdateSuccessful = nCountFailedDevices == 0;
            bool fSendDebugMessageAck = (eFinishedState == EnumFinishedState.OK) && fFirmwareUpdateSuccessful;
            SendDebugMessageAck("Button", "btnStartUpdate", 255, fSendDebugMessageAck);
        }

        /// <summary>
        /// Logs the trigger time, distinguishing a raised timer (null sender) from an elapsed one,
        /// then disposes the timer, hides the scheduler view and starts a manual download with no
        /// automatic activation.
        /// </summary>
        private void OnTimer_Elapsed(object sender, TimerElapsedEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            if (sender != null)
            {
                m_log.Report("Download timer elapsed - time \"{0}\"",
                    e.SignalTime.ToString("dd.MM.yyyy HH:mm:ss"));
            }
            else
            {
                m_log.Report("Download timer raised - time \"{0}\"",
                    e.SignalTime.ToString("dd.MM.yyyy HH:mm:ss"));
            }
            CancelActiveScheduler();
            HideSchedulerView();
            const bool fDownloadAndAutoUpdate = false;
            StartDownload(fDownloadAndAutoUpdate);
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        #region SchedulerView

        /// <summary>
        /// Wires the start-now and cancel buttons of the scheduler view.
        /// </summary>
        private void InitSchedulerView()
        {
            ucSchedulerView.Init();

            //events
            ucSchedulerView.BtnStartDLClick += OnSchedulerView_BtnStartDLClick;
            ucSchedulerView.BtnCancelClick += OnSchedulerView_BtnCancelClick;
        }

        #endregion

        /// <summary>
        /// Shows the check progress as devices left out of the total.
        /// </summary>
        private void SetCheckDevicesProgress(int _nNumberOfCheckedDevices, int _nTotalNumberOfDevicesToCheck)
        {
            string sDeviceProgress = GenerateElementProgressString((uint)_nNumberOfCheckedDevices,
                (uint)_nTotalNumberOfDevicesToCheck);

            ucCheckDevicesProgressView.SetDevicesValue(sDeviceProgress);
        }

        /// <summary>
        /// The total is the number of devices in the ETS project and the processed count is zero,
        /// so 12 devices show "12 / 12".
        /// </summary>
        private void ResetLoadDevicesProgress()
        {
            SetLoadDevicesProgress(m_deviceManager.GetAllDevicesFromEts().Count(), 0, 0, 0);
        }

        /// <summary>
        /// Writes the count to the wizard or standard load view, depending on where the load is
        /// shown.
        /// </summary>
        private void SetLoadDevicesProgress(int _nNumberOfTotalDevices, int _nNumberOfProcessedDevices,
            int _nNumberOfSkippedDevices, int _nNumberOfDevices)
        {
            string sDevicesProgress = GenerateElementProgressString((uint)_nNumberOfProcessedDevices,
                (uint)_nNumberOfTotalDevices);

            if (IsStartWizardVisible())
            {
                ucLoadDevicesProgressWideView.SetDevicesValue(sDevicesProgress);
            }
            else
            {
                ucLoadDevicesProgressView.SetDevicesValue(sDevicesProgress);
            }
        }

        private void SetSchedulerDevicesProgress(int _nNumberOfDevicesDone, int _nTotalNumberOfDevices)
        {
            string sDevicesProgress = GenerateElementProgressString((uint)_nNumberOfDevicesDone,
                (uint)_nTotalNumberOfDevices);

            ucSchedulerView.SetProgressDevicesValue(sDevicesProgress);
        }

        /// <summary>
        /// Negative values are ignored. Otherwise the seconds are converted to a TimeSpan and
        /// formatted in minutes.
        /// </summary>
        private void SetWaitProgress(int _nRemainingTimeToWaitInSeconds)
        {
            if (_nRemainingTimeToWaitInSeconds < 0)
            {
                return;
            }

            var timeToWait = new TimeSpan(0, 0, _nRemainingTimeToWaitInSeconds);
            var sRemainingTimeToWait = HelperViews.GenerateTimeDurationString(timeToWait, EnumTimeDurationUnit.Minutes);

            ucWaitProgressView.SetDurationValue(sRemainingTimeToWait);
        }

        /// <summary>
        /// Refreshes the wizard views and then the standard views, including the device tree.
        /// </summary>
        private void UpdateAllViews()
        {
            UpdateStartWizardViews();
            UpdateStandardViews();
        }

        private void UpdateStartWizardViews()
        {
            UpdateLoadDevicesProgressWideView();
            UpdateCheckDevicesWideView();
            UpdateCheckDevicesProgressWideView();
        }

        private void UpdateStandardViews()
        {
            UpdateDevicesView();
            UpdateAllViewsExceptDevicesView();
        }

        /// <summary>
        /// Order matters: the base view first, then the progress views shown or hidden by worker
        /// state, then the prepare or info view, and the release notes last, because showing a view
        /// clears them.
        /// </summary>
        private void UpdateAllViewsExceptDevicesView()
        {
            UpdateUpdateBaseView();
            UpdateLoadDevicesProgressView();
            UpdateCheckDevicesProgressView();

            UpdateUpdateInfoOrPrepareUpdateView(true);

            UpdateReleaseNotesView();
        }

        /// <summary>
        /// The check button is enabled whenever devices exist, independent of busy workers. In the
        /// wizard it is hidden and the settings button is disabled.
        /// </summary>
        private void UpdateUpdateBaseView()
        {
            bool fHasDevices = m_deviceManager.HasDevice();
            btnCheckDeviceStatus.Visibility = Visibility.Visible;
            btnDeviceUpdateSettings.IsEnabled = true;
            if (IsStartWizardVisible())
            {
                btnCheckDeviceStatus.Visibility = Visibility.Hidden;
                btnDeviceUpdateSettings.IsEnabled = false;
            }
            btnCheckDeviceStatus.IsEnabled = fHasDevices;

            UpdateCloudUpdateControls(m_cloudUpdateManager.CloudUpdateState);
        }

        private void UpdateCheckDevicesProgressView()
        {
            ShowOrHideCheckDevicesProgressView();
        }

        private void UpdateLoadDevicesProgressView()
        {
            ShowOrHideLoadDevicesProgressView();
        }

        private void UpdateLoadDevicesProgressWideView()
        {
            ShowOrHideLoadDevicesProgressWideView();
        }

        /// <summary>
        /// Shows the standard check progress view while the check worker is busy and hides it
        /// otherwise; the load and wizard variants below work the same way.
        /// </summary>
        private void ShowOrHideCheckDevicesProgressView()
        {
            if (IsCheckDevicesInProgress())
            {
                ShowCheckDevicesProgressView();
            }
            else
            {
                HideCheckDevicesProgressView();
            }
        }

        private void ShowOrHideLoadDevicesProgressView()
        {
            if (IsLoadDevicesInProgress())
            {
                ShowLoadDevicesProgressView();
            }
            else
            {
                HideLoadDevicesProgressView();
            }
        }

        private void ShowOrHideLoadDevicesProgressWideView()
        {
            if (IsLoadDevicesInProgress())
            {
                ShowLoadDevicesProgressWideView();
            }
            else
            {
                HideLoadDevicesProgressWideView();
            }
        }

        private void UpdateCheckDevicesProgressWideView()
        {
            ShowOrHideCheckDevicesProgressWideView();
        }

        private void ShowOrHideCheckDevicesProgressWideView()
        {
            if (IsCheckDevicesInProgress())
            {
                ShowCheckDevicesProgressWideView();
            }
            else
            {
                HideCheckDevicesProgressWideView();
            }
        }

        /// <summary>
        /// Check Now needs devices and no busy worker; Check Later needs only that no worker is
        /// busy.
        /// </summary>
        private void UpdateCheckDevicesWideView()
        {
            bool fHasDevices = m_deviceManager.HasDevice();
            ucCheckDevicesWideView.EnableBtnCheckDevicesNow(fHasDevices && (!IsWorkerBusy));
            ucCheckDevicesWideView.EnableBtnCheckDevicesLater(!IsWorkerBusy);
        }

        /// <summary>
        /// Reloads the device tree from the device manager, then refreshes the views that depend on
        /// the selection.
        /// </summary>
        private void UpdateDevicesView()
        {
            ucDevicesView.ReloadDeviceView();
            UpdateAllViewsExceptDevicesView();
        }

        /// <summary>
        /// Shows one of the two views and then refreshes whichever is visible, reading the
        /// visibility that ShowView has just set.
        /// </summary>
        private void UpdateUpdateInfoOrPrepareUpdateView(bool _fUpdateDuration)
        {
            ShowUpdateInfoOrPrepareUpdateView();
            if (IsPrepareUpdateViewVisible())
            {
                UpdatePrepareUpdateView(_fUpdateDuration);
            }
            if (IsUpdateInfoViewVisible())
            {
                UpdateUpdateInfoView();
            }
        }

        private bool IsCheckDevicesInProgress()
        {
            return m_download.CheckDevicesWorker.IsBusy;
        }

        /// <summary>
        /// Asks the device cache directly, because the load worker belongs to the cache and not to
        /// this control.
        /// </summary>
        private bool IsLoadDevicesInProgress()
        {
            return m_deviceManager.DevicesCache.IsLoadDevicesFromEtsProjectBusy();
        }

        /// <summary>
        /// The prepare view defines which version value stands for the reset and use-latest
        /// entries; these helpers only pass the selection through.
        /// </summary>
        private bool IsResetToFactorySettingsSelected()
        {
            ushort? wnFirmwareVersion = GetSelectedFirmwareVersion();
            return IsVersionForResetToFactorySettings(wnFirmwareVersion);
        }

        private bool IsUseLatestVersionSelected()
        {
            ushort? wnFirmwareVersion = GetSelectedFirmwareVersion();
            return IsVersionForUseLatestVersion(wnFirmwareVersion);
        }

        private bool IsVersionForResetToFactorySettings(ushort? _wnFirmwareVersion)
        {
            return ucPrepareUpdateView.IsVersionForResetToFactorySettings(_wnFirmwareVersion);
        }

        public bool IsVersionForUseLatestVersion(ushort? _wnFirmwareVersion)
        {
            return ucPrepareUpdateView.IsVersionForUseLatestVersion(_wnFirmwareVersion);
        }

        private bool IsPrepareUpdateViewVisible()
        {
            return IsViewVisible(ucPrepareUpdateView.GetView());
        }

        private bool IsUpdateInfoViewVisible()
        {
            return IsViewVisible(ucUpdateInfoView.GetView());
        }

        /// <summary>
        /// Only Visible counts; Hidden and Collapsed both read as not visible.
        /// </summary>
        private bool IsViewVisible(Border _bdr)
        {
            return _bdr.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Fills the pre-download info with the main commissioning list sorted by individual
        /// address, and sets its buttons for the selected update type and the downdate flag.
        /// </summary>
        private void UpdatePreDownloadInfoView(bool _fIsDowndate)
        {
            ucPreDownloadInfoView.UpdateView(GetListOfDevicesToBeCommissionedAsString(EnumSortType.IndividualAddress), _fIsDowndate);

            EnumUpdateType eType = ucPrepareUpdateView.GetSelectedUpdateType();
            ucPreDownloadInfoView.UpdateButtons(eType, _fIsDowndate);
        }

        /// <summary>
        /// Fills the pre-update info with the activation-only list sorted by individual address.
        /// </summary>
        private void UpdatePreUpdateInfoView(bool _fIsDowndate)
        {
            ucPreUpdateInfoView.UpdateView(GetListOfDevicesToBeCommissionedActivationOnlyAsString(EnumSortType.IndividualAddress), _fIsDowndate);
            ucPreUpdateInfoView.UpdateButtons(_fIsDowndate);
        }

        private string GetListOfDevicesToBeCommissionedAsString(EnumSortType _eSortType = EnumSortType.IndividualAddress)
        {
            return GetListOfDevicesToBeCommissionedAsString(m_liDevicesToBeCommissioned, _eSortType);
        }

        private string GetListOfDevicesToBeCommissionedActivationOnlyAsString(EnumSortType _eSortType = EnumSortType.IndividualAddress)
        {
            return GetListOfDevicesToBeCommissionedAsString(m_liDevicesToBeCommissionedActivationOnly, _eSortType);
        }

        /// <summary>
        /// Sorts the given list in place, so the member list keeps its new order, and returns one
        /// device name per line with a trailing line break. A null or empty list gives an empty
        /// string.
        /// </summary>
        private string GetListOfDevicesToBeCommissionedAsString(List<ICSDevice> _liDevicesToBeCommissioned, EnumSortType _eSortType = EnumSortType.IndividualAddress)
        {
            if (_liDevicesToBeCommissioned == null)
            {
                return string.Empty;
            }

            if (_liDevicesToBeCommissioned.Count <= 0)
            {
                return string.Empty;
            }

            if (_eSortType != EnumSortType.None)
            {
                SortDeviceCollection(_liDevicesToBeCommissioned, _eSortType);
            }

            StringBuilder builder = new StringBuilder();
            foreach (ICSDevice csDevice in _liDevicesToBeCommissioned)
            {
                var sCSDeviceName = csDevice.CreateName();
                builder.AppendLine(sCSDeviceName);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Uses List.Sort with the device comparer, which is not a stable sort, so devices that
        /// compare equal may change their relative order.
        /// </summary>
        private void SortDeviceCollection(List<ICSDevice> _deviceCollection,
            EnumSortType _eSortType, ListSortDirection _listSortDirection = ListSortDirection.Ascending)
        {
            switch (_eSortType)
            {
                case EnumSortType.IndividualAddress:
                {
                    _deviceCollection.Sort(new ComparerCSDevice(ComparableDevice.EnumCompareBy.IndividualAddress));
                    break;
                }
                case EnumSortType.Description:
                {
                    _deviceCollection.Sort(new ComparerCSDevice(ComparableDevice.EnumCompareBy.Description));
                    break;
                }
                case EnumSortType.None:
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the notes, then decides what to show from the selection. With at most one
        /// selected device and exactly one unique device, a chosen version shows that version's
        /// notes; otherwise the installed version's metadata is shown, without the version suffix
        /// if it is already the latest. With several selected devices, the distinct devices fill a
        /// combo box, and exactly one distinct device shows its latest version's metadata.
        /// </summary>
        private void UpdateReleaseNotesView()
        {
            HideReleaseNotes();

            List<ICSDevice> liDevicesOfManySelectedDevices = new List<ICSDevice>();
            m_deviceManager.GetSelectedDevicesWithStateFromCache(ref liDevicesOfManySelectedDevices);

            bool fHasMultipleDevices = false;
            if (liDevicesOfManySelectedDevices.Count > 1)
            {
                fHasMultipleDevices = true;
            }

            List<ICSDevice> liUniqueSelectedDevices = new List<ICSDevice>();
            CSDeviceManager.GetDevicesFromList(liDevicesOfManySelectedDevices,
                ref liUniqueSelectedDevices, null, EnumDeviceState.dsNoUpdate | EnumDeviceState.dsOpenUpdate |
                                                   EnumDeviceState.dsUpdate | EnumDeviceState.dsError |
                                                   EnumDeviceState.dsUpgrade | EnumDeviceState.dsNewerFirmware, false);

            // Exactly one entry after filtering by the listed states allows notes for a single
            // device.
            bool fHasOneUniqueFWVersion = false;
            if (liUniqueSelectedDevices.Count == 1)
            {
                fHasOneUniqueFWVersion = true;
            }

            string sLanguage = m_etsInfo.GetActualTwoLetterISOLanguageName();

            CSMetaDataReleaseNotes csMetaDataReleaseNotes = null;
            bool fSetFWExtVisible = true;

            if (fHasMultipleDevices == false)
            {
                if(fHasOneUniqueFWVersion)
                {
                    ICSDevice csDevice = liUniqueSelectedDevices.First();
                    ushort? wnSelectedFirmwareVersion = GetSelectedFirmwareVersion();
                    if (wnSelectedFirmwareVersion.HasValue && IsVersionForResetToFactorySettings(wnSelectedFirmwareVersion) == false)
                    {
                        ushort wSelectedFirmwareVersion = wnSelectedFirmwareVersion.Value;

                        CSLanguageDependentMetaReleaseNotes csReleaseNotes = m_updateDataManager.GetReleaseNotesForDeviceFWVersion(csDevice, wSelectedFirmwareVersion, sLanguage);
                        if (csReleaseNotes != null)
                        {
                            string sAppVersion = ucPrepareUpdateView.GetSelectedApplikationVersion();
                            ucReleaseNotesView.ShowReleaseNotes(csReleaseNotes, sAppVersion);
                        }
                    }
                    else
                    {
                        ushort? wnInstalledFWVersion = csDevice.GetInstalledFirmwareVersion();
                        if (wnInstalledFWVersion != null)
                        {
                            ushort wInstalledFWVersion = wnInstalledFWVersion.Value;
                            csMetaDataReleaseNotes = m_updateDataManager.GetMetaDataReleaseNotesForDeviceFWVersion(csDevice, wInstalledFWVersion, sLanguage);
                            if (csMetaDataReleaseNotes != null)
                            {
                                if (csMetaDataReleaseNotes.IsLatestVersion)
                                {
                                    fSetFWExtVisible = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                List<ICSDevice> liUniqueDevicesOfSelectedDevices = new List<ICSDevice>();
                CSDeviceManager.GetDevicesFromList(liUniqueSelectedDevices, ref liUniqueDevicesOfSelectedDevices, null, (EnumDeviceState)127, false);
                // Nothing is shown for several devices when the factory-reset entry is selected.
                if ((IsResetToFactorySettingsSelected() == false) && (liUniqueDevicesOfSelectedDevices.Count > 0))
                {
                    List<ICSDevice> liDifferentDevices = new List<ICSDevice>();
                    CSDeviceManager.GetDifferentDevicesFromList(liUniqueDevicesOfSelectedDevices,
                        ref liDifferentDevices, null,
                        EnumDeviceState.dsNoUpdate |
                        EnumDeviceState.dsOpenUpdate |
                        EnumDeviceState.dsUpdate |
                        EnumDeviceState.dsError |
                        EnumDeviceState.dsUpgrade |
                        EnumDeviceState.dsNewerFirmware);

                    UpdateReleaseNotesDevicesViewComboBox(liDifferentDevices);

                    if (liDifferentDevices.Count == 1)
                    {
                        ICSDevice device = liDifferentDevices.First();

                        csMetaDataReleaseNotes = m_updateDataManager.GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice(device, sLanguage);
                    }
                }
            }

            if (csMetaDataReleaseNotes != null)
            {
                ucReleaseNotesView.ShowReleaseNotesFromMetaData(csMetaDataReleaseNotes, fSetFWExtVisible);
            }
        }

        private void UpdateReleaseNotesDevicesViewComboBox(List<ICSDevice> _liUniqueSelectedDevices)
        {
            ucReleaseNotesView.UpdateDevicesComboBox(_liUniqueSelectedDevices);
        }

        /// <summary>
        /// Stops the timer only if it is running, but always disposes it and clears the field, so a
        /// later IsSchedulerStarted returns false.
        /// </summary>
        private void CancelActiveScheduler()
        {
            if (m_timerFWDownloadScheduler == null)
            {
                return;
            }

            if (IsSchedulerStarted())
            {
                m_timerFWDownloadScheduler.StopTimer();
            }
            m_timerFWDownloadScheduler.Dispose();
            m_timerFWDownloadScheduler = null;
        }

        private bool IsSchedulerStarted()
        {
            return m_timerFWDownloadScheduler != null && m_timerFWDownloadScheduler.IsStarted();
        }
        
        /// <summary>
        /// Replaces any earlier timer. A missing or past time raises it immediately; otherwise the
        /// interval is the remaining milliseconds, so a time two hours ahead gives 7,200,000 ms.
        /// </summary>
        private void StartFWDownloadScheduler(DateTime? _dtnScheduler)
        {
            CancelActiveScheduler();

            m_timerFWDownloadScheduler = new TimerWrapper();
            m_timerFWDownloadScheduler.Elapsed += OnTimer_Elapsed;
            m_log.Report("Download timer created");

            if (_dtnScheduler == null || _dtnScheduler <= DateTime.Now)
            {
                if (_dtnScheduler == null)
                {
                    m_log.Report("Download timer raised immediately - time \"{0}\"", "-"); 
                }
                else
                {
                    m_log.Report("Download timer raised immediately - time \"{0}\"", ((DateTime)_dtnScheduler).ToString("dd.MM.yyyy HH:mm:ss"));
                }
                m_timerFWDownloadScheduler.Raise(DateTime.Now);
            }
            else
            {
                TimeSpan tsTimeLeft = (DateTime)_dtnScheduler - DateTime.Now;

                m_timerFWDownloadScheduler.IntervalInMilliseconds = tsTimeLeft.TotalMilliseconds;
                m_timerFWDownloadScheduler.StartTimer();
                m_log.Report("Download timer started - intervall \"{0:dd\\.hh\\:mm\\:ss}\" - time \"{1}\"",
                    tsTimeLeft, ((DateTime)_dtnScheduler).ToString("dd.MM.yyyy HH:mm:ss"));
            }
        }

        /// <summary>
        /// Asks the device manager, the download object and the cloud update manager to cancel
        /// their workers.
        /// </summary>
        public void DoCancelWorker()
        {
            m_deviceManager.DoCancelWorker();
            m_download.DoCancelWorker();
            m_cloudUpdateManager.DoCancelWorker();
        }

        /// <summary>
        /// Cancels only when IsWorkerBusy reports a running worker.
        /// </summary>
        public void DoCancelWorkerIfIsBusy()
        {
            if(IsWorkerBusy)
            {
                DoCancelWorker();
            }
        }

        /// <summary>
        /// Each DoCancel_* helper logs the user's cancel and asks one worker to stop. The worker's
        /// completion handler then reports the canceled state.
        /// </summary>
        private void DoCancel_CheckDevicesWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Checking updates - canceled by user");

            m_download.CheckDevicesWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_DownloadWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Download - canceled by user");

            m_download.DownloadWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_LoadDevicesWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Loading devices from ETS project - canceled by user");

            m_deviceManager.DevicesCache.DoCancelLoadDevicesFromEtsProject();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_UpdateFirmwareWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Update - canceled by user");

            m_download.UpdateFirmwareWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_FactoryResetWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Reset to factory settings - canceled by user");

            m_download.FactoryResetWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_RestartDevicesWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Restart device - canceled by user");

            m_download.RestartDevicesWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_UnloadDevicesWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Unload of devices - canceled by user");

            m_download.UnloadDevicesWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void DoCancel_WaitWorker()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            m_log.Report("Update - canceled by user");

            m_download.WaitWorker.DoCancel();

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Shows the planned time, the estimated duration and the device count; with zero done, 4
        /// devices read "4 / 4".
        /// </summary>
        private void UpdateSchedulerView(DateTime? _dtnScheduler, TimeSpan _tsEstimatedDuration, int _nTotalNumberOfDevices)
        {
            ucSchedulerView.SetSchedulerDateTimeText(_dtnScheduler);
            ucSchedulerView.SetDurationValue(_tsEstimatedDuration);
            SetSchedulerDevicesProgress(0, _nTotalNumberOfDevices);
        }

        private delegate void DelegateSetButtonIsEnabled(Button _btn, bool _fIsEnabled);

        /// <summary>
        /// A null button is ignored. Called from another thread, the method invokes itself
        /// synchronously on the button's dispatcher with the same arguments and returns, so
        /// IsEnabled is only set on the UI thread.
        /// </summary>
        private void SetButtonIsEnabled(Button _btn, bool _fIsEnabled)
        {
            if (_btn == null)
            {
                return;
            }

            if (!_btn.Dispatcher.CheckAccess())
            {
                object[] args = { _btn, _fIsEnabled};
                DelegateSetButtonIsEnabled delFunc = SetButtonIsEnabled;
                _btn.Dispatcher.Invoke(delFunc, args);
                return;
            }

            _btn.IsEnabled = _fIsEnabled;
        }

        /// <summary>
        /// All devices, neither filtered by selection nor by state.
        /// </summary>
        private List<ICSDevice> GetAllDevicesSorted()
        {
            List<ICSDevice> liCSDevices = new List<ICSDevice>();
            GetDevicesSorted(ref liCSDevices);
            return liCSDevices;
        }

        /// <summary>
        /// Starts with the devices from the tree in tree order, then appends cached devices that
        /// are not yet present. The merge runs only when the cache reports more devices than the
        /// tree returned; for example 4 from the tree and 6 from the cache adds the missing ones.
        /// </summary>
        private int GetDevicesSorted(ref List<ICSDevice> _liCSDevices, bool? _fnIsSelected = null, EnumDeviceState? _enStates = null)
        {
            int nCountDevices = GetDevicesFromDevicesView(ref _liCSDevices, _fnIsSelected, _enStates);

            List<DranoTra.Ets.Sdk.Project.IDevice> liAllETSDevices = new List<DranoTra.Ets.Sdk.Project.IDevice>();
            List<ICSDevice> liCSDevicesFromCache = new List<ICSDevice>();
            int nCount = m_deviceManager.GetDevicesFromCache(ref liAllETSDevices, ref liCSDevicesFromCache, true, _fnIsSelected, _enStates);
            if (nCount > nCountDevices)
            {
                foreach (ICSDevice csDevice in liCSDevicesFromCache)
                {
                    if (!_liCSDevices.Contains(csDevice))
                    {
                        _liCSDevices.Add(csDevice);
                    }
                }
            }

            return _liCSDevices.Count;
        }

        private int GetDevicesFromDevicesView(ref List<ICSDevice> _liCSDevices, bool? _fnIsSelected = null, EnumDeviceState? _enStates = null)
        {
            return ucDevicesView.GetDevicesFromTreeView(ref _liCSDevices, _fnIsSelected, _enStates);
        }

        /// <summary>
        /// Selected devices only, optionally filtered by a state mask.
        /// </summary>
        private int GetSelectedDevices(ref List<ICSDevice> _liCSDevices, EnumDeviceState? _enStates = null)
        {
            return GetDevicesSorted(ref _liCSDevices, true, _enStates);
        }

        private void SelectDevicesWithSameType(HashSet<ulong> _hsDeviceTypes)
        {
            if (_hsDeviceTypes == null)
            {
                return;
            }

            if (_hsDeviceTypes.Count <= 0)
            {
                return;
            }

            ucDevicesView.SelectDevicesWithSameType(_hsDeviceTypes);
            UpdateAllViewsExceptDevicesView();
        }

        /// <summary>
        /// The prepare view decides whether the selected version is a downdate;
        /// ShowPreDownloadInfoView uses the answer for its warning.
        /// </summary>
        private bool IsSelectedFirmwareVersionForDowndate()
        {
            return ucPrepareUpdateView.IsSelectedFirmwareVersionForDowndate();
        }
        
        #region ** for debugging with LogicalAddressingProcedure **
        public void ShowDebugControls(bool _fIsVisible)
        {
            ShowDebugControlsOfUpdateBaseView(_fIsVisible);
        }

        /// <summary>
        /// Shows or collapses the manual cloud update button and the reload-devices button of the
        /// base view.
        /// </summary>
        private void ShowDebugControlsOfUpdateBaseView(bool _fIsVisible)
        {
            if (_fIsVisible)
            {
                btnCloudImportFirmware.Visibility = Visibility.Visible;
                btnLoadDevicesFromEtsProject.Visibility = Visibility.Visible;
            }
            else
            {
                btnCloudImportFirmware.Visibility = Visibility.Collapsed;
                btnLoadDevicesFromEtsProject.Visibility = Visibility.Collapsed;
            }
        }

        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
        }

        public void SendDebugMessageAck(string _sType, string _sName, uint _nAckFunctionCounter, bool _fOK)
        {
        }

        public void SetDevicesForDebugControl(List<ICSDevice> _liDevices)
        {
        }

        public void SetSRecordDataContainerForDebugControl(ISRecordDataContainer _srecDataContainer)
        {
        }
        #endregion
    }
}
