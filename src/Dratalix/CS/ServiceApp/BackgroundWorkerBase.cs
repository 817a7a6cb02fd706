using Dratalix.CS.Base.Pattern;
using System;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// <c>BackgroundWorkerBase</c> models the base for a background worker.
    /// </summary>
    public abstract class BackgroundWorkerBase : DisposableBase, IBackgroundWorker, IDisposable
    {
        #region members
        /// <summary>
        /// <c>m_bwWorker</c> is a reference to a <see cref="BackgroundWorker"/>.
        /// </summary>
        private BackgroundWorker m_bwWorker;

        /// <summary>
        /// <c>m_fWorkerReportsProgress</c> stores the worker reports progress flag.
        /// </summary>
        private bool m_fWorkerReportsProgress;

        /// <summary>
        /// <c>m_actionToRunAfterWorkCompleted</c> stores the action to run after the work is completed.
        /// </summary>
        private Action m_actionToRunAfterWorkCompleted;
        #endregion

        #region properties

        /// <summary>
        /// Defines the cancellation pending flag.
        /// </summary>
        public bool CancellationPending
        {
            // Throws after Dispose, because the worker has been set to null.
            get { return m_bwWorker.CancellationPending; }
        }

        /// <summary>
        /// Defines the busy flag.
        /// </summary>
        public bool IsBusy
        {
            // Throws after Dispose, because the worker has been set to null.
            get { return m_bwWorker.IsBusy; }
        }

        /// <summary>
        /// Defines the progress reports progress flag.
        /// </summary>
        public bool WorkerReportsProgress { set { SetWorkerReportsProgress(m_bwWorker, value); } }
        #endregion

        #region events
        /// <summary>
        /// <c>CompleteEvent</c> fires a complete event.
        /// </summary>
        public event EventHandler<RunWorkerCompletedEventArgs> CompleteEvent;

        /// <summary>
        /// <c>ProgressChangedEvent</c> fires a progress changed event.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChangedEvent;
        #endregion

        #region constructors/destructors
        /// <summary>
        /// <c>BackgroundWorkerBase</c> is the sole constructor.
        /// </summary>
        public BackgroundWorkerBase() : base()
        {
            // Cleared before InitWorker so that no run is queued at start.
            m_actionToRunAfterWorkCompleted = null;

            // This runs before the derived constructor body, so derived classes can register
            // DoWork there.
            InitWorker();
        }

        /// <summary>
        /// Releases the resources used by this <see cref="BackgroundWorkerBase"/> instance.
        /// </summary>
        /// <param name="_fDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool _fDisposing)
        {
            // Dispose is idempotent; only the first call does any work.
            if (this.Disposed)
            {
                return;
            }
            if (_fDisposing)
            {
                // The queued action is dropped first, so a later completion cannot restart a
                // disposed worker.
                m_actionToRunAfterWorkCompleted = null;
                // Guards the teardown in case the worker was never created.
                if (m_bwWorker != null)
                {
                    // The handlers are unsubscribed before disposing the worker, so late events no
                    // longer reach this instance.
                    UnregisterEventHandler(m_bwWorker);
                    m_bwWorker.Dispose();
                    m_bwWorker = null;
                }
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
            // Returns early so a second call does not replace a worker that already has handlers
            // attached.
            if (m_bwWorker != null)
            {
                return;
            }
            m_bwWorker = new BackgroundWorker();    
            // Needed for CancelAsync; without it DoCancel would throw InvalidOperationException.
            m_bwWorker.WorkerSupportsCancellation = true;
            // per default, the background worker reports progress
            SetWorkerReportsProgress(m_bwWorker, true);

            // Completion wiring drives CheckAndRunAction, which starts queued runs.
            RegisterEventHandler(m_bwWorker);
        }
        #endregion

        #region class members
        /// <summary>
        /// <c>m_lockObject</c> locks the object.
        /// </summary>
        private readonly object m_lockObject = new object();
        #endregion

        #region register/unregister event handlers
        /// <summary>
        /// <c>RegisterEventHandler</c> registers the event handler of the background worker.
        /// </summary>
        /// <param name="_bwWorker">The background worker.</param>
        private void RegisterEventHandler(BackgroundWorker _bwWorker)
        {
            // Removing the handlers first stops them being attached twice.
            UnregisterEventHandler(_bwWorker);

            _bwWorker.ProgressChanged            += OnProgressChanged;
            _bwWorker.RunWorkerCompleted         += OnRunWorkerCompleted;
        }

        /// <summary>
        /// <c>RegisterEventHandlerDoWork</c> registers the 'on do work' event handler of the background worker.
        /// </summary>
        /// <param name="_onDoWork">The 'on do work' event handler to be registered.</param>
        protected void RegisterEventHandlerDoWork(DoWorkEventHandler _onDoWork)
        {
            // Removing first keeps a handler from running twice per run.
            UnregisterEventHandlerDoWork(_onDoWork);

            m_bwWorker.DoWork += _onDoWork;
        }

        /// <summary>
        /// <c>UnregisterEventHandler</c> unregisters the event handler of the background worker.
        /// </summary>
        /// <param name="_bwWorker">The background worker.</param>
        private void UnregisterEventHandler(BackgroundWorker _bwWorker)
        {
            _bwWorker.ProgressChanged            -= OnProgressChanged;
            _bwWorker.RunWorkerCompleted         -= OnRunWorkerCompleted;
        }

        /// <summary>
        /// <c>UnregisterEventHandlerDoWork</c> unregisters the 'on do work' event handler of the background worker.
        /// </summary>
        /// <param name="_onDoWork">The 'on do work' event handler to be unregistered.</param>
        protected void UnregisterEventHandlerDoWork(DoWorkEventHandler _onDoWork)
        {
            // Removing a handler that is not attached is ignored by the event.
            m_bwWorker.DoWork -= _onDoWork;
        }
        #endregion

        #region methods
        /// <summary>
        /// <c>SetWorkerReportsProgress</c> sets the worker reports progress flag.
        /// </summary>
        /// <param name="_bwWorker">The background worker.</param>
        private void SetWorkerReportsProgress(BackgroundWorker _bwWorker, bool _fWorkerReportsProgress)
        {
            // The flag is stored alongside the worker setting but is not read in this class.
            m_fWorkerReportsProgress             = _fWorkerReportsProgress;
            // With this false, ReportProgress throws InvalidOperationException.
            _bwWorker.WorkerReportsProgress      = _fWorkerReportsProgress;
        }

        /// <summary>
        /// <c>DoCancel</c> cancels a background task.
        /// </summary>
        public void DoCancel()
        {
            // Only sets CancellationPending; the DoWork code must check it and stop.
            m_bwWorker.CancelAsync();
        }

        /// <summary>
        /// <c>DoCancelAndRunWorkerAsync</c> cancels a background task and runs the background task again.
        /// </summary>
        public void DoCancelAndRunWorkerAsync(object _oArgument)
        {
            // remember to run a new iteration after this iteration has completed
            Action actionToBeRun = delegate ()
            {
                // Runs from the completed handler, when IsBusy is already false, so RunWorkerAsync
                // does not throw.
                RunWorkerAsync(_oArgument);
            };

            // Only the last request survives; earlier queued arguments are overwritten.
            DoCancelAndSetActionToRunAfterWorkCompleted(actionToBeRun);
        }

        /// <summary>
        /// <c>DoCancelAndSetActionToRunAfterWorkCompleted</c> cancels a background task and sets the action to be called after the work is completed.
        /// </summary>
        /// <param name="_action">The action.</param>
        private void DoCancelAndSetActionToRunAfterWorkCompleted(Action _action)
        {
            // Cancel happens before the action is queued. If the run finishes in between, the
            // action waits until the next completion.
            DoCancel();

            // The lock guards the action against CheckAndRunAction running on the completion
            // thread.
            lock (m_lockObject)
            {
                // A null action would clear any pending restart.
                m_actionToRunAfterWorkCompleted = _action;
            }
        }

        /// <summary>
        /// <c>DoCancelIfIsBusy</c> cancels a background task, if it is busy.
        /// </summary>
        public void DoCancelIfIsBusy()
        {
            // Cancelling only when busy avoids leaving a stray flag before the next run starts.
            if (this.IsBusy == true)
            {
                DoCancel();
            }
        }

        /// <summary>
        /// <c>ReportProgress</c> reports the progress.
        /// </summary>
        public void ReportProgress(int _nPercentProgress, object _oUserState)
        {
            // report progress
            m_bwWorker.ReportProgress(_nPercentProgress, _oUserState);
        }

        /// <summary>
        /// <c>RunWorkerAsync</c> runs the background worker.
        /// </summary>
        public void RunWorkerAsync(object _oArgument)
        {
            // run the worker
            m_bwWorker.RunWorkerAsync(_oArgument);
        }

        /// <summary>
        /// <c>RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy</c> runs the background worker async or calls 'do cancel and run worker async' if the worker is busy.
        /// </summary>
        /// <param name="_oArgument">The arguments given to the background worker.</param>
        public void RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(object _oArgument)
        {
            // check if the worker is busy
            if (this.IsBusy == true)
            {
                // Calling RunWorkerAsync while busy would throw, so the new run is queued.
                DoCancelAndRunWorkerAsync(_oArgument);
            }
            else
            {
                // run the worker
                RunWorkerAsync(_oArgument);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// <c>ProgressChanged</c> is the event handler for the 'ProgressChanged EVENT'. It executes on the thread that created the <see cref="BackgroundWorker"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ProgressChangedEventArgs"/> that contains the event data.</param>
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the thread that created the worker when that thread has a synchronization
            // context.
            FireProgressChangedEvent(e);
        }

        /// <summary>
        /// <c>OnRunWorkerCompleted</c> is the event handler for the 'RunWorkerCompleted EVENT'. It executes on the thread that created the <see cref="BackgroundWorker"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="RunWorkerCompletedEventArgs"/> that contains the event data.</param>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Listeners get the result before any queued restart begins.
            FireCompleteEvent(e);

            // check and run the action to be called after the canceled worker work is completed
            CheckAndRunAction();
        }
        #endregion

        #region run action after work completed handling
        /// <summary>
        /// <c>CheckAndRunAction</c> checks and runs an action.
        /// </summary>
        private void CheckAndRunAction()
        {
            // The action is invoked while the lock is held; the new run it starts does not take
            // this lock.
            lock (m_lockObject)
            {
                if (m_actionToRunAfterWorkCompleted != null)
                {
                    // The action runs before the field is cleared; an exception leaves the action
                    // in place.
                    m_actionToRunAfterWorkCompleted();
                    // Cleared so that the same restart does not happen twice.
                    m_actionToRunAfterWorkCompleted = null;
                }
            }
        }
        #endregion

        #region event invocators
        /// <summary>
        /// <c>FireCompleteEvent</c> is the event invocator for the complete event.
        /// </summary>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        protected void FireCompleteEvent(RunWorkerCompletedEventArgs e)
        {
            // The result is passed on unchanged, including Cancelled and Error.
            CompleteEvent?.Invoke(this, e);
        }

        /// <summary>
        /// <c>FireProgressChangedEvent</c> is the event invocator for the progress changed event.
        /// </summary>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        protected void FireProgressChangedEvent(ProgressChangedEventArgs e)
        {
            // Fired only if progress reporting is on.
            ProgressChangedEvent?.Invoke(this, e);
        }
        #endregion
    }
}
