using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using DranoTra.Ets.Sdk;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;

using Application = System.Windows.Application;
using Threading = System.Windows.Threading;

//ThreadSafty Exception:
//http://stackoverflow.com/questions/33366948/ets4-pcon-add-in-thread-0xb5c-has-exited-with-code-258258-0x3fea



namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Unloads devices one by one on a background thread. Each device ends either in its earlier
    /// state, reset after a full unload, or in dsError.
    /// </summary>
    public class CSUnloadDevicesWorker : BackgroundWorkerBase, IUnloadDevicesWorker
    {
        private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Unload of devices was canceled by user";
        
        #region class attributes
        
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private readonly IProject m_project;
        private IDownload m_download;
        
        #endregion
        
        public CSUnloadDevicesWorker(ILogger _log, IEtsInfo _etsInfo, IProject _project, IDownload _download)
        {
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_download = _download;
            
            InitWorker();
        }
        
        protected override void Dispose(bool _fDisposing)
        {
            if (Disposed)
                return;
            
            if (_fDisposing)
            {
                // The DoWork handler is unhooked before base.Dispose, so a disposed worker cannot
                // start another run through this instance.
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
        
        public void DoUnloadDevice(ICSDevice _csDevice, bool _fFullUnload)
        {
            List<ICSDevice> liCSDevices = new List<ICSDevice>();
            liCSDevices.Add(_csDevice);
            DoUnloadDevices(liCSDevices, _fFullUnload);
        }
        
        public void DoUnloadDevices(List<ICSDevice> _liDevices, bool _fFullUnload)
        {
            CSUnloadDevicesWorkerArgs workerArgs = new CSUnloadDevicesWorkerArgs(_liDevices, _fFullUnload);
            // If a run is already busy, it is cancelled and a new run starts with these arguments;
            // the old device list is not merged in.
            RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(workerArgs);
        }
        
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            
            //check and get arguments
            BackgroundWorker worker = sender as BackgroundWorker;
            CSUnloadDevicesWorkerArgs csWorkerArgs = e.Argument as CSUnloadDevicesWorkerArgs;
            
            // Devices must be non-null; a null list makes the foreach throw inside DoWork. An
            // empty list yields a result of 0 and 0 and reports no progress.
            List<ICSDevice> liDevices = csWorkerArgs.Devices;
            bool fFullUnload = csWorkerArgs.FullUnload;
            bool fUnloadCompleted = false;
            
            //dowork initialization            
            int nUnloadedDevices = 0;
            int nCountFailedDevices = 0;
            int nProgressPercentage = 0;
            UnloadDevicesProgressEventArgs progressArgs = null;
            
            //Start
            foreach (ICSDevice csDevice in liDevices)
            {
                //check worker state
                if (worker.CancellationPending == true)
                {
                    string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
                    m_log.Info(sMessage);
                                     
                    ShowDebugMsg(sMessage);
                    
                    e.Cancel = true;
                    break;
                }
                
                //prepare unload                
                EnumDeviceState eDeviceStateBefore = csDevice.GetDeviceState();
                // A device left in dsError by an earlier job is reset first, so the state restored
                // after a partial unload is the reset state, not dsError.
                if (eDeviceStateBefore == EnumDeviceState.dsError)
                {
                    csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
                    eDeviceStateBefore = csDevice.GetDeviceState();
                }

                // dsInProgress is set before the first progress report so the UI shows the device
                // as busy while its reachability is checked.
                csDevice.SetDeviceState(EnumDeviceState.dsInProgress);

                // Progress -1 means no new percentage; only the device snapshot is updated. A
                // CSDevice copy is sent so the UI does not read the live object while it changes.
                progressArgs = new UnloadDevicesProgressEventArgs(liDevices.Count, nUnloadedDevices, new CSDevice(csDevice), false, false);
                worker.ReportProgress(-1, progressArgs);
                
                bool fUnloadFailed = false;
                
                //check availability                
                if (m_download.CheckDeviceReachability(csDevice.Device))
                {
                    worker.ReportProgress(-1, progressArgs);
                    
                    //do unload
                    if (DoUnload(csDevice, fFullUnload))
                    {
                        if (fFullUnload)
                        {
                            //Missing/Lost interface objects must be resetted.
                            //At second run of DoUnload(...) is no update of interface objects,
                            //because there are no interface objects.
                            csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
                            // Once one device has been fully unloaded this flag stays true for all
                            // later reports in the same run, because it is never reset inside the
                            // loop.
                            fUnloadCompleted = true;
                        }
                        else
                        {
                            //restore old state
                            csDevice.SetDeviceState(eDeviceStateBefore);
                        }
                    }
                    else
                    {
                         fUnloadFailed = true;
                    }
                }
                else
                {
                    fUnloadFailed = true;
                }
                
                // An unreachable device and a failed start request are both counted as failures
                // and leave the device in dsError.
                if (fUnloadFailed)
                {
                    csDevice.SetDeviceState(EnumDeviceState.dsError);
                    nCountFailedDevices++;
                }
                
                // Failed devices are counted too, so the progress still reaches 100 when some
                // devices fail.
                nUnloadedDevices++;
                // Example: the 3rd of 8 devices gives 3/8*100 = 37.5, which rounds to 38 with
                // banker's rounding.
                nProgressPercentage = Convert.ToInt32((((double)nUnloadedDevices / liDevices.Count) * 100));
                progressArgs = new UnloadDevicesProgressEventArgs(liDevices.Count, nUnloadedDevices, new CSDevice(csDevice), fFullUnload, fUnloadCompleted);
                worker.ReportProgress(nProgressPercentage, progressArgs);
            }
            
            //DoWork Finalize            
            e.Result = new CSUnloadDevicesWorkerResult(nUnloadedDevices, nCountFailedDevices);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        /// <summary>
        /// A null device throws here, while DoUnload(IDevice) catches exceptions only from its own
        /// body.
        /// </summary>
        private bool DoUnload(ICSDevice _csDevice, bool _fFullUnload)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }
            return DoUnload(_csDevice.Device, _fFullUnload);
        }
        
        /// <summary><para>Startet das Entladen der Anwenderapplikation und der Adresstabelle aus der angegebenen KNX Device.
        ///    <para>Es ist notwendig die Methode <c>AddIn.PropertyInformation.IsConnectionRequired</c> zu verwenden um den Verbindungstyp
        ///    zu überprüfen und um dann ohne ETS AddIn Aufruf die benötigte Verbindung zu nutzen.</para></para>
        ///    <para>Dieser Vorgang wird nicht rückgängig gemacht oder abgebrochen wenn zv der Arbeitsablauf
        ///    abgebrochen wird.</para>
        ///    <para>Da diese Funktion nicht synchron lauffähig ist, bedeutet das, sofort nach Rückkehr des Aufrufs
        ///    können nicht alle Entladevorgänge abgeschlossen sein. IDevice fordert die gerätespezifischen Werte vom
        ///    Gerät an, die diese Werte in der Rückmeldung
        ///    <c>AddIn.DeviceProcessMessage(...)</c> 
        ///    zurückliefert. Anschließend wird die Datenstruktur aktualisiert und eine Benachrichtigung
        ///    <c>AddIn.DevicePropertyChanged(...)</c> erzeugt.</para></summary>
        ///
        /// <param name = "_device">The IDevice to unload.</param>
        /// <param name = "_fFullUnload">The flag instructs ETS to perform a full unload of the targeted device. Set '_fFullUnload' to 
        ///                              'true' if you want to do a full unload.</param>
        /// <remarks>Return success
        ///          <para>Da diese Funktion nicht synchron lauffähig ist, bedeutet das Umgekehrt, das Erfolg oder Field
        ///          sofort nach der Anforderung fest steht. Der Erfolg ist nicht implizit mit dem Erfolg der abgeschlossenen
        ///          Entladung gleich zusetzen, sondern für den erfolgreich angeforderten Start zu sehen.</para></remarks>
        private bool DoUnload(IDevice _device, bool _fFullUnload)
        {
            // Success means only that the unload was started, not that it has finished; see the
            // remarks above.
            bool fRetVal = false;
            string sNameOfDevice = CSDevice.CreateNameFromDevice(_device);
            
            try
            {
                // Project calls run on the UI dispatcher thread because the COM project objects
                // must not be used from the worker thread. Invoke blocks until the call has
                // finished, so fRetVal is set before it is returned.
                Application.Current.Dispatcher.Invoke(Threading.DispatcherPriority.Normal, new Action(
                    () =>
                {
                    //get unload result first
                    fRetVal = m_project.Root.StartUnload(_device, _fFullUnload);
                    
                    if (fRetVal)
                    {
                        // A full unload clears every ETS programming flag; a partial unload clears
                        // only the program, parameter and group flags.
                        if (_fFullUnload)
                        {
                            CSDeviceManager.SetAllEtsProgFlags(_device, false);
                        }
                        else
                        {
                            CSDeviceManager.SetEtsProgFlagsPrgParGrp(_device, false);
                        }
                    }
                } //endof UI Thread
                    )  
                );
            } //endof try
            catch (Exception exc)
            {
                // An exception from the dispatcher call counts as failure, so one bad device does
                // not end the run.
                m_log.Error("Start unload - device {0} - error -{1}", sNameOfDevice, exc.Message);
                
                string sCurMethod = new StackFrame().GetMethod().Name; //Get current Method
                ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", sCurMethod, exc.Message);
                
                fRetVal = false;
            }
            
            return fRetVal;
        }
        
        /// <summary>
        /// Requires m_download to also implement ICanShowDebugMsg; otherwise the cast throws.
        /// </summary>
        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            m_download.ShowDebugMsg(_sFormat, _obj);
        }
        #endregion
    }
    
    public class CSUnloadDevicesWorkerArgs
    {
        private List<ICSDevice> m_liDevices;
        private bool m_fFullUnload;
        
        public List<ICSDevice> Devices
        {
            get { return m_liDevices; }
        }
        
        public bool FullUnload
        {
            get { return m_fFullUnload; }
        }
        
        public CSUnloadDevicesWorkerArgs()
            : this(null, false)
        {
        }
        
        public CSUnloadDevicesWorkerArgs(List<ICSDevice> _liDevices, bool _fFullUnload)
		{
            m_liDevices = _liDevices;
            m_fFullUnload = _fFullUnload;

		}
    }
}
