/*
 * Updates the firmware of a list of devices one after another on a background worker.
 * DoUpdateFirmware packs the update data manager and the devices into CSUpdateFirmwareWorkerArgs.
 * OnDoWork reads each device's firmware app interface object, asks the update data manager for
 * matching update data and whether commissioning is needed, then has the download component run
 * the update. A cancellation closure is handed to the lookups so they can stop early. The result
 * collects the counts, the successfully updated devices, whether any downgrade was done and the
 * longest activation time seen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using DranoTra.Ets.Sdk;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;

using Dratalix.CS.ServiceApp.Data;


namespace Dratalix.CS.ServiceApp
{
    public class CSUpdateFirmwareWorker : BackgroundWorkerBase, IUpdateFirmwareWorker
    {
        private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Update of firmware was canceled by user";
        private const string sLOG_MESSAGE_WAITING_FOR_RESTART_OF_DEVICES_CANCELED_BY_USER = "Waiting for restart of devices was canceled by user";
        
        private const int nDEFAULT_TIME_TO_SLEEP_IN_SEC = 2;
        private const int nMILLIS_PER_SECOND = 1000;

        #region class attributes
        
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private readonly IProject m_project;
        private IDownload m_download;
        private IUpdateDataManager m_updateDataManager;

        #endregion
        
        #region constructor
        
        public CSUpdateFirmwareWorker(ILogger _log, IEtsInfo _etsInfo, IProject _project,
                                      IDownload _download, IUpdateDataManager _updateDataManager)
        {
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_download = _download;
            m_updateDataManager = _updateDataManager;
            
            InitWorker();
        }
        
        #endregion
        
        /// <summary>
        /// This follows the same dispose pattern as the other workers: OnDoWork is unhooked on an
        /// explicit dispose, and the method returns early if already disposed.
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
        
        public void DoUpdateFirmware(List<ICSDevice> _liDevices)
        {
            // The update data manager travels inside the worker arguments, so OnDoWork reads it
            // from there rather than from the field.
            CSUpdateFirmwareWorkerArgs workerArgs = new CSUpdateFirmwareWorkerArgs(m_updateDataManager, _liDevices);
            RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(workerArgs);
        }
        
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            
            //check and get arguments
            BackgroundWorker worker = sender as BackgroundWorker;
            CSUpdateFirmwareWorkerArgs csUpdateFirmwareWorkerArgs = e.Argument as CSUpdateFirmwareWorkerArgs;

            IUpdateDataManager updateDataManager = csUpdateFirmwareWorkerArgs.UpdateDataManager;
            List<ICSDevice> liCSDevices = csUpdateFirmwareWorkerArgs.Devices;
            
            //closure
            Func<bool> fncDoCancel = () =>
            {
                // The closure reads CancellationPending on every call, so lookups that take it see
                // a cancel requested while they run, not only between devices.
                return worker.CancellationPending;
            };
            
            //dowork 

            int nCountOfUpdatedDevices = 0;
            int nCountFailedDevices = 0;
            
            // Only devices whose update succeeded are added here; failed devices are only counted.
            List<ICSDevice> liCompletedDevices = new List<ICSDevice>();
                        
            bool fAtLeastOneDowndateDone = false;
            // Holds the longest ActivationDuration, in seconds, over all devices with update data:
            // durations 30, 45 and 10 leave 45. It stays 0 if no device had update data.
            int nMaxWaitTimeAfterActivationInSecs = 0;
            
            int nCountUpdatedDevicesInPercentage = 0;
            UpdateProgressEventArgs progressArgs = null;
            
            //Start
            foreach (ICSDevice csDevice in liCSDevices)
            {
                //check worker state
                if (worker.CancellationPending == true)
                {
                    // Cancellation is checked only between devices; an update already running
                    // finishes first, and the result below still reports the counts so far.
                    string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
                    m_log.Info(sMessage);

                    ShowDebugMsg(sMessage);

                    e.Cancel = true;
                    break;
                }

                //prepare activation
                csDevice.SetDeviceState(EnumDeviceState.dsInProgress);

                // This first report passes -1 in place of a percentage, along with the count
                // before this device.
                progressArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountOfUpdatedDevices, new CSDevice(csDevice), false);
                worker.ReportProgress(-1, progressArgs);

                //determine firmware app interfaceobject and get version of firmware app
                Byte nFwAppInterfaceObjIdx = ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID;
                UInt16 nFirmwareAppVersionInDevice = 0;
                
                // If no firmware app interface object is found, the index stays invalid and
                // version 0 is used for the update data lookup.
                IInterfaceObjectUpdate fwAppInterfaceObjUpdate = csDevice.GetInterfaceObjectUpdateFirmwareApp(fncDoCancel);
                if (fwAppInterfaceObjUpdate != null)
                {
                    nFwAppInterfaceObjIdx = fwAppInterfaceObjUpdate.ObjectIndex;
                    nFirmwareAppVersionInDevice = fwAppInterfaceObjUpdate.Version;
                }

                //get update data for device and firmware app version
                bool fEtsComissioningNeeded = false;
                bool fIsDowndate = false;
                bool fDoUpdate = false;
                
                //determine update data
                IUpdateDataEntrySoftwareApp updateData
                    = updateDataManager.GetUpdateDataWithFirmwareAppForDeviceAndFWVersion(csDevice, nFirmwareAppVersionInDevice,
                                                                                          fncDoCancel);
                
                // Without update data the device is still passed to DoUpdate, with commissioning
                // and downgrade both false; the failed lookup is only logged.
                if (updateData != null)
                {
                    //check if new firmware needs Execution of function ETS.Commisioning()
                    fEtsComissioningNeeded = updateDataManager.DetermineEtsCommissioning(csDevice, updateData, fncDoCancel);
                    
                    //calculate max waitingtime -> loop only progresspercentage
                    nMaxWaitTimeAfterActivationInSecs = Math.Max(nMaxWaitTimeAfterActivationInSecs, updateData.ActivationDuration);
                    
                    //Indicates, if we have downgraded the application at least once.
                    fIsDowndate = updateData.IsDowndate;
                    if (fIsDowndate)
                    {
                        // Once set, this flag stays true even if later devices are plain updates.
                        fAtLeastOneDowndateDone = true;
                    }
                }
                else
                {
                    //error -> continue with progressbar -> no exception
                    string sErrMessage = String.Format("Ermittlung der Update-Daten für Gerät {0} {1} fehlgeschlagen",
                                                       csDevice.Device.IndividualAddressString, csDevice.Device.Name);
                    
                    ShowDebugMsg(sErrMessage);
                    m_log.Info(sErrMessage);
                }
                
                // The object index and the two flags worked out above go to the download component
                // together with the maximum APDU length.
                if (m_download.DoUpdate(csDevice, CSDLConst.nMAX_APDU_LENGTH,
                                        nFwAppInterfaceObjIdx, fEtsComissioningNeeded, fIsDowndate))
                {
                    csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
                    liCompletedDevices.Add(csDevice);
                    // A device is flagged for update in the progress report only after a
                    // successful run that needed commissioning or was a downgrade.
                    fDoUpdate = (fEtsComissioningNeeded || fIsDowndate);
                }
                else
                {
                    csDevice.SetDeviceState(EnumDeviceState.dsError);
                    // The processed count below still advances for a failed device, so only this
                    // counter separates failures.
                    nCountFailedDevices++;
                }

                nCountOfUpdatedDevices++;
                // The percentage is the share of processed devices, rounded: 2 of 5 gives 40, and
                // 1 of 3 gives 33.
                nCountUpdatedDevicesInPercentage = Convert.ToInt32((((double)nCountOfUpdatedDevices / liCSDevices.Count) * 100));
                progressArgs = new UpdateProgressEventArgs(liCSDevices.Count, nCountOfUpdatedDevices, new CSDevice(csDevice), fDoUpdate);
                worker.ReportProgress(nCountUpdatedDevicesInPercentage, progressArgs);
            }

            //DoWork Finalize            
            e.Result = new CSUpdateFirmwareWorkerResult(nCountOfUpdatedDevices, nCountFailedDevices, liCompletedDevices,
                                                        fAtLeastOneDowndateDone, nMaxWaitTimeAfterActivationInSecs);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        /// <summary>
        /// Debug output goes through the download component, as in the other workers.
        /// </summary>
        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            m_download.ShowDebugMsg(_sFormat, _obj);
        }
        
        #endregion
    }
}
