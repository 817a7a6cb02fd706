/*
 * Restarts devices one by one on a background worker and also defines the result types for the
 * restart and unload workers. DoRestartDevice wraps a single device in a list and goes through
 * DoRestartDevices, which packs the list into CSRestartDevicesWorkerArgs for the base class to
 * run. OnDoWork walks the list, clears a prior error state, marks the device in progress, calls
 * DoRestart, then restores the earlier state or sets an error. DoRestart opens a device management
 * session from the project root, connects, restarts and disconnects, turning caught exceptions
 * into a false result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;

using DranoTra.Ets.Sdk;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;




using Application = System.Windows.Application;
using Threading = System.Windows.Threading;

namespace Dratalix.CS.ServiceApp
{
    public class CSRestartDevicesWorker : BackgroundWorkerBase, IRestartDevicesWorker
    {
        private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Restart of devices was canceled by user";
        
        #region class attributes
        
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private readonly IProject m_project;
        private IDownload m_download;
        
        #endregion
        
        #region constructor        
        
        public CSRestartDevicesWorker(ILogger _log, IEtsInfo _etsInfo, IProject _project, IDownload _download)
        {
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_download = _download;
            
            InitWorker();
        }
        
        #endregion
        
        /// <summary>
        /// OnDoWork is unhooked only on an explicit dispose, and the method returns at once if the
        /// object is already disposed, so a second call does nothing.
        /// </summary>
        protected override void Dispose(bool _fDisposing)
        {
            if (Disposed)
                return;
            
            if (_fDisposing)
            {
                UnregisterEventHandlerDoWork(OnDoWork);
            }
            base.Dispose(_fDisposing); //ganz am Ende, damit Disposed auf 'true' steht.
        }
        
        private void InitWorker()
        {
            //init workerthread
            RegisterEventHandlerDoWork(OnDoWork);
        }
        
        #region worker control        
        
        /// <summary>
        /// A single device runs through the same worker path as a batch, as a one-element list.
        /// </summary>
        public void DoRestartDevice(ICSDevice _csDevice)
        {
            List<ICSDevice> liCSDevices = new List<ICSDevice>();
            liCSDevices.Add(_csDevice);
            DoRestartDevices(liCSDevices);
        }

        public void DoRestartDevices(List<ICSDevice> _liDevices)
        {
            CSRestartDevicesWorkerArgs workerArgs = new CSRestartDevicesWorkerArgs(_liDevices);
            RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(workerArgs);
        }
        
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            //check and get arguments
            BackgroundWorker worker = sender as BackgroundWorker;
            List<ICSDevice> liCSDevices = (e.Argument as CSRestartDevicesWorkerArgs).Devices;

            // nCountOfRestartedDevices counts every device handled, whether it succeeded or not,
            // so CompletedDevices in the result is not a success count.
            int nCountOfRestartedDevices = 0;
            int nCountFailedDevices = 0;
            int nCountRestartedDevicesInPercentage = 0;
            UpdateProgressEventArgs progressArgs = null;

            //Start
            foreach (ICSDevice csDevice in liCSDevices)
            {
                //check worker state
                if (worker.CancellationPending)
                {
                    // Cancellation is checked only before each device; a restart already in
                    // progress completes. The loop then exits, and the result still reports the
                    // counts reached so far.
                    string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
                    m_log.Info(sMessage);
                                        
                    ShowDebugMsg(sMessage);

                    e.Cancel = true;
                    break;
                }

                //prepare restart
                EnumDeviceState eDeviceStateBefore = csDevice.GetDeviceState();
                // A device left in the error state is reset first and its state is read again. A
                // successful restart then restores this cleaned state rather than the error.
                if (eDeviceStateBefore == EnumDeviceState.dsError)
                {
                    csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
                    eDeviceStateBefore = csDevice.GetDeviceState();
                }

                csDevice.SetDeviceState(EnumDeviceState.dsInProgress);

                // This first report uses -1 in place of a percentage and the count before this
                // device, signalling that work on it has started.
                progressArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountOfRestartedDevices, new CSDevice(csDevice), false);
                worker.ReportProgress(-1, progressArgs);

                //do restart
                if (DoRestart(csDevice))
                {
                    //restore old state
                    csDevice.SetDeviceState(eDeviceStateBefore);
                }
                else
                {
                    // Failure marks the device as an error. Success instead restores the state
                    // captured before dsInProgress was set.
                    csDevice.SetDeviceState(EnumDeviceState.dsError);
                    nCountFailedDevices++;
                }

                nCountOfRestartedDevices++;
                // With 4 devices the reports read 25, 50, 75 and 100. Convert.ToInt32 rounds, so 1
                // of 3 gives 33 and 2 of 3 gives 67.
                nCountRestartedDevicesInPercentage = Convert.ToInt32((((double)nCountOfRestartedDevices / liCSDevices.Count) * 100));
                // The second report always passes false as the update flag, unlike the factory
                // reset and firmware update workers.
                progressArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountOfRestartedDevices, new CSDevice(csDevice), false);
                worker.ReportProgress(nCountRestartedDevicesInPercentage, progressArgs);
            }

            //DoWork Finalize            
            e.Result = new CSRestartDevicesWorkerResult(nCountOfRestartedDevices, nCountFailedDevices);
            
            // This end log line is reached whether or not the run was canceled, because
            // cancellation only breaks the loop.
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        private bool DoRestart(ICSDevice _csDevice)
        {
            return DoRestart(_csDevice.Device);
        }
        
        /// <summary>Startet den Reset bzw das Neustarten eines KNX Device.</summary>
        ///
        /// <remarks>Diese functionality wird erst später bzw. nicht in der ETS 5.1 zu Verfügung stehen.
        /// Zur Zeit ist diese Restart Funktionalität auch auf keiner anderen Geräteebene implementiert.</remarks>
        /// <param name = "_device"></param>
        /// <remarks>returns success</remarks>
        private bool DoRestart(IDevice _device)
        {
            // A CSDevice without an underlying IDevice counts as failed, with nothing logged.
            if (_device == null)
            {
                return false;
            }
            
            bool fSuccess = false;
            string sNameOfDevice = CSDevice.CreateNameFromDevice(_device);
            
            m_log.Info("Restart device start - device {0}", sNameOfDevice);
            
            try
            {
                //Create device management
                using (IDeviceManagement deviceMgmt = m_project.Root.CreateDeviceManagement(_device, false))
                {
                    // The inner try covers Connect and Restart; an exception there is logged and
                    // the finally still disconnects. The outer catch takes exceptions from
                    // creating the device management or from the disconnect in the finally block,
                    // so a failing disconnect turns an already successful restart into false.
                    try
                    {
                        //until connectted to device
                        ShowDebugMsg("Starte Kommunikation");
                        ShowDebugMsg("Verbinde");
                        
                        // Restart is issued only after Connect returns without throwing; if
                        // Connect throws, Restart is skipped and the device counts as failed.
                        deviceMgmt.Connect();
                        
                        //perform restart
                        deviceMgmt.Restart();
                        
                        ShowDebugMsg("Restart durchgeführt");
                        
                        fSuccess = true;
                    }
                    catch (Exception exc)
                    {
                        m_log.Error("Restart device finish - device {0} - error - {1}", sNameOfDevice, exc.Message);
                        fSuccess = false;
                    }
                    finally
                    {
                        if (deviceMgmt != null)
                        {
                            deviceMgmt.Disconnect();
                            ShowDebugMsg(CSDLConst.sDEV_MGMNT_DISCONNECT);
                        }
                    }
                } //end using deviceMgmt
            }
            catch (Exception exc)
            {
                m_log.Error("Restart device finish - device {0} - error devicemanagement - {1}", sNameOfDevice, exc.Message);
                
                ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", "IDeviceManagement", exc.Message);
                
                fSuccess = false;
            }
            //End using devicemanagement
            
            if (fSuccess)
            {
                // Success is logged only here, after the session has been disconnected and
                // disposed; failures are logged in the catch blocks.
                m_log.Info("Restart device finish - device {0} - success", sNameOfDevice);
            }
            
            return fSuccess;
        }
        
        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            m_download.ShowDebugMsg(_sFormat, _obj);
        }
        
        #endregion
    }
    
    /// <summary>
    /// Carries only the device list; the parameterless constructor leaves it null.
    /// </summary>
    public class CSRestartDevicesWorkerArgs
    {
        private List<ICSDevice> m_liDevices;
        
        public List<ICSDevice> Devices
        {
            get { return m_liDevices; }
        }
        
        public CSRestartDevicesWorkerArgs()
            : this(null)
        {
        }
        
        public CSRestartDevicesWorkerArgs(List<ICSDevice> _liDevices)
        {
            m_liDevices = _liDevices;
        }
    }






    /// <summary>
    /// The unload worker's OnDoWork fills this with the number of handled devices and the number of
    /// failures. It has the same shape as the restart result below.
    /// </summary>
    public class CSUnloadDevicesWorkerResult
    {
        private int m_nCompletedDevices;
        private int m_nCountFailedDevices;
        
        public int CompletedDevices
        {
            get { return m_nCompletedDevices; }
        }
        
        public int CountFailedDevices
        {
            get { return m_nCountFailedDevices; }
        }

        public CSUnloadDevicesWorkerResult()
            : this(0, 0)
        {
        }

        public CSUnloadDevicesWorkerResult(int _nCompletedDevices, int _nCountFailedDevices)
        {
            m_nCompletedDevices = _nCompletedDevices;
            m_nCountFailedDevices = _nCountFailedDevices;
        }
    }

    /// <summary>
    /// Built at the end of OnDoWork above. CompletedDevices includes failed devices, and
    /// CountFailedDevices counts those again.
    /// </summary>
    public class CSRestartDevicesWorkerResult
    {
        private int m_nCompletedDevices;
        private int m_nCountFailedDevices;
        
        public int CompletedDevices
        {
            get { return m_nCompletedDevices; }
        }
        
        public int CountFailedDevices
        {
            get { return m_nCountFailedDevices; }
        }

        public CSRestartDevicesWorkerResult()
            : this(0, 0)
        {
        }

        public CSRestartDevicesWorkerResult(int _nCompletedDevices, int _nCountFailedDevices)
        {
            m_nCompletedDevices = _nCompletedDevices;
            m_nCountFailedDevices = _nCountFailedDevices;
        }
    }
}
