/*
 * Holds one parsed entry of the standard log text: a timestamp, a bracketed service reference, a
 * level word, a module and a message, plus any continuation lines kept as additional data. The
 * owning log file groups the lines of one entry, with the timestamp line first, and calls
 * InitFromLines once for each group. GetRawText and CreateCsv turn the fields back into delimited
 * text, and GetRawText caches its result. Level words and enum values are mapped in both
 * directions by a pair of helpers.
 */
using DataFramework.StringTable;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DataFramework
{
  public class LogDataEtsStandard : LogDataAdditionalData
  {
    #region Constants

    private const string sREPLACEMENT_NEW_LINE = "<br>";

    private const string sLOG_LEVEL_ERROR = "ERROR";
    private const string sLOG_LEVEL_WARNING = "WARN";
    private const string sLOG_LEVEL_INFO = "INFO";
    private const string sLOG_LEVEL_DEBUG = "DEBUG";

    #endregion Constants

    #region Variables

    public static readonly string sFORMAT_DATE_TIME = "yyyy-MM-dd HH:mm:ss,fff";

    // Sample without time zone: '2017-05-10 14:59:21,000'
    public static readonly string sREGEX_PATTERN_DATE_TIME = "[0-9][0-9][0-9][0-9][-][0-9][0-9][-][0-9][0-9]\\s[0-9][0-9][:][0-9][0-9][:][0-9][0-9][,][0-9][0-9][0-9]";

    /// <summary>
    /// Length of the timestamp format, 23 characters, used as the cut-off for the date at the start
    /// of a line. Static initializers run in textual order, so sFORMAT_DATE_TIME must stay declared
    /// above this field.
    /// </summary>
    public static readonly int nEND_POS_DATETIME = LogDataEtsStandard.sFORMAT_DATE_TIME.Length;

    /// <summary>
    /// Cache for GetRawText, where null means not built yet. The constructor resets it, and Clone
    /// copies it along with every other field.
    /// </summary>
    private string m_sRawText;

    #endregion Variables

    #region Properties

    public LogDataBase.LogLevel Level { get; set; }
    public DateTime Date { get; set; }
    public string ServiceReference { get; set; }
    public string Module { get; set; }

    #endregion Properties

    #region Constructor

    public LogDataEtsStandard()
      : this(null)
    {
    }

    /// <summary>
    /// Defaults to the minimum date and level Always, with an empty reference, module, message and
    /// additional data.
    /// </summary>
    public LogDataEtsStandard(object _oParent)
      : this(_oParent, DateTime.MinValue, string.Empty, LogLevel.Always, string.Empty, string.Empty, string.Empty)
    {
    }

    public LogDataEtsStandard(object _oParent,
                              DateTime _dtDate,
                              string _sServiceReference,
                              LogLevel _eLogLevel,
                              string _sModule,
                              string _sMessage,
                              string _sAdditionalData)
      : base(_oParent, _sMessage, _sAdditionalData)
    {
      this.m_sRawText = null;

      this.Date = _dtDate;
      this.ServiceReference = _sServiceReference;
      this.Level = _eLogLevel;
      this.Module = _sModule;
    }

    #endregion Constructor

    #region Methods

    public override object Clone()
    {
      return (LogDataEtsStandard)this.MemberwiseClone();
    }

    /// <summary>
    /// Creates a string representing a single entry (Csv format).
    /// </summary>
    public override string CreateCsv()
    {
      // without "AdditionalData" by default
      return this.CreateCsv(false);
    }

    /// <summary>
    /// Creates a string representing a single entry (Csv format).
    /// </summary>
    /// <remarks>
    /// Never add AdditionalData [i.e. fAddAdditionalData = 'false'] to CreateCsvHeaders, always ensure that
    /// there are the same number of 'Csv columns' for each entry (i.e. match the header fields).
    /// </remarks>
    public override string CreateCsv(bool _fAddAdditionalData)
    {
      // The level is written as the enum name (for example Warning), unlike GetRawText, which
      // writes the short log word (WARN).
      string sInfo = base.CreateCsv(_fAddAdditionalData);

      return (this.Date.ToString(sFORMAT_DATE_TIME) + sDELIMETER +
              this.ServiceReference + sDELIMETER +
              this.Level.ToString() + sDELIMETER +
              this.Module + sDELIMETER +
              sInfo);
    }

    /// <summary>
    /// Returns LogDataBase.dtEMPTY for null or empty input and for text that does not match the
    /// format exactly. InitFromLines compares against that value to mark the entry invalid.
    /// </summary>
    private DateTime GetDateTimeFromString(string _sDate)
    {
      if (string.IsNullOrEmpty(_sDate))
      {
        return LogDataBase.dtEMPTY;
      }

      DateTime d = LogDataBase.dtEMPTY;
      try
      {
        d = DateTime.ParseExact(_sDate, sFORMAT_DATE_TIME, CultureInfo.InvariantCulture);
      }
      catch { } // any exception will be ignored

      return d;
    }

    public string GetLinesFromLogData()
    {
      // return "lines" (including 'AdditionalData') as string
      if (string.IsNullOrEmpty(this.AdditionalData))
      {
        return null;
      }

      return GetLinesFromLogData(this);
    }

    /// <summary>
    /// Exact, case-sensitive match on the four level words; any other text, including null, gives
    /// Always.
    /// </summary>
    private LogDataBase.LogLevel GetLogLevelFromString(string _sLogLevel)
    {
      LogDataBase.LogLevel eLevel = LogDataBase.LogLevel.Always;

      if (sLOG_LEVEL_ERROR == _sLogLevel)
      {
        eLevel = LogLevel.Error;
      }
      else if (sLOG_LEVEL_WARNING == _sLogLevel)
      {
        eLevel = LogLevel.Warning;
      }
      else if (sLOG_LEVEL_INFO == _sLogLevel)
      {
        eLevel = LogLevel.Info;
      }
      else if (sLOG_LEVEL_DEBUG == _sLogLevel)
      {
        eLevel = LogLevel.Debug;
      }

      return eLevel;
    }

    /// <summary>
    /// Returns the RawText. Caches the value ('Data' won't be changed).
    /// </summary>
    /// <remarks>
    /// Should be a single line; contains all References in plaintext.
    /// Example: 'Date;Reference;LogLevel;Module;Text'
    /// </remarks>
    public override string GetRawText()
    {
      if (this.m_sRawText != null)
      {
        return this.m_sRawText;
      }

      string sRawText = string.Empty;

      sRawText += this.Date.ToString(LogDataBase.sFORMAT_DATE_TIME) + sDELIMETER;
      sRawText += this.ServiceReference + sDELIMETER;              // e.g. '[CP Obj] 7'
      sRawText += GetStringFromLogLevel(this.Level) + sDELIMETER;  // WARNING etc.
      sRawText += this.Module + sDELIMETER;                        // e.g. 'LogState'
      sRawText += this.Message;

      this.m_sRawText = sRawText;

      return sRawText;
    }

    public string GetStringFromLogLevel(LogDataBase.LogLevel _eLogLevel)
    {
      // Always, and any value not listed, falls back to INFO, so converting Always to text and
      // back gives Info.
      string sLogLevel = LogDataEtsStandard.sLOG_LEVEL_INFO;

      switch (_eLogLevel)
      {
        case LogLevel.Error:
          {
            sLogLevel = sLOG_LEVEL_ERROR;
            break;
          }
        case LogLevel.Warning:
          {
            sLogLevel = sLOG_LEVEL_WARNING;
            break;
          }
        case LogLevel.Info:
          {
            sLogLevel = sLOG_LEVEL_INFO;
            break;
          }
        case LogLevel.Debug:
          {
            sLogLevel = sLOG_LEVEL_DEBUG;
            break;
          }
      }

      return sLogLevel;
    }

    /// <summary>
    /// Parses the entry from its lines. For the first line '2017-05-10 14:59:21,000 [T1] WARN  Mod
    /// - Hello', the first 23 characters give the date and '[T1]' at indexes 24 to 27 gives the
    /// reference. The word from index 29 to the next space gives Warning. The extra space is
    /// skipped so the module starts at index 35, and ' - ' at index 38 splits off module 'Mod' and
    /// message 'Hello'. Returns false, leaving the error text untouched, on a null or empty list.
    /// </summary>
    public bool InitFromLines(List<string> _liLines, ref string _sErrorDetails)
    {
      if (_liLines == null)
      {
        return false;
      }
      if (_liLines.Count == 0)
      {
        return false;
      }

      bool fRet = true;
      _sErrorDetails = string.Empty;

      bool fSuccess = true;
      this.m_fIsValid = true;


      // check, if valid line (at least a valid 'DateTime' part)
      string sLine = _liLines[0];

      // DateTime

      if (sLine.Length >= nEND_POS_DATETIME)
      {
        // A line shorter than the timestamp skips this check, keeps its current date and is not
        // marked invalid.
        string sDateTime = sLine.Substring(0, nEND_POS_DATETIME);
        this.Date = GetDateTimeFromString(sDateTime);
        if (LogDataBase.dtEMPTY == this.Date)
        {
          fSuccess = false;
        }
      }

      // ServiceReference
      int nPos, nPosStartNextEntry;
      // Searches from the start of the line, and the timestamp holds no bracket. Without a '[' or
      // a later ']', every following field keeps its current value.
      nPos = sLine.IndexOf('[');

      if (nPos > -1)
      {
        int nPosClosingSqareBracket = sLine.IndexOf(']', nPos);
        if (nPosClosingSqareBracket > -1)
        {
          int nLength = nPosClosingSqareBracket - nPos + 1;
          this.ServiceReference = sLine.Substring(nPos, nLength);

          // LogLevel

          nPos = nPosClosingSqareBracket + 2;
          // nPos skips the closing bracket and the one space after it. The bound check keeps
          // IndexOf from throwing when the bracket ends the line.
          int nPosNextSpace = (nPos <= sLine.Length) ? sLine.IndexOf(' ', nPos) : -1;

          if (nPosNextSpace > -1)  // LogLevel found
          {
            int nLengthText = nPosNextSpace - nPos;
            string sText = sLine.Substring(nPosClosingSqareBracket + 2, nLengthText);
            this.Level = GetLogLevelFromString(sText);
          }

          // Module

          // remove "space" in front of "logModule"
          nPosStartNextEntry = nPosNextSpace + 1;
          // Skips further spaces, so a padded level column still gives a module without leading
          // blanks. If no level word was found, nPosNextSpace is -1 and the scan starts at index
          // 0.
          int nPosNoSpace = nPosStartNextEntry;
          for (; nPosNoSpace < sLine.Length && sLine[nPosNoSpace] == ' '; nPosNoSpace++)
          { }
          nPosStartNextEntry = nPosNoSpace;

          // find ' - ' after 'Module'
          const string sDELIMETER_MODULE_AND_MESSAGE = " - ";

          int nPosModuleMessageDeliemter = sLine.IndexOf(sDELIMETER_MODULE_AND_MESSAGE, nPosStartNextEntry);

          // Without ' - ', the module, the message and the continuation lines all stay as they
          // were.
          if (nPosModuleMessageDeliemter > -1)
          {
            int nLengthModule = nPosModuleMessageDeliemter - nPosStartNextEntry;
            this.Module = sLine.Substring(nPosStartNextEntry, nLengthModule);

            this.Message = sLine.Substring(nPosModuleMessageDeliemter + sDELIMETER_MODULE_AND_MESSAGE.Length);

            // add all additional lines to 'AdditionalData'
            for (int i = 1; i < _liLines.Count; i++)
            {
              // the replacement is required to avoid "Csv problems" in the LogFile
              this.AdditionalData += sREPLACEMENT_NEW_LINE;
              // Continuation lines 'a' and 'b' append '<br>a<br>b' to the existing AdditionalData,
              // which keeps the whole entry on one line.
              this.AdditionalData += _liLines[i];
            }
          }
        }
      }

      // Only a failed date parse reaches this point. The entry is flagged invalid and the marker
      // is added to its message, but the fields parsed so far are kept.
      if (!fSuccess)
      {
        this.m_fIsValid = false;
        this.Message += " [" + MyStringTable.sInvalidDataFound + "]";
        _sErrorDetails += MyStringTable.sInvalidDataFound + Environment.NewLine;
        _sErrorDetails += string.Format(MyStringTable.sData, _liLines.ToString());
        fRet = false;
      }

      return fRet;
    }
    #endregion Methods
  }
}
