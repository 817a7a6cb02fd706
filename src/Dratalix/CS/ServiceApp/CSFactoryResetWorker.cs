/*
 * Resets a list of devices to factory settings one after another on a background worker.
 * DoFactoryReset wraps the list in CSFactoryResetWorkerArgs and starts the worker through the base
 * class. OnDoWork reads that argument back, marks each device in progress, asks the download
 * component to reset it and reports progress twice per device. The worker result carries the
 * number of processed devices and the number of failures, and debug messages are routed to the
 * download component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using DranoTra.Ets.Sdk;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;






namespace Dratalix.CS.ServiceApp
{
    public class CSFactoryResetWorker : BackgroundWorkerBase, IFactoryResetWorker
    {
        private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Reset to factory settings was canceled by user";
        
        #region class attributes
        
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private readonly IProject m_project;
        private IDownload m_download;
        
        #endregion
        
        public CSFactoryResetWorker(ILogger _log, IEtsInfo _etsInfo, IProject _project, IDownload _download)
        {
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_download = _download;
            
            InitWorker();
        }
        
        /// <summary>
        /// OnDoWork is detached only on an explicit dispose, and a second call returns at once, so
        /// the handler is not unregistered twice.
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
        
        public void DoFactoryReset(List<ICSDevice> _liDevices)
        {
            CSFactoryResetWorkerArgs workerArgs = new CSFactoryResetWorkerArgs(_liDevices);
            RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(workerArgs);
        }
        
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            //check and get arguments
            BackgroundWorker worker = sender as BackgroundWorker;
            List<ICSDevice> liCSDevices = (e.Argument as CSFactoryResetWorkerArgs).Devices;
            
            // nCountCompleted counts every processed device, failed ones included; failures are
            // tracked separately in nCountFailedDevices.
            int nCountCompleted = 0;
            int nCountFailedDevices = 0;
            int nProgressPercentage = 0;
            UpdateProgressEventArgs updateProgressEventArgs = null;

            //dowork            
            foreach (ICSDevice csDevice in liCSDevices)
            {
                //check worker state
                if (worker.CancellationPending == true)
                {
                    // Cancellation is checked only between devices, so a reset already running is
                    // finished first. The loop then stops, and the result below still gets the
                    // counts reached so far.
                    string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
                    m_log.Info(sMessage);
                                        
                    ShowDebugMsg(sMessage);
                    
                    e.Cancel = true;
                    break;
                }

                //prepare reset
                csDevice.SetDeviceState(EnumDeviceState.dsInProgress);

                // The first report passes -1 instead of a percentage together with the count
                // before this device, marking that the device has started; the update flag is
                // false here.
                updateProgressEventArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountCompleted, new CSDevice(csDevice), false);
                worker.ReportProgress(-1, updateProgressEventArgs);

                //DoReset
                bool fDoUpdate = false;
                byte bUpdateObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID;
                // The invalid update object index lets the download look the object up on the
                // device; the maximum APDU length is handed through as it is.
                if (m_download.DoResetToFactorySettings(csDevice, CSDLConst.nMAX_APDU_LENGTH, bUpdateObjectIndex))
                {
                    // On success the device state and its interface objects are reset, and the
                    // following report is flagged for update; on failure the device is left in the
                    // error state.
                    csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
                    fDoUpdate = true;
                }
                else
                {
                    csDevice.SetDeviceState(EnumDeviceState.dsError);
                    nCountFailedDevices++;
                }

                nCountCompleted++;
                // This is the share of processed devices, rounded to an int: with 3 devices the
                // reports read 33, 67 and 100. An empty list never enters the loop, so this
                // division never runs with a Count of zero.
                nProgressPercentage = Convert.ToInt32((((double)nCountCompleted / liCSDevices.Count) * 100));
                updateProgressEventArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountCompleted, new CSDevice(csDevice), fDoUpdate);
                worker.ReportProgress(nProgressPercentage, updateProgressEventArgs);
            }

            //DoWork Finalize            
            e.Result = new CSFactoryResetWorkerResult(nCountCompleted, nCountFailedDevices);

            // Because cancellation only breaks the loop, this end log line is reached whether or
            // not the run was canceled.
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            m_download.ShowDebugMsg(_sFormat, _obj);
        }

        #endregion
    }

    public class CSFactoryResetWorkerArgs
    {
        /// <summary>
        /// The parameterless constructor leaves this list null.
        /// </summary>
        List<ICSDevice> m_liDevices;
        
        public List<ICSDevice> Devices
        {
            get { return m_liDevices; }
        }
        
        public CSFactoryResetWorkerArgs()
            : this(null)
        {
        }
        
        public CSFactoryResetWorkerArgs(List<ICSDevice> _liDevices)
        {
            m_liDevices = _liDevices;
        }
    }
}
