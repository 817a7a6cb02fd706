using Dratalix.CS.Base.Pattern;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// <c>CSDetermineDevicesToBeCommissionedWorker</c> models a background task to determine devices, which are to be commissioned.
    /// </summary>
    public class CSDetermineDevicesToBeCommissionedWorker : BackgroundWorkerBase, IDetermineDevicesToBeCommissionedWorker, IBackgroundWorker, IDisposable, ICanFireDebugMsgEvent
    {
        #region members
        /// <summary>
        /// <c>m_log</c> is a reference to a <see cref="ILogger"/>.
        /// </summary>
        private ILogger m_log;

        /// <summary>
        /// <c>m_updateDataManager</c> is a reference to a <see cref="IUpdateDataManager"/>.
        /// </summary>
        private IUpdateDataManager m_updateDataManager;
        #endregion

        #region events
        /// <summary>
        /// <c>DebugMessageEvent</c> fires a debug message event.
        /// </summary>
        public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
        #endregion

        #region constructors/destructors
        /// <summary>
        /// Sole constructor. (Constructor for a non-derivable class.)
        /// </summary>        
        /// <param name="_log">The <c>ILogger</c> instance as a reference to the logger.</param>
        /// <param name="_updateDataManager">The <c>IUpdateDataManager</c> instance as a reference to the update data manager.</param>
        public CSDetermineDevicesToBeCommissionedWorker(ILogger _log, IUpdateDataManager _updateDataManager) :
            base()
        {
            // The logger is required; OnDoWork calls it without a null check.
            m_log                  = _log;

            m_updateDataManager    = _updateDataManager;

            // The base class has already created the BackgroundWorker, so registering DoWork here
            // is safe.
            InitWorker();
        }

        /// <summary>
        /// Releases the resources used by this <see cref="CSDetermineDevicesToBeCommissionedWorker"/> instance.
        /// </summary>
        /// <param name="_fDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool _fDisposing)
        {
            // Repeated Dispose calls return early and do not unregister twice.
            if (this.Disposed)
            {
                return;
            }

            if (_fDisposing)
            {
                // DoWork must be unregistered before the base class disposes and clears the
                // worker; otherwise this call would hit a null worker.
                UnregisterEventHandlerDoWork(OnDoWork);
            }

            base.Dispose(_fDisposing);
        }
        #endregion

        #region general methods
        /// <summary>
        /// <c>InitWorker</c> initializes the background worker.
        /// </summary>
        private void InitWorker()
        {
            // This worker never reports progress, so it overrides the base default of true.
            this.WorkerReportsProgress = false;

            // The base method removes the handler first, so repeated registration does not attach
            // it twice.
            RegisterEventHandlerDoWork(OnDoWork);
        }
        #endregion

        #region methods
        /// <summary>
        /// <c>DoDetermineDevicesToBeCommissioned</c> determines devices to be commissioned by calling the background task.
        /// </summary>
        public void DoDetermineDevicesToBeCommissioned(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly)
        {
            // The list is passed by reference; changes made by the caller while the work runs are
            // seen by the background thread.
            CSDetermineDevicesToBeCommissionedWorkerArgs args = 
                new CSDetermineDevicesToBeCommissionedWorkerArgs(_liDevices, 
                                                                 _wSelectedFirmwareVersion, 
                                                                 _fUseLatestVersion, 
                                                                 _fActivationOnly);

            // If a run is in progress, it is cancelled and this request is queued to start after
            // the old run completes.
            this.RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(args);
        }
        #endregion

        #region events
        /// <summary>
        /// <c>OnDoWork</c> is the event handler for the 'DoWork EVENT'. It executes on a background thread.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DoWorkEventArgs"/>  that contains the event data.</param>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; any exception here is delivered in
            // RunWorkerCompleted.Error.
            m_log.Debug("Function '{0}.{1}(...)' Start", this.GetType().Name, new StackFrame().GetMethod().Name);

            // This is the BackgroundWorker created in the base class, which is where cancellation
            // is read.
            BackgroundWorker worker = sender as BackgroundWorker;

            // Throws NullReferenceException if the argument has another type or is null.
            CSDetermineDevicesToBeCommissionedWorkerArgs args = e.Argument as CSDetermineDevicesToBeCommissionedWorkerArgs;

            List<ICSDevice> liDevices     = args.Devices;
            ushort wSelectedFirmwareVersion = args.SelectedFirmwareVersion;
            bool fUseLatestVersion = args.UseLatestVersion;
            bool fActivationOnly = args.ActivationOnly;
#pragma warning disable IDE0039 // Lokale Funktion verwenden
            // Gives the data manager a way to poll for cancellation during long loops.
            Func<bool> cancellationDelegate = delegate ()
            {
                return worker.CancellationPending;
            };
#pragma warning restore IDE0039 // Lokale Funktion verwenden
            // during a determine iteration, we save the device->version collection, because it can take a while
            // get and check the firmware versions for the selected devices
            Dictionary<ICSDevice, ushort> selectedDeviceToFWVersionDict = new Dictionary<ICSDevice, ushort>();
            // A result of zero or less means no devices were checked or the check was cancelled;
            // then the next step is skipped.
            int nCountOfDevicesToCommission = m_updateDataManager.GetAndCheckFirmwareVersionForDevices(liDevices,
                                                                                            wSelectedFirmwareVersion,
                                                                                            fUseLatestVersion,
                                                                                            fActivationOnly,
                                                                                            ref selectedDeviceToFWVersionDict,
                                                                                            cancellationDelegate);

            // Starts empty, so a run with no progress still returns an empty result.
            List<ICSDevice> liDevicesToBeCommissioned = new List<ICSDevice>();
            // This step only runs when the version check above produced something to work with.
            if (nCountOfDevicesToCommission > 0)
            {
                // determine devices to be commissioned
                m_updateDataManager.DetermineDevicesToBeCommissioned(selectedDeviceToFWVersionDict,
                                                                     fActivationOnly,
                                                                     ref liDevicesToBeCommissioned,
                                                                     cancellationDelegate);

                // Cancellation is recorded only if it was requested during the check step.
                if (worker.CancellationPending == true)
                {
                    // With Cancel set, the result must not be read, because BackgroundWorker
                    // throws on e.Result access in that case.
                    e.Cancel = true;
                }
            }

            // A cancel requested during the first step without progress leaves Cancel false, so an
            // empty result is returned.
            if (!e.Cancel)
            {
                // return the result
                e.Result = new CSDetermineDevicesToBeCommissionedWorkerResult(fActivationOnly,
                                                                              liDevicesToBeCommissioned);

            }

            // Not logged if an exception was thrown earlier in the method.
            m_log.Debug("Function '{0}.{1}(...)' End", this.GetType().Name, new StackFrame().GetMethod().Name);
        }
        #endregion

        #region event invocators
        /// <summary>
        /// <c>FireDebugMessageEvent</c> is the event invocator for the debug message event.
        /// </summary>
        /// <param name="e">The <see cref="DebugMessageEventArgs"/> instance containing the event data.</param>
        private void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            // The null-conditional call avoids a race with handlers being removed on another
            // thread.
            DebugMessageEvent?.Invoke(this, e);
        }
        #endregion
    }
}
