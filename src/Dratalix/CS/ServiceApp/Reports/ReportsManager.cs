using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Dratalix.CS.Base.Pattern;
using DataFramework;

namespace Dratalix.CS.ServiceApp.Reports
{
    /// <summary>
    /// Runs log file imports on a worker and forwards its progress and completion to its own
    /// events. Progress from the log files manager is relayed only while an import is running.
    /// </summary>
    public class ReportsManager : DisposableBase, IReportsManager, IHasBackgroundWorker
    {
        /// <summary> Enum for ProgressState </summary>
        /// <remarks> Needed for ACTool. </remarks>
        public enum ProgressState
        {
            Inactive = 0,
            Normal,
            Error,
            Success
        }

        private static string sFORMAT_ERROR_EMPTY_DIRECTORY = "Selected directory is empty [{0}]";

        /// <summary> Seperator character for dividing a name from its extension </summary>
        public static string sFILE_EXT_SEPARATOR = ".";

        public static string sFILE_EXT_CSV = "csv";
        public static string sFILE_EXT_CSV_SEP = sFILE_EXT_SEPARATOR + sFILE_EXT_CSV;

        private ILogger m_log;
        private ILogFilesManager m_logFilesManager;
        private string m_sRegExPattern;

        private IImportLogFilesWorker m_importLogFilesWorker;
        
        public event EventHandler<EventArgs> ImportLogFilesStarted;
        public event EventHandler<RunWorkerCompletedEventArgs> ImportLogFilesCompleted;
        public event EventHandler<ProgressChangedEventArgs> ImportLogFilesProgressChanged;

        /// <summary> The LogFiles contained in the LogFilesManager </summary>
        public LogFilesEtsStandard LogFilesEtsStandard
        {
            get
            {
                return m_logFilesManager.LogFilesEtsStandard;
            }
        }

        public bool IsWorkerBusy
        {
            get
            {
                return m_importLogFilesWorker.IsBusy;
            }
        }

        public ReportsManager(ILogger _log, ILogFilesManager _logFilesManager)
        {
            m_log = _log;
            m_logFilesManager = _logFilesManager;
            
            // Pattern that log lines must match to count as report entries: plugin name,
            // delimiter, then "ReportEntry: ".
            m_sRegExPattern = _log.PluginName + LogDataBase.sDELIMETER + "ReportEntry: ";

            InitImportLogFilesWorker(_log);
        }

        /// <summary>
        /// Executes tasks that define when an object is "no longer needed."
        /// </summary>
        /// <param name="_fDisposing"> True if user manually called dispose, false if GC disposes. </param>
        protected override void Dispose(bool _fDisposing)
        {
            //Check to see if Dispose has already been called.
            if (Disposed)
            {
                return;
            }

            if (_fDisposing)
            {
                // Dispose managed resources
                DisposeWorker();

                // Detaches relay handlers so the manager, which outlives this object, no longer
                // refers to it.
                UnregisterEventHandlerOfLogFilesManager(m_logFilesManager);
            }

            base.Dispose(_fDisposing);
        }

        private void DisposeWorker()
        {
            if (m_importLogFilesWorker != null)
            {
                // Handlers are removed before disposal so a late completion cannot reach a
                // half-disposed manager.
                UnregisterEventHandlerOfImportLogFiles(m_importLogFilesWorker);

                m_importLogFilesWorker.Dispose();
                // Setting this to null lets DisposeWorker run twice safely. After that,
                // IsWorkerBusy and the cancel methods would throw.
                m_importLogFilesWorker = null;
            }
        }

        #region Member functions

        public void DoCancelWorker()
        {
            m_importLogFilesWorker.DoCancel();
        }

        public void DoCancelWorkerIfIsBusy()
        {
            if (IsWorkerBusy)
            {
                DoCancelWorker();
            }
        }

        private void InitImportLogFilesWorker(ILogger _log)
        {
            if (m_importLogFilesWorker != null)
            {
                return;
            }
            
            m_importLogFilesWorker = new ImportLogFilesWorker(_log);

            RegisterEventHandlerOfImportLogFiles(m_importLogFilesWorker);
        }

        private void RegisterEventHandlerOfImportLogFiles(IImportLogFilesWorker _worker)
        {
            // Removing first keeps the handlers from being attached twice when registration
            // repeats.
            UnregisterEventHandlerOfImportLogFiles(_worker);

            _worker.CompleteEvent += OnImportLogFiles_RunWorkerCompleted;
            _worker.ProgressChangedEvent += OnImportLogFiles_ProgressChanged;
        }

        private void RegisterEventHandlerOfLogFilesManager(ILogFilesManager _logFilesManager)
        {
            // Same guard against double subscription, which would duplicate every progress event.
            UnregisterEventHandlerOfLogFilesManager(_logFilesManager);

            _logFilesManager.ProgressChanged += OnImportLogFiles_ProgressChanged;
        }

        private void UnregisterEventHandlerOfImportLogFiles(IImportLogFilesWorker _worker)
        {
            _worker.CompleteEvent -= OnImportLogFiles_RunWorkerCompleted;
            _worker.ProgressChangedEvent -= OnImportLogFiles_ProgressChanged;
        }

