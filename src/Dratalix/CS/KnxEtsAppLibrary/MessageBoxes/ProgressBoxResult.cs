/*
 * Turns a BackgroundWorker completion event into a result in which at most one outcome is set.
 * Cancellation is checked first, then an error, and only a run that was neither cancelled nor
 * faulted copies the worker's Result.
 */
using System;
using System.ComponentModel;

namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
    public class ProgressBoxResult
    {
        public object Result
        {
            get;
            private set;
        }

        public bool Cancelled
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }

        public bool OperationFailed
        {
            get
            {
                return Error != null;
            }
        }

        public ProgressBoxResult(RunWorkerCompletedEventArgs _e)
        {
            // The order matters, because reading RunWorkerCompletedEventArgs.Result throws when
            // the run was cancelled or ended with an error.
            if (_e.Cancelled)
            {
                this.Cancelled = true;
                return;
            }
            if (_e.Error != null)
            {
                this.Error = _e.Error;
                return;
            }
            this.Result = _e.Result;
        }
    }
}
