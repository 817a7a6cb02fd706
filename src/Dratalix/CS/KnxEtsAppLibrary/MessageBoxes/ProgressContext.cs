/*
 * Wraps the BackgroundWorker and DoWorkEventArgs of a running job so that the work delegate can
 * report progress messages and poll for cancellation. The Report overloads format the text and
 * forward it to ReportProgress only when the worker reports progress. The cancellation check
 * copies a pending cancel request into DoWorkEventArgs.Cancel. Once set, it stays set, and the
 * worker's completion then marks the run as cancelled.
 */
using System;
using System.ComponentModel;

namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
    public class ProgressContext
    {
        #region Attributes

        private BackgroundWorker m_worker;
        private DoWorkEventArgs m_eventArgs;

        #endregion
        
        #region Contructor
        public ProgressContext(BackgroundWorker _worker, DoWorkEventArgs _eventArgs)
        {
            if(_worker == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_worker"));
            }

            if (_eventArgs == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_eventArgs"));
            }

            m_worker = _worker;
            m_eventArgs = _eventArgs;
        }
        #endregion

        #region Public Methods

        public void CancelAsync()
        {
            if (m_worker != null)
            {
                m_worker.CancelAsync();
            }
        }

        public bool IsBusy()
        {
            bool fResult = false;
            if (m_worker != null)
            {
                fResult = m_worker.IsBusy;
            }

            return fResult;
        }

        public bool IsCancellationPending()
        {
            return CheckForPendingCancellation();            
        }

        public void Report(string _sFormat, params object[] _arg)
        {
            // Formats the text first, then reports it with 0 percent.
            Report(0, string.Format(_sFormat, _arg));
        }

        public void Report(int _nPercentProgress, string _sFormat, params object[] _arg)
        {
            Report(_nPercentProgress, string.Format(_sFormat, _arg));
        }

        public void Report(int _nPercentProgress, string _sMessage)
        {
            // ReportProgress throws when WorkerReportsProgress is false, so in that case the
            // message is dropped instead.
            if (m_worker != null && m_worker.WorkerReportsProgress)
            {
                m_worker.ReportProgress(_nPercentProgress, _sMessage);
            }
        }

        public bool ReportWithCancellationCheck(string _sFormat, params object[] _arg)
        {
            return ReportWithCancellationCheck(0, string.Format(_sFormat, _arg));
        }

        /// <summary>
        /// Returns true once cancellation is pending, so the caller can stop its loop right after
        /// the report.
        /// </summary>
        public bool ReportWithCancellationCheck(int _nPercentProgress, string _sMessage)
        {
            Report(_nPercentProgress, _sMessage);
            return CheckForPendingCancellation();
        }

        #endregion

        #region Private methodss

        /// <summary>
        /// Returns e.Cancel rather than CancellationPending, so a cancel already recorded, or one
        /// set directly on the event args, is still reported when WorkerSupportsCancellation is
        /// false.
        /// </summary>
        private bool CheckForPendingCancellation()
        {
            if (m_worker.WorkerSupportsCancellation == true)
            {
                if (m_worker.CancellationPending == true)
                {
                    m_eventArgs.Cancel = true;
                }
            }

            return m_eventArgs.Cancel;
        }

        #endregion
    }
}
