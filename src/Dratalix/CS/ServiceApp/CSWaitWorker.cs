using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using Dratalix.CS.ServiceApp.Events;



namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Counts down a wait on a background thread, reports the seconds left, and returns the
    /// pass-through object so the caller can continue its work afterwards.
    /// </summary>
    public class CSWaitWorker : BackgroundWorkerBase, IWaitWorker, ICanFireDebugMsgEvent
    {
        private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Waiting for restart of devices was canceled by user";
        private const int nDEFAULT_TIME_TO_SLEEP_IN_SEC = 2;
        private const int nMILLIS_PER_SECOND = 1000;
        
        #region class attributes
        
        private ILogger m_log;

        #endregion

        //Implements ICanFireDebugMsgEvent
        public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;     //Calling instance is this
        
        public CSWaitWorker(ILogger _log)
        {
            m_log = _log;
            InitWorker();
        }
        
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
        
        public void DoWait(int _nTimeToWaitInSeconds, object _objPassThrough)
        {
            CSWaitWorkerArgs workerArgs = new CSWaitWorkerArgs(_nTimeToWaitInSeconds, _objPassThrough);
            RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(workerArgs);
        }
        
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            
            //check and get arguments
            BackgroundWorker worker = sender as BackgroundWorker;
            CSWaitWorkerArgs csWorkerArgs = e.Argument as CSWaitWorkerArgs;
            
            WaitProgressEventArgs workerProgressEventArgs = null;
            
            //aktuelle und verbleibende Zeit auf dem UI anzeigen
            int nTimeLeft = csWorkerArgs.TimeToWaitInSeconds;
            int nIntervall = nDEFAULT_TIME_TO_SLEEP_IN_SEC;
            
            while (nTimeLeft > 0)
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
                
                workerProgressEventArgs = new WaitProgressEventArgs(nTimeLeft);
                worker.ReportProgress(-1, workerProgressEventArgs);
                
                // Cancellation is checked only between sleeps, so a cancel can take up to two
                // seconds to take effect.
                Thread.Sleep(nIntervall * nMILLIS_PER_SECOND);
                
                nTimeLeft -= nIntervall;
                
                // The last step is shortened to what remains. Example: 5 seconds waits 2, 2 and
                // then 1. An odd total never goes below zero.
                if (nTimeLeft < nIntervall)
                {
                    nIntervall = nTimeLeft;
                }
            }
            
            //DoWork Finalize
            e.Result = new CSWaitWorkerResult(csWorkerArgs.TimeToWaitInSeconds, csWorkerArgs.ObjectPassThrough);
            
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }
        
        
        #region Implements ICanFireDebugMsgEvent
        //Cross-Thread debugging message requests are expensive and may result
        //in cross-thread COM marshalling exceptions (RPC_E_WRONG_THREAD).
        //This is a normal behavior when working with ETS COM.
        //The preferred way would be, to organize this debug message call on the UI thread.
        //But for this purpose, we have separate this code.
        private void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<DebugMessageEventArgs> tmpDebugMessageEvent = this.DebugMessageEvent;
            if (tmpDebugMessageEvent != null)
            {
                tmpDebugMessageEvent(this, e);
            }
        }
        
        /// <summary>
        /// This method is empty, so cancel messages from this worker reach only the log.
        /// </summary>
        private void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            
        }
        #endregion Implements ICanFireDebugMsgEvent
        
        #endregion
    }
}
