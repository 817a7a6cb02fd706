/*
 * Imports standard log files, either a single file or every matching file in a directory, into the
 * collection kept by the base class. Each import creates a LogFileEtsStandard, forwards its
 * progress events while it reads and marks it as the current file. The file is added when reading
 * succeeds or errors are ignored. Both import methods return false at once when the base class's
 * cancel flag is set.
 */
using DataFramework.StringTable;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DataFramework
{
  public class LogFilesEtsStandard : LogFilesBase
  {
    #region Constructor

    public LogFilesEtsStandard()
    {
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Returns the first run of digits in the name, so 'ETS5.log.1' gives 5. A name with no digits,
    /// or a value too large for an int, gives -1.
    /// </summary>
    private int GetIdFromLogFileName(string _sLogFileName)
    {
      if (string.IsNullOrEmpty(_sLogFileName))
      {
        return -1;
      }

      // keep only the first number of the filename
      int nRetId = -1;

      string sRegExPattern = @"\d+";
      string sValue = Regex.Match(_sLogFileName, sRegExPattern).Value;
      if (!string.IsNullOrEmpty(sValue))
      {
        try
        {
          nRetId = Convert.ToInt32(sValue);
        }
        catch (Exception)
        {
          nRetId = -1;
        }
      }

      return nRetId;
    }

    /// <summary>
    /// Imports specified file.
    /// </summary>
    public override bool ImportLogFile(string _sLogFilePath, bool _fIgnoreErrors, string _sRegExPattern,
                                       ref string _sErrorInfo, ref string _sErrorDetails)
    {
      _sErrorInfo = string.Empty;
      _sErrorDetails = string.Empty;

      if (ImportCanceled)
      {
        return false;
      }

      // init with given log filename (remove directory)
      LogFileEtsStandard oLogFile = new LogFileEtsStandard(GetNumberOfLogFiles(), Path.GetFileName(_sLogFilePath));
      oLogFile.ProgressChanged += NotifyProgressChanged;
      CurrentLogFile = oLogFile;

      // LogData within
      bool fSuccess = oLogFile.ImportLogDataFromFile(_sLogFilePath, _fIgnoreErrors, _sRegExPattern,
                                                     ref _sErrorInfo, ref _sErrorDetails);

      // When errors are ignored, a partly read file is still added and the false result is passed
      // back. Otherwise the file name is put in front of the details.
      if (fSuccess || _fIgnoreErrors)
      {
        AddLogFile(oLogFile);
        CurrentLogFile = null;
      }
      else
      {
        string sErrorInfo = string.Format(MyStringTable.sErrorFoundInFile,
                                          Path.GetFileName(_sLogFilePath));
        _sErrorDetails = sErrorInfo + _sErrorDetails;
      }

      // Unsubscribing keeps the file object from raising progress into this collection after its
      // import.
      oLogFile.ProgressChanged -= NotifyProgressChanged;

      return fSuccess;
    }

    /// <summary>
    /// Imports all suitable files of a given directory.
    /// </summary>
    /// <remarks>
    /// e.g. 'ETS5.log'
    /// </remarks>
    public override bool ImportLogFilesFromDirectory(string _sLogFilesDirectory, string _sNameOfLogFiles,
                                                     bool _fIgnoreErrors, string _sRegExPattern,
                                                     ref string _sErrorInfo, ref string _sErrorDetails)
    {
      bool fRet = false;
      _sErrorInfo = string.Empty;
      _sErrorDetails = string.Empty;

      if (ImportCanceled)
      {
        return false;
      }

      if (string.IsNullOrEmpty(_sLogFilesDirectory))
      {
        _sErrorInfo = MyStringTable.sErrorInfoInvalidDirectory;
        _sErrorDetails = string.Format(MyStringTable.sFormatDirectory, _sLogFilesDirectory);
        return false;
      }

      if (!Directory.Exists(_sLogFilesDirectory))
      {
        _sErrorInfo = MyStringTable.sErrorInfoDirectoryNotExists;
        _sErrorDetails = string.Format(MyStringTable.sFormatDirectory, _sLogFilesDirectory);
        return false;
      }

      // The checks above rule out every input IsDirectoryEmpty throws on, so this call only
      // answers whether the directory has entries.
      if (Functions.MyFunctions.IsDirectoryEmpty(_sLogFilesDirectory))
      {
        _sErrorInfo = MyStringTable.sErrorInfoDirectoryIsEmpty;
        _sErrorDetails = string.Format(MyStringTable.sFormatDirectory, _sLogFilesDirectory);
        return false;
      }

      string sDirectory = Functions.MyFunctions.RemoveTrailingBackslash(_sLogFilesDirectory);

      // running number starts at '0'
      uint nId = 0;

      bool fFileReadError = false;

      // filter filename by type of log
      // eg. 'ETS5.log*' (where 'ETS5' is the 'name of this log file set')
      string sFilter = _sNameOfLogFiles + LogFileEtsStandard.sFORMAT_LOG_FILE_EXT + sWILDCARD_ASTERISK;

      IEnumerable<string> oEnumerable
        = Directory.EnumerateFiles(sDirectory, sFilter);

      // Count enumerates the directory once, and Reverse enumerates it again because
      // EnumerateFiles is lazy. Ids are then given from 0 in the reversed order.
      if (oEnumerable.Count() > 0)
      {
        IEnumerable<string> oEnumerableReversed
          = oEnumerable.Reverse<string>();

        foreach (string sLogFile in oEnumerableReversed)
        {
          // Each ImportLogDataFromFile call resets both error strings before reading, so after the
          // loop they describe only the last file processed.
          LogFileEtsStandard oLogFile = new LogFileEtsStandard(nId, Path.GetFileName(sLogFile));
          oLogFile.ProgressChanged += NotifyProgressChanged;
          CurrentLogFile = oLogFile;

          // LogData within
          if (oLogFile.ImportLogDataFromFile(sLogFile, _fIgnoreErrors, _sRegExPattern,
                                             ref _sErrorInfo, ref _sErrorDetails)
              || _fIgnoreErrors)
          {
            AddLogFile(oLogFile);
            CurrentLogFile = null;
          }
          else
          {
            // This branch is reachable only when errors are not ignored, because ignoring them
            // makes the condition above true. The first such failure ends the loop.
            fFileReadError = true;

            string sErrorInfo = string.Format(MyStringTable.sErrorFoundInFile,
                                              Path.GetFileName(sLogFile));
            _sErrorDetails = sErrorInfo + _sErrorDetails;
          }

          oLogFile.ProgressChanged -= NotifyProgressChanged;

          if (fFileReadError && !_fIgnoreErrors)
          {
            break;
          }

          // stop import?
          if (ImportCanceled)
          {
            string sErrorInfo = string.Format(MyStringTable.sImportCanceled,
                                              Path.GetFileName(sLogFile));
            _sErrorDetails = sErrorInfo + _sErrorDetails;
            break;
          }
          nId++;
        }

        // A canceled run with no read error still returns true.
        if (!fFileReadError)
        {
          fRet = true;
        }
      }
      else
      {
        // Reached when no file name matches the filter, and the filter text is appended to the
        // message.
        _sErrorInfo = MyStringTable.sErrorInfoNoLogFilesFound + " [" + sFilter + "]";
        _sErrorDetails = string.Format(MyStringTable.sFormatDirectory, _sLogFilesDirectory);
      }

      return fRet;
    }

    public bool IsValidLogFileName(string _sLogFileName)
    {
      if (string.IsNullOrEmpty(_sLogFileName))
      {
        return false;
      }

      // The match is unanchored and '.' stands for any character. 'ETS5.log.1' and 'ETS.log' both
      // match, as does any name containing such text.
      string sRegExPattern = "ETS[5-9]*.log[.0-9]*";
      return Regex.Match(_sLogFileName, sRegExPattern).Success;
    }

    #endregion Methods
  }
}
