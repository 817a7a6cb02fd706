/*
 * Runs a log-file import on a background worker and packages its outcome. DoImportLogFiles
 * validates the paths, packs every option into an ImportLogFilesWorkerArgs and starts the worker;
 * OnDoWork then runs on the worker thread, unpacks those arguments, calls the log-files manager,
 * reports progress and stores an ImportLogFilesWorkerResult in the event args. The constructor
 * registers OnDoWork as the DoWork handler and Dispose removes it, so the handler is attached only
 * while the object is alive. The manager fills the error strings through ref parameters; OnDoWork
 * only prefixes them when nothing was imported.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using DataFramework;

namespace Dratalix.CS.ServiceApp
{
  /// <summary>
  /// Holds no import state of its own; everything an import needs travels in the worker argument
  /// object.
  /// </summary>
  public class ImportLogFilesWorker : BackgroundWorkerBase, IImportLogFilesWorker
  {
    #region Constants

    const string sERROR_NO_LOG_FILE_IMPORTED_ = "No log file imported!";

    #endregion Constants

    readonly ILogger m_log;

    #region Base

    public ImportLogFilesWorker(ILogger _log)
    {
      m_log = _log;
      InitWorker();
    }

    /// <summary>
    /// The Disposed check makes repeated calls harmless, and the handler is removed only on
    /// explicit disposal, not from a finalizer path.
    /// </summary>
    protected override void Dispose(bool _fDisposing)
    {
      if (Disposed) { return; }
      if (_fDisposing)
      {
        // A fresh delegate still removes the one added in InitWorker, because delegate equality
        // compares target and method, not instance.
        UnregisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
      }
      base.Dispose(_fDisposing);
    }
    #endregion Base

    /// <summary>
    /// Called once from the constructor; calling it again would add a second handler and run the
    /// import twice per start.
    /// </summary>
    private void InitWorker()
    {
      RegisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
    }

    /// <summary>
    /// Only the path array is checked here; the manager, name and pattern are passed through
    /// unchecked to the worker.
    /// </summary>
    public void DoImportLogFiles(DataFramework.ILogFilesManager _logFilesManager, string[] _asLogFilesOrDirectory, string _sNameOfLogFiles, bool _fImportLogFileTypeEtsStandard, bool _fIgnoreErrors, string _sRegExPattern)
    {
      // A null array throws ArgumentNullException and an empty one throws ArgumentException, both
      // before any work starts on the worker thread.
      if (_asLogFilesOrDirectory == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_asLogFilesOrDirectory)}' must not be 'null']"); }
      if (_asLogFilesOrDirectory.Length == 0) { throw new ArgumentException($"Argument is not valid. ['{nameof(_asLogFilesOrDirectory)}' must not be empty]"); }
      // The args constructor takes IgnoreErrors before ImportLogFileTypeEtsStandard, the reverse
      // of this method's parameters; swapping them here would silently mix up the two flags.
      var oArgs = new ImportLogFilesWorkerArgs(_logFilesManager, _asLogFilesOrDirectory, _sNameOfLogFiles, _fIgnoreErrors, _fImportLogFileTypeEtsStandard, _sRegExPattern);
      RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(oArgs);
    }

    /// <summary>
    /// Runs on the worker thread and expects e.Argument to be the ImportLogFilesWorkerArgs built by
    /// DoImportLogFiles.
    /// </summary>
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      // new StackFrame().GetMethod().Name resolves to this method's own name, so the start and end
      // log lines name OnDoWork.
      m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

      // The sender is the worker that raised DoWork, used here for progress reports and the
      // cancellation check.
      var oBackgroundWorker = sender as BackgroundWorker;

      #region Input Data
      var oImportLogFilesWorkerArgs = e.Argument as ImportLogFilesWorkerArgs;
      var oLogFilesManager = oImportLogFilesWorkerArgs.LogFilesManager;
      var asLogFilesOrDirectory = oImportLogFilesWorkerArgs.LogFilesOrDirectory;
      var sNameOfLogFiles = oImportLogFilesWorkerArgs.NameOfLogFiles;
      var fImportLogFileTypeEtsStandard = oImportLogFilesWorkerArgs.ImportLogFileTypeEtsStandard;
      var fIgnoreErrors = oImportLogFilesWorkerArgs.IgnoreErrors;
      var sRegExPattern = oImportLogFilesWorkerArgs.RegExPattern;
      #endregion

      #region Output Data
      var fResult = false;
      var sErrorInfo = string.Empty;
      var sErrorDetails = string.Empty;
      #endregion

      // Progress moves in three fixed steps, 0 before the import, 50 after a successful import and
      // 100 only if no cancellation is pending.
      oBackgroundWorker.ReportProgress(0);

      // sErrorInfo and sErrorDetails start empty and are overwritten by the manager through ref,
      // so the result carries whatever text the manager left.
      if (oLogFilesManager.ImportLogFiles(asLogFilesOrDirectory, sNameOfLogFiles, fImportLogFileTypeEtsStandard, fIgnoreErrors, sRegExPattern, ref sErrorInfo, ref sErrorDetails))
      {
        oBackgroundWorker.ReportProgress(50);

        // A successful import is still reported as failed when cancellation was requested during
        // it; in that case progress stops at 50.
        if (oBackgroundWorker.CancellationPending == false)
        {
          oBackgroundWorker.ReportProgress(100);
          fResult = true;
        }
      }
      else
      {
        // The extra message is added only when the failed import left no log files at all; a
        // partial failure keeps the manager's text unchanged.
        if (oLogFilesManager.LogFilesCount() == 0)
        {
          // no log file imported
          sErrorInfo = sERROR_NO_LOG_FILE_IMPORTED_ + System.Environment.NewLine + System.Environment.NewLine + sErrorInfo;

          // With nothing imported, the ignore flag is forced to false so the result does not tell
          // the consumer to skip the error; in every other case the caller's flag is passed
          // through.
          if (fIgnoreErrors == true)
          {
            fIgnoreErrors = false;
          }
        }
      }

      // Setting e.Result here hands the outcome to the worker's completion event.
      e.Result = new ImportLogFilesWorkerResult(fResult, fIgnoreErrors, sErrorInfo, sErrorDetails);

      m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
    }
  }

  /// <summary>
  /// Immutable bundle of the import options; all values are set in the constructor and exposed
  /// read-only.
  /// </summary>
  public class ImportLogFilesWorkerArgs
  {
    public ILogFilesManager LogFilesManager => m_logFilesManager;

    public string[] LogFilesOrDirectory => m_asLogFilesOrDirectory;

    public string NameOfLogFiles => m_sNameOfLogFiles;

    public bool IgnoreErrors => m_fIgnoreErrors;

    public bool ImportLogFileTypeEtsStandard => m_fImportLogFileTypeEtsStandard;

    public string RegExPattern => m_sRegExPattern;

    #region Fields

    private ILogFilesManager m_logFilesManager;

    private string[] m_asLogFilesOrDirectory;

    private string m_sNameOfLogFiles;

    private bool m_fIgnoreErrors;

    private bool m_fImportLogFileTypeEtsStandard;

    private string m_sRegExPattern;

    #endregion

    #region Base

    public ImportLogFilesWorkerArgs() : this(null, null, null, false, false, null) { }

    public ImportLogFilesWorkerArgs(ILogFilesManager _logFilesManager, string[] _asLogFilesOrDirectory, string _sNameOfLogFiles, bool _fIgnoreErrors, bool _fImportLogFileTypeEtsStandard, string _sRegExPattern)
    {
      m_logFilesManager = _logFilesManager;
      m_asLogFilesOrDirectory = _asLogFilesOrDirectory;
      m_sNameOfLogFiles = _sNameOfLogFiles;
      m_fIgnoreErrors = _fIgnoreErrors;
      m_fImportLogFileTypeEtsStandard = _fImportLogFileTypeEtsStandard;
      m_sRegExPattern = _sRegExPattern;
    }

    #endregion Base
  }

  /// <summary>
  /// Result is true only for a successful, uncancelled import, and IgnoreErrors may differ from the
  /// flag the caller passed in.
  /// </summary>
  public class ImportLogFilesWorkerResult
  {
    public bool Result => m_fResult;

    public bool IgnoreErrors => m_fIgnoreErrors;

    public string ErrorInfo => m_sErrorInfo;

    public string ErrorDetails => m_sErrorDetails;

    #region Fields

    private bool m_fResult;

    private bool m_fIgnoreErrors;

    private string m_sErrorInfo;

    private string m_sErrorDetails;

    #endregion

    #region Base

    /// <summary>
    /// The default instance uses empty strings, not null, for both error texts.
    /// </summary>
    public ImportLogFilesWorkerResult() : this(false, false, string.Empty, string.Empty) { }

    public ImportLogFilesWorkerResult(bool _fResult, bool _fIgnoreErrors, string _sErrorInfo, string _sErrorDetails)
    {
      m_fResult = _fResult;
      m_fIgnoreErrors = _fIgnoreErrors;
      m_sErrorInfo = _sErrorInfo;
      m_sErrorDetails = _sErrorDetails;
    }

    #endregion Base
  }
}
