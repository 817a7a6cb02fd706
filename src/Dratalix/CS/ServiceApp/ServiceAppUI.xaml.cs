/*
 * A WPF user control that hosts a device update tab, a reports tab and a help tab, and passes them
 * the services handed to its constructor. The constructor checks every service for null, builds
 * the XAML, stores the services, collapses the debug area and then initializes each tab. Busy
 * state and cancellation are spread over four workers: the cloud update manager, the device
 * manager, the update tab and the reports tab. Selecting the reports tab reimports its items, and
 * disposal releases the update tab control.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Dratalix.CS.ServiceApp.Manufacturer;
using Dratalix.CS.ServiceApp.Data;
using DranoTra.Ets.Sdk.Project;
using DranoTra.Ets.Sdk.AddIns.AddInViews;


namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Interaction logic for ServiceAppUI.xaml
    /// </summary>
    public partial class ServiceAppUI : UserControl, IDisposable, IHasBackgroundWorker
    {
        // Member Variables (private)
        #region Private Vars
        private const string sUSERDATA_DL_APP_SUBFOLDER = @"ServiceApp";
        private bool m_fDisposed = false;
        /// <summary>
        /// Shared start folder, the user's Personal (Documents) folder plus "ServiceApp". The
        /// update tab uses it for file import and the reports tab gets it in Init.
        /// </summary>
        private readonly string sINITIAL_DIRECTORY = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), sUSERDATA_DL_APP_SUBFOLDER);
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private IManufacturerSettings m_manufacturerSettings;
        private IProject m_project;
        private IProjectConfigParameters m_projectConfigParameters;

        private IDeviceManager m_deviceManager;
        private IUpdateDataManager m_updateDataManager;
        private IUpdateFileManager m_updateFileManager;
        private ICloudUpdateManager m_cloudUpdateManager;

        /// <summary>
        /// Fixed heights for the debug splitter row (3) and the debug control row (120). The second
        /// one seeds the remembered height below.
        /// </summary>
        private static GridLength glDEFAULT_ROW_HEIGHT_SPLITTER = new GridLength(3);
        private static GridLength glDEFAULT_ROW_HEIGHT_DEBUG_CONTROL = new GridLength(120);
        /// <summary>
        /// Holds the debug row height saved when the debug area is collapsed, so the row can be
        /// given a real height again later.
        /// </summary>
        private GridLength m_glLastRowHeightDebugControl = glDEFAULT_ROW_HEIGHT_DEBUG_CONTROL;
        #endregion

        // Constructor
        #region Constructor
        public ServiceAppUI(ILogger _log, IEtsInfo _etsInfo, IManufacturerSettings _manufacturerSettings, IProject _project, IProjectConfigParameters _projectConfigParameters, IDeviceManager _deviceManager, IUpdateDataManager _updateDataManager, IUpdateFileManager _updateFileManager, ICloudUpdateManager _cloudUpdateManager)
        {
            // All nine checks run before logging and InitializeComponent, so a missing service
            // throws before any visual tree exists.
            if (_log == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log")); }
            if (_etsInfo == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_etsInfo")); }
            if (_manufacturerSettings == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_manufacturerSettings")); }
            if (_project == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_project")); }
            if (_projectConfigParameters == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_projectConfigParameters")); }
            if (_deviceManager == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_deviceManager")); }
            if (_updateDataManager == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_updateDataManager")); }
            if (_updateFileManager == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_updateFileManager")); }
            if (_cloudUpdateManager == null) { throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_cloudUpdateManager")); }
            this.m_fDisposed = false;
            this.m_log = _log;
            // The method name comes from a new StackFrame at run time, so these Start and End
            // lines follow the method if it is renamed.
            this.m_log.Debug("Function '{0}.{1}(...)' Start", this.GetType().Name, new StackFrame().GetMethod().Name);
            this.m_log.Report("App loaded");
            // Must come before ShowDebugControls and InitControls, because both use named XAML
            // elements such as ticDeviceUpdate and rowDbgControl.
            this.InitializeComponent();
            // Services are stored before InitControls, which passes these fields on to the tabs.
            this.m_etsInfo = _etsInfo;
            this.m_manufacturerSettings = _manufacturerSettings;
            this.m_project = _project;
            this.m_projectConfigParameters = _projectConfigParameters;
            this.m_deviceManager = _deviceManager;
            this.m_updateDataManager = _updateDataManager;
            this.m_updateFileManager = _updateFileManager;
            this.m_cloudUpdateManager = _cloudUpdateManager;
            // Collapses the debug rows before the tabs are initialized.
            this.ShowDebugControls(false);
            this.InitControls();
            this.m_log.Debug("Function '{0}.{1}(...)' End", this.GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        // IDisposable
        #region IDisposable
        public void Dispose() // Inherited from IDisposable
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Standard dispose pattern. The flag makes repeat calls do nothing, and managed members
        /// are released only when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool _fDisposing)
        {
            if (this.m_fDisposed) { return; }
            if (_fDisposing)
            {
                this.ticDeviceUpdate.Dispose();
            }
            this.m_fDisposed = true;
        }
        #endregion

        // Member Methods (private)
        #region Private Methods
        private void HideTabControlHeader()
        {
            // Collapses every TabItem so that only the selected content shows, with no header
            // strip.
            foreach (TabItem ti in this.tabControl.Items) { ti.Visibility = Visibility.Collapsed; }
        }

        private void InitControls()
        {
            this.InitControlsUpdateTab();
            this.InitControlsReportsTab();
            this.InitControlsHelpTab();
            // Event Handling
            this.tabControl.SelectionChanged += this.OnTabControl_SelectionChanged;
        }

        private void InitControlsUpdateTab()
        {
            // Passed as the last Init argument. What it controls is decided inside the update
            // control.
            bool fReadClassDefinitions = false;
            this.ticDeviceUpdate.Init(this.m_log, this.m_etsInfo, this.m_manufacturerSettings, this.m_project, this.m_projectConfigParameters, this.m_deviceManager, this.m_updateDataManager, this.m_updateFileManager, this.m_cloudUpdateManager, fReadClassDefinitions);
            this.ticDeviceUpdate.InitialFolderFileImport = this.sINITIAL_DIRECTORY;
        }

        private void InitControlsReportsTab()
        {
            this.ticReports.Init(this.m_log, this.sINITIAL_DIRECTORY);
        }

        private void InitControlsHelpTab()
        {
            this.ticHelp.Init(this.m_log, m_etsInfo);
        }
        #endregion

        #region IHasBackgroundWorker
        public bool IsWorkerBusy
        {
            get
            {
                // The checks run in order and stop at the first busy worker. If the cloud manager
                // is busy, the other three are not queried.
                return (this.IsCloudUpdateManagerWorkerBusy() || this.IsDeviceManagerWorkerBusy() || this.IsDeviceUpdateWorkerBusy() || this.IsReportsWorkerBusy());
            }
        }

        private bool IsCloudUpdateManagerWorkerBusy()
        {
            return m_cloudUpdateManager.IsWorkerBusy;
        }

        private bool IsDeviceManagerWorkerBusy()
        {
            return m_deviceManager.IsWorkerBusy;
        }

        private bool IsDeviceUpdateWorkerBusy()
        {
            return ticDeviceUpdate.IsWorkerBusy;
        }

        private bool IsReportsWorkerBusy()
        {
            return ticReports.IsWorkerBusy;
        }

        private void DoCancelCloudUpdateManagerWorker()
        {
            m_cloudUpdateManager.DoCancelWorker();
        }

        private void DoCancelDeviceManagerWorker()
        {
            m_deviceManager.DoCancelWorker();
        }

        private void DoCancelDeviceUpdateWorker()
        {
            ticDeviceUpdate.DoCancelWorker();
        }

        private void DoCancelReportsWorker()
        {
            ticReports.DoCancelWorker();
        }

        public void DoCancelWorker()
        {
            // Sends cancel to all four workers, whether or not each one is busy.
            this.DoCancelCloudUpdateManagerWorker();
            this.DoCancelDeviceManagerWorker();
            this.DoCancelDeviceUpdateWorker();
            this.DoCancelReportsWorker();
        }

        public void DoCancelWorkerIfIsBusy()
        {
            // Cancels only if at least one worker reports busy, and then cancels all four.
            if (this.IsWorkerBusy) { this.DoCancelWorker(); }
        }
        #endregion

        #region EventHandling
        private void OnTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignore 'SelectionChanged' from 'tabControlDebug'
            if (sender as TabControl == null) return;
            // SelectionChanged is a bubbling routed event, so nested selectors inside the tabs
            // also raise it here. Only events whose source is a TabControl go on.
            if (e.Source as TabControl == null) return;
            // Reports are reimported only when the reports tab is selected and neither the device
            // update nor the release notes tab is. For example, switching from update to reports
            // passes this test and triggers the import.
            if (!this.TabItemDeviceUpdateView.IsSelected && !this.TabItemReleaseNotesView.IsSelected && this.TabItemReportsView.IsSelected)
            {
                this.ticReports.ImportAndUpdateReportsItemsView();
            }
            // Marks the event handled so it stops bubbling to parent elements.
            e.Handled = true;
        }
        #endregion

        #region Debug Control
        /// <summary>
        /// These debug helpers only forward values and messages to ucDebug and keep no state of
        /// their own.
        /// </summary>
        private void SetDevicesForDebugControl(List<ICSDevice> _liDevices)
        {
            this.ucDebug.Devices = _liDevices;
        }

        private void SetSRecordDataContainerForDebugControl(ISRecordDataContainer _srecDataContainer)
        {
            this.ucDebug.SRecordDataContainer = _srecDataContainer;
        }

        /// <summary>
        /// The update tab is always told the new visibility. The grid rows change only when hiding,
        /// so passing true leaves the rows as they are.
        /// </summary>
        private void ShowDebugControls(bool _fIsVisible)
        {
            this.ticDeviceUpdate.ShowDebugControls(_fIsVisible);
            if (!_fIsVisible)
            {
                // Saves the current row height before it is overwritten with Auto, so the earlier
                // size is not lost.
                this.m_glLastRowHeightDebugControl = this.rowDbgControl.Height;
                // With Auto both rows shrink to their content, and that content is collapsed or
                // hidden next, so the debug area takes almost no space.
                this.rowDbgSplitter.Height = GridLength.Auto;
                this.rowDbgControl.Height = GridLength.Auto;
                this.gsDbgSplitter.Visibility = Visibility.Collapsed;
                this.ucDebug.Hide();
            }
        }

        private void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            // Passes the format string and arguments unchanged, so formatting happens inside
            // ucDebug.
            this.ucDebug.ShowDebugMsg(_sFormat, _obj);
        }

        private void SendDebugMessageAck(string _sType, string _sName, uint _nAckFunctionCounter, bool _fOK)
        {
            // Forwards an acknowledgement with its type, name, counter and OK flag to the debug
            // control.
            this.ucDebug.SendMessageAck(_sType, _sName, _nAckFunctionCounter, _fOK);
        }
        #endregion
    }
}