        private void UnregisterEventHandlerOfLogFilesManager(ILogFilesManager _logFilesManager)
        {
            _logFilesManager.ProgressChanged -= OnImportLogFiles_ProgressChanged;
        }

        /// <summary>
        /// Exports a CSV file with the log data of all imported ETS standard log files.
        /// </summary>
        /// <param name="_sCsvFilePath"></param>
        public bool ExportToCsvFile(string _sCsvFilePath)
        {
            List<LogDataBase> liLogData = new List<LogDataBase>();

            // Every entry in LogFiles is cast to LogFileEtsStandard; a file of another type throws
            // InvalidCastException.
            foreach (KeyValuePair<uint, LogFileBase> kvp in LogFilesEtsStandard.LogFiles)
            {
                foreach (KeyValuePair<uint, LogDataBase> kvp2 in ((LogFileEtsStandard)kvp.Value).LogData)
                {
                    liLogData.Add(kvp2.Value);
                }
            }

            return m_logFilesManager.ExportToCsvFile(_sCsvFilePath, liLogData);
        }

        /// <summary>
        /// Import the LogFiles and Data from the given Directory.
        /// </summary>
        /// <param name="_sLogFilesDirectory"> The Directory where the Log Files are located. </param>
        public void ImportLogFiles(string _sLogFilesDirectory, string _sNameOfLogFiles)
        {
            // An empty directory is only logged, and neither the started nor the completed event
            // fires.
            if (!CSHelper.IsDirectoryEmpty(_sLogFilesDirectory))
            {
                string[] asLogFilesOrDirectory = new string[] { _sLogFilesDirectory };

                // Imports only ETS standard files and does not ignore errors.
                ImportLogFilesEts(asLogFilesOrDirectory, _sNameOfLogFiles, true, false, m_sRegExPattern);
            }
            else
            {
                m_log.Error(sFORMAT_ERROR_EMPTY_DIRECTORY, _sLogFilesDirectory);
            }
        }

        /// <summary>
        /// Import the ETS LogFiles and Data from the given Array of Paths to LogFiles or to a directory where these can be found.
        /// </summary>
        /// <param name="_asLogFilesOrDirectory"> Array of Paths to LogFiles or to a directory where these can be found. </param>
        /// <param name="_sNameOfLogFiles"> The Name of the LogFiles to be imported (Foldername, ProjectName, ...) </param>
        /// <param name="_fImportLogFileTypeEtsStandard"> Import only LogFiles of type EtsStandard (FileTypeSignatureNr == 10). </param>
        /// <param name="_fIgnoreErrors"> Ignore errors during Import of selected LogFiles. </param>
        /// <param name="_sRegExPattern"> The RegEx to parse the Log data with. </param>
        private void ImportLogFilesEts(string[] _asLogFilesOrDirectory, string _sNameOfLogFiles, bool _fImportLogFileTypeEtsStandard, bool _fIgnoreErrors, string _sRegExPattern)
        {
            // A null or empty path list returns without raising any event.
            if (_asLogFilesOrDirectory == null)
            {
                return;
            }

            if (_asLogFilesOrDirectory.Length == 0)
            {
                return;
            }

            // Signalize: Work started
            FireEventImportLogFilesStarted(new EventArgs());

            // Subscribed per import and removed again on completion.
            if (!m_logFilesManager.ProgressChangedRegistered)
            {
                RegisterEventHandlerOfLogFilesManager(m_logFilesManager);
            }

            m_importLogFilesWorker.DoImportLogFiles(m_logFilesManager, _asLogFilesOrDirectory, _sNameOfLogFiles, _fImportLogFileTypeEtsStandard, _fIgnoreErrors, _sRegExPattern);
        }

        public void CancelImport()
        {
            m_importLogFilesWorker.DoCancel();
        }

        public bool IsImportInProgress()
        {
            return m_importLogFilesWorker.IsBusy;
        }

        private void OnImportLogFiles_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Show progress
            FireEventImportLogFilesProgressChanged(e);
        }

        private void OnImportLogFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching here stops later manager progress from showing up as import progress.
            UnregisterEventHandlerOfLogFilesManager(m_logFilesManager);

            // Enable all import functions again
            FireEventImportLogFilesCompleted(e);
        }

        private void FireEventImportLogFilesCompleted(RunWorkerCompletedEventArgs _eventArgs)
        {
            if (ImportLogFilesCompleted != null)
            {
                ImportLogFilesCompleted(this, _eventArgs);
            }
        }

        private void FireEventImportLogFilesProgressChanged(ProgressChangedEventArgs _eventArgs)
        {
            if (ImportLogFilesProgressChanged != null)
            {
                ImportLogFilesProgressChanged(this, _eventArgs);
            }
        }

        private void FireEventImportLogFilesStarted(EventArgs _eventArgs)
        {
            if (ImportLogFilesStarted != null)
            {
                ImportLogFilesStarted(this, _eventArgs);
            }
        }

        #endregion // Member functions
    }
}
