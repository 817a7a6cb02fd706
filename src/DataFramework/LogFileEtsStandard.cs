/*
 * Reads one log file of the standard text format into entry objects. ImportLogDataFromFile streams
 * the file line by line and starts a new entry at each line containing a timestamp. The lines that
 * follow are gathered as that entry's continuation. Each finished group goes to the entry's
 * InitFromLines and is then added with the number of its starting line. The fixed five-column
 * header built by InitHeader backs GetRawText, progress is reported in whole percentages, and the
 * base class's cancel flag is checked after every line.
 */
using DataFramework.StringTable;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DataFramework
{
  public class LogFileEtsStandard : LogFileBase
  {
    #region Variables

    /// <summary>
    /// Refilled by InitHeader at the start of each import. HeaderFields hands out this same list,
    /// and Clear leaves it untouched.
    /// </summary>
    private List<string> m_liHeaderFields;

    #endregion Variables

    #region Constants

    public const string sFORMAT_LOG_FILE_NAME_PREFIX = "ETS";
    public const string sFORMAT_LOG_FILE_EXT = ".log";

    // sample name 'ETS5.log.1'
    public const string sLOG_FILE_SEPARATOR_EXT_NO = ".{0}";

    /// <summary>
    /// Must equal the number of names InitHeader adds, or the import stops before reading.
    /// </summary>
    private const int nMAX_NUMBER_OF_DATA_FIELDS = 5;

    #endregion Constants

    #region Properties

    public List<string> HeaderFields
    {
      get { return m_liHeaderFields; }
    }

    #endregion Properties

    #region Constructor

    public LogFileEtsStandard(uint _nId, string _sName) : base(LogFileType.EtsStandard, _nId, _sName)
    {
      this.m_liHeaderFields = new List<string>();
    }

    #endregion Constructor

    #region Methods

    public override void Clear()
    {
      base.Clear();
    }

    /// <summary>
    /// Regex.IsMatch is unanchored, so a timestamp anywhere in the line starts a new entry.
    /// InitFromLines reads the date only from the start of the line, so such an entry ends up
    /// invalid.
    /// </summary>
    private bool DateTimeExists(string _sLine)
    {
      if (string.IsNullOrEmpty(_sLine))
      {
        return false;
      }

      if (_sLine.Length < LogDataEtsStandard.nEND_POS_DATETIME)
      {
        return false;
      }

      Regex oRegEx = new Regex(LogDataEtsStandard.sREGEX_PATTERN_DATE_TIME);
      return oRegEx.IsMatch(_sLine);
    }

    /// <summary>
    /// Joins the header names with LogDataBase.sDELIMETER and adds no trailing delimiter. Before
    /// any import the list is empty, and so is the result.
    /// </summary>
    public override string GetRawText()
    {
      string sRawText = string.Empty;

      // eg. 'Date;ServiceReference;LogLevel;Module;Message'
      for (int i = 0; i < this.m_liHeaderFields.Count; i++)
      {
        string sHeader = this.m_liHeaderFields[i];
        sRawText += sHeader;

        // add an extra delimiter
        if (i < this.m_liHeaderFields.Count - 1)
        {
          sRawText += LogDataBase.sDELIMETER;
        }
      }

      return sRawText;
    }

    public bool ImportLogDataFromFile(string _sLogFilePath, bool _fIgnoreErrors, string _sRegExPattern,
                                      ref string _sErrorInfo, ref string _sErrorDetails)
    {
      bool fRet = true;
      _sErrorInfo = string.Empty;
      _sErrorDetails = string.Empty;

      if (string.IsNullOrEmpty(_sLogFilePath))
      {
        _sErrorInfo = MyStringTable.sErrorInfoInvalidFilePath;
        _sErrorDetails = string.Format(MyStringTable.sFormatFilePath, _sLogFilePath);
        return false;
      }

      this.m_sLogFileName = _sLogFilePath;

      // add standard header fields
      if (!InitHeader())
      {
        // A failed header check returns false with both error strings left empty.
        return false;
      }

      FileStream fs = null;

      try
      {
        uint nCounter = 0;
        string sLine = string.Empty;

        /* Open file in Read-Only, using FileShare.ReadWrite */
        fs = new FileStream(_sLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        // Disposing the reader closes the stream. If the reader's constructor throws, fs is still
        // set and the finally block closes it.
        using (StreamReader sr = new StreamReader(fs, Encoding.Default))
        {
          // to 'Dispose' within 'using'
          fs = null;

          // The lines are counted first so the share of each line is known; for example, 200 lines
          // give 0.5 percent per line.
          uint uiLines = CountLines(sr);
          double dPercentPerLine = 100.0 / uiLines;

          int nProgressNow = 0;
          int nProgressLast = 0;
          var oProgressState = string.Format(MyStringTable.sProgressInfoImportLogDataFromFile,
                                         Path.GetFileName(_sLogFilePath));

          bool fErrorSeen = false;

          List<string> liEntry = new List<string>();

          LogDataEtsStandard oLogData = null;
          // The 1-based number of the line that began the pending entry, used in error messages
          // and passed to AddLogData.
          uint nStartLineCounter = 0;

          do
          {
            // CountLines rewound the stream behind the reader, so a byte order mark comes back as
            // the first character of the first line; it is dropped here.
            sLine = (nCounter == 0) ? sr.ReadLine()?.TrimStart('\uFEFF') : sr.ReadLine();
            if (sLine != null)
            {
              // Empty lines are counted too, so reported row numbers match the line numbers in the
              // file.
              nCounter++;

              // ignore empty lines !!!!
              // (commonly, an empty line exists at end of file -> many 'files' will contain
              // errors because of that, however, an empty last line is 'valid'!)
              if (sLine.Length > 0)
              {
                // new entry?
                if (DateTimeExists(sLine))
                {
                  // finish last one
                  if (oLogData != null)
                  {
                    string sLogDataError = string.Empty;
                    // When errors are ignored, the failed entry is still added, flagged invalid.
                    // Otherwise the loop stops and the entry is not added.
                    if (!oLogData.InitFromLines(liEntry, ref sLogDataError))
                    {
                      string sErrorDetails = string.Empty;
                      sErrorDetails = string.Format(MyStringTable.sErrorFoundInRow,
                                                    nStartLineCounter, sLogDataError);
                      _sErrorDetails += sErrorDetails;
                      fErrorSeen = true;
                      if (!_fIgnoreErrors)
                      {
                        break;
                      }
                    }
                    AddLogData(nStartLineCounter, oLogData, _sRegExPattern);
                  }

                  // create NEW log data, using parent as reference to itself (avg. optimization)
                  oLogData = new LogDataEtsStandard(this);
                  nStartLineCounter = nCounter;
                  // Lines read before the first timestamp line have no entry to own them and are
                  // discarded here.
                  liEntry.Clear();
                  liEntry.Add(sLine);
                }
                else
                {
                  liEntry.Add(sLine);
                }
              }

              // update progress
              // LOG-DATA
              nProgressNow = (int)(nCounter * dPercentPerLine);
              if (nProgressNow > nProgressLast)
              {
                NotifyProgressChanged(nProgressNow, oProgressState);
                nProgressLast = nProgressNow;
              }
            }
            else  // add 'new' (last LogData)
            {
              // At end of file the pending entry is finished the same way, and the break then
              // leaves the loop.
              if (oLogData != null)
              {
                string sLogDataError = string.Empty;
                if (!oLogData.InitFromLines(liEntry, ref sLogDataError))
                {
                  string sErrorDetails = string.Empty;
                  sErrorDetails = string.Format(MyStringTable.sErrorFoundInRow,
                                                nStartLineCounter, sLogDataError);
                  _sErrorDetails += sErrorDetails;
                  fErrorSeen = true;
                  if (!_fIgnoreErrors)
                  {
                    break;
                  }
                }
                AddLogData(nStartLineCounter, oLogData, _sRegExPattern);
              }
              break;
            }
          } while ((!ImportCanceled) && (sLine != null));

          // A cancel ends the loop after the current line. An entry still being gathered is not
          // added, and the result stays true unless a parse error was seen.
          if (fErrorSeen)
          {
            _sErrorInfo = MyStringTable.sErrorInfoParseCsv;
            fRet = false;
          }
        }
      }
      catch (Exception exc)
      {
        // Any exception, such as a missing file or an I/O failure, is appended as full text to the
        // error info, and the method returns false.
        _sErrorInfo += exc.ToString();
        fRet = false;
      }
      finally
      {
        if (fs != null)
        {
          fs.Close();
        }
      }

      return fRet;
    }

    /// <summary>
    /// Rebuilds the five column names on every call. The count check catches this list and
    /// nMAX_NUMBER_OF_DATA_FIELDS drifting apart.
    /// </summary>
    private bool InitHeader()
    {
      bool fSuccess = false;

      this.m_liHeaderFields.Clear();
      this.m_liHeaderFields.Add("Date");
      this.m_liHeaderFields.Add("ServiceReference");
      this.m_liHeaderFields.Add("Level");
      this.m_liHeaderFields.Add("Module");
      this.m_liHeaderFields.Add("Message");

      if (this.m_liHeaderFields.Count == nMAX_NUMBER_OF_DATA_FIELDS)
      {
        fSuccess = true;
      }

      return fSuccess;
    }

    #endregion Methods
  }
}
