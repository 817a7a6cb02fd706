/*
 * Models parsed log files in memory and drives their import and CSV export. LogDataBase and
 * LogDataAdditionalData each hold one entry, LogFileBase holds one file's entries keyed by ID, and
 * LogFilesBase holds several files keyed by file ID. LogFilesManager checks the paths it is given
 * and hands the work to one LogFilesEtsStandard collection, whose abstract import methods derived
 * classes implement; entries can be added through the protected AddLogData, optionally filtered by
 * a regex on each entry's raw text. Cancellation is a flag passed from the manager to the
 * collection and then to its current file, and it is reset before every import. Progress events
 * travel upward, and each level re-raises them with itself as sender, while LogDataAdditionalData
 * turns marker strings back into line feeds, tabs, commas and "at" prefixes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace DataFramework
{
  /// <summary>
  /// Represents the base class for a log data with additional data
  /// Abstract class, can not be instantiated
  /// </summary>
  public abstract class LogDataAdditionalData : LogDataBase
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// In this way relay to a "parent" constructor.
    /// </summary>
    public LogDataAdditionalData()
      : this(null)
    {
    }

    /// <summary>
    /// Constructor
    /// In this way relay to a "parent" constructor.
    /// </summary>
    public LogDataAdditionalData(object _oParent)
      : this(_oParent, String.Empty, String.Empty)
    {
    }

    /// <summary>
    /// Constructor with the member variables of the class as parameters
    /// </summary>
    public LogDataAdditionalData(object _oParent, string _sMessage, string _sAdditionalData)
      : base(_oParent, _sMessage)
    {
      // Stores the extra text as given, and null is allowed, in which case HasAdditionalData
      // reports false. The one- and zero-argument constructors pass String.Empty here, so by
      // default the value is empty rather than null.
      AdditionalData = _sAdditionalData;
    }

    #endregion

	  #region Public Member

	  #region Properties

    /// <summary>
    /// Extra text for the entry, which may contain marker strings such as &lt;br&gt; or ??at; the
    /// Contains* and Get*FromLogData methods look for those markers here and not in Message.
    /// </summary>
    public string AdditionalData { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Clone
    /// </summary>
    public override object Clone()
    {
      // MemberwiseClone makes a shallow copy: strings are immutable, so Message and AdditionalData
      // behave as independent values, but Parent still refers to the same object as in the
      // original.
      return (LogDataAdditionalData)base.MemberwiseClone();
    }

    /// <summary>
    /// Create CSV from member variables
    /// </summary>
    public virtual string CreateCsv(bool _fAddAdditionalData)
    {
      // This overload takes a flag and so does not implement the parameterless abstract CreateCsv
      // of LogDataBase; concrete subclasses still have to supply that one. Example: Message
      // "Start" and AdditionalData "x" give "Start [x]" with the flag set and "Start" without it.
      string sCsv = Message;

      if (_fAddAdditionalData)
      {
        // There is no emptiness check, so with AdditionalData null or empty the result still ends
        // in " []", e.g. "Start []".
        sCsv += " [" + AdditionalData + "]";
      }

      return sCsv;
    }

    /// <summary>
    /// Get raw text (abstract)
    /// </summary>
    /// <returns>Raw text</returns>
    public abstract override string GetRawText();

    /// <summary>
    /// Check if member variables has additional data
    /// </summary>
    public virtual bool HasAdditionalData()
    {
      // True exactly when AdditionalData is neither null nor the empty string; whitespace-only
      // text counts as present.
      bool fHasAdditionalData = false;

      if (!String.IsNullOrEmpty(AdditionalData))
      {
        fHasAdditionalData = true;
      }

      return fHasAdditionalData;
    }

    /// <summary>
    /// If log data is not null and type is derived from LogDataAdditionalData, check if has additional data
    /// </summary>
    public bool ContainsAdditionalData(LogDataBase _logData)
    {
      // Inspects the argument, not this instance, so any object of this type can test another
      // entry. A null argument yields false.
      if (_logData == null)
      {
        return false;
      }

      // The as cast returns null for entries whose type does not derive from
      // LogDataAdditionalData, and the next check turns that into false instead of an exception.
      LogDataAdditionalData logDataAdditionalData = _logData as LogDataAdditionalData;
      if (logDataAdditionalData == null)
      {
        return false;
      }

      // The call is virtual, so an override of HasAdditionalData in the entry's own class decides
      // the outcome.
      return logDataAdditionalData.HasAdditionalData();
    }

    /// <summary>
    /// Check member variables, if has stacktrace
    /// </summary>
    public virtual bool ContainsStackTrace()
    {
      // Only AdditionalData is scanned; markers inside Message are not considered.
      return ContainsStackTrace(AdditionalData);
    }

    /// <summary>
    /// Check, if stacktrace chars where exists
    /// </summary>
    public static bool ContainsStackTrace(string _sTextWithReplacedChars)
    {
      // Reports whether any of the four markers in hsSTACK_TRACE_CHARS occurs in the text. Because
      // the set includes the line-feed marker, text containing only <br> also counts, so this
      // returns true wherever ContainsLineFeed does.
      bool fContainsStackTrace = false;

      // Null and empty input return false before the loop, so Contains is never called on null.
      if (String.IsNullOrEmpty(_sTextWithReplacedChars))
      {
        return false;
      }

      // Stops at the first marker found; string.Contains compares ordinally and case-sensitively,
      // so "??AT" does not match "??at".
      foreach (string sStackTraceChar in hsSTACK_TRACE_CHARS)
      {
        if (_sTextWithReplacedChars.Contains(sStackTraceChar))
        {
          fContainsStackTrace = true;
          break;
        }
      }

      return fContainsStackTrace;
    }

    /// <summary>
    /// Check, if line feeds where exists
    /// </summary>
    public virtual bool ContainsLineFeed()
    {
      // Unlike ContainsStackTrace, this looks only for the <br> marker.
      return ContainsLineFeed(AdditionalData);
    }

    /// <summary>
    /// Check, if line feeds where exists
    /// </summary>
    public static bool ContainsLineFeed(string _sTextWithReplacedChars)
    {
      bool fContainsLineFeeds = false;

      if (String.IsNullOrEmpty(_sTextWithReplacedChars))
      {
        return false;
      }

      // Example: "a<br>b" yields true, while "a<tab>b" yields false because only the line-feed
      // marker is tested.
      if (_sTextWithReplacedChars.Contains(sLINE_FEED_REPLACEMENT))
      {
        fContainsLineFeeds = true;
      }

      return fContainsLineFeeds;
    }

    /// <summary>
    /// Returns the smallest start index of any marker in hsSTACK_TRACE_CHARS, or -1 when the text
    /// is null, empty or contains none. Example: in "ab&lt;br&gt;cd??at" &lt;br&gt; starts at 2 and
    /// ??at at 8, so the result is 2 in whatever order the set is enumerated.
    /// </summary>
    public static int IndexOfFirstReplacement(string _sTextWithReplacements)
    {
      if (String.IsNullOrEmpty(_sTextWithReplacements))
      {
        return -1;
      }

      int nIndex = -1;
      // Upper bound for the minimum search. Each marker is at least three characters long, so any
      // real match starts below Length - 1 and passes the comparison.
      int nMinIndex = _sTextWithReplacements.Length - 1;

      foreach (string sReplacement in hsSTACK_TRACE_CHARS)
      {
        int nIndexTemp = _sTextWithReplacements.IndexOf(sReplacement);

        // nIndex changes only when a strictly smaller position is found, so it stays -1 when no
        // marker occurs.
        if (nIndexTemp > -1 && nIndexTemp < nMinIndex)
        {
          nMinIndex = nIndexTemp;
          nIndex = nMinIndex;
        }

        // Index 0 cannot be beaten, so the remaining markers are skipped.
        if (nIndex == 0)
        {
          break;
        }
      }

      return nIndex;
    }

    /// <summary>
    /// Get lines from log data
    /// </summary>
    public virtual string GetLinesFromLogData(LogDataAdditionalData _logData)
    {
      // Works on the argument only; this instance's own fields are not read.
      if (_logData == null)
      {
        return null;
      }

      string sText = null;

      // Only entries whose AdditionalData contains <br> are converted. Otherwise sText stays null,
      // and GetLinesFromText returns null for it.
      if (ContainsLineFeed(_logData.AdditionalData))
      {
        sText = _logData.Message;
        // Message and AdditionalData are joined with no separator, e.g. "Start" and "a<br>b"
        // become "Starta<br>b" before conversion.
        sText += _logData.AdditionalData;
      }

      return GetLinesFromText(sText);
    }

    /// <summary>
    /// Get lines from text
    /// </summary>
    public static string GetLinesFromText(string _sTextWithLineFeedReplacement)
    {
      // Null or empty input returns null rather than an empty string, so callers must handle null.
      if (String.IsNullOrEmpty(_sTextWithLineFeedReplacement))
      {
        return null;
      }

      string sText = _sTextWithLineFeedReplacement;
      string sLineFeedReplacement = sLINE_FEED_REPLACEMENT;

      // Only the <br> marker is restored here; <tab>, <,> and ??at stay as they are, unlike in
      // GetStackTraceFromText. Example: "a<br>b" becomes "a" + Environment.NewLine + "b".
      if (sText.Contains(sLineFeedReplacement))
      {
        sText = sText.Replace(sLineFeedReplacement,
                              sLINE_FEED);
      }

      return sText;
    }

    /// <summary>
    /// Get stacktrace from log data
    /// </summary>
    public virtual string GetStackTraceFromLogData(LogDataAdditionalData _logData)
    {
      if (_logData == null)
      {
        return null;
      }

      // Returns null when both fields are empty. If only Message is set, the marker check below
      // fails on the empty AdditionalData, so the result is also null.
      if (String.IsNullOrEmpty(_logData.Message) && String.IsNullOrEmpty(_logData.AdditionalData))
      {
        return null;
      }

      string sException = null;
      string sTextWithReplacedChars = _logData.AdditionalData;

      // The marker test looks at AdditionalData only, so the method returns null when that text
      // has no marker, even if Message is set.
      if (ContainsStackTrace(sTextWithReplacedChars))
      {
        sException = _logData.Message;
        // Message is put in front of the restored text with no separator. Example: Message "X" and
        // AdditionalData "Err??atFoo()" give "X" + "Err" + Environment.NewLine + "atFoo()".
        sException += GetStackTraceFromText(sTextWithReplacedChars);
      }

      return sException;
    }

    /// <summary>
    /// Get stacktrace from replaced text
    /// </summary>
    public static string GetStackTraceFromText(string _sTextWithReplacedChars)
    {
      // Null or empty input returns null.
      if (String.IsNullOrEmpty(_sTextWithReplacedChars))
      {
        return null;
      }

      string sText = _sTextWithReplacedChars;

      // Each marker that is present is replaced everywhere by its original: ??at by a line break
      // plus "at", <,> by a comma, <br> by a line break and <tab> by a tab character.
      foreach (string sReplacedChar in hsSTACK_TRACE_CHARS)
      {
        if (sText.Contains(sReplacedChar))
        {
          // Case labels must be compile-time constants, which is why the markers are const. sAT,
          // sLINE_FEED and sTAB are computed at run time, so they are static readonly fields
          // instead.
          switch (sReplacedChar)
          {
            case sAT_REPLACEMENT :
              sText = sText.Replace(sReplacedChar, sAT);
              break;
            case sCOMMA_REPLACEMENT:
              sText = sText.Replace(sReplacedChar, sCOMMA);
              break;
            case sLINE_FEED_REPLACEMENT :
              sText = sText.Replace(sReplacedChar, sLINE_FEED);
              break;
            case sTAB_REPLACEMENT :
              sText = sText.Replace(sReplacedChar, sTAB);
              break;
            // A string added to hsSTACK_TRACE_CHARS at run time ends up here and stays unchanged,
            // although ContainsStackTrace and IndexOfFirstReplacement already count it.
            default :
              break;
          }
        }
      }

      return sText;
    }

    #endregion

	  #endregion

	  #region Public Readonly Fields

    /// <summary>
    /// Replacement for the ??at marker: a platform line break followed by "at", so the restored
    /// "at" starts a new line.
    /// </summary>
    public static readonly string sAT = Environment.NewLine + "at";
    /// <summary>
    /// Environment.NewLine is "\r\n" on Windows and "\n" on Unix-like systems, so the restored text
    /// depends on the platform the code runs on.
    /// </summary>
    public static readonly string sLINE_FEED = Environment.NewLine;
    public static readonly string sTAB = '\t'.ToString();

    #endregion

    #region Public Constants

    /// <summary>
    /// Original character written back in place of the &lt;,&gt; marker.
    /// </summary>
    public const string sCOMMA = ",";

    // Group: Replacements
    // 
    // This constants represents a replacement char.
    public const string sAT_REPLACEMENT = "??at";
    public const string sCOMMA_REPLACEMENT = "<,>";
    /// <summary>
    /// ContainsLineFeed and GetLinesFromText look only for this marker; the other three are handled
    /// solely by the stack-trace methods.
    /// </summary>
    public const string sLINE_FEED_REPLACEMENT = "<br>";
    public const string sTAB_REPLACEMENT = "<tab>";

    #endregion

    #region Public Readonly Fields

    /// <summary>
    /// The one set of markers used by ContainsStackTrace, IndexOfFirstReplacement and
    /// GetStackTraceFromText. The field is readonly, but the set itself is mutable and static, so
    /// any addition affects all three methods for every instance.
    /// </summary>
    public static readonly HashSet<string> hsSTACK_TRACE_CHARS = new HashSet<string>()
    {
      sAT_REPLACEMENT,
      sCOMMA_REPLACEMENT,
      sLINE_FEED_REPLACEMENT,
      sTAB_REPLACEMENT
    };

    #endregion
  }

  /// <summary>
  /// Represents the base class for a log data
  /// Abstract class, can not be instantiated
  /// </summary>
  public abstract class LogDataBase : ICloneable
  {
    /// <summary>
    /// Log level
    /// </summary>
    public enum LogLevel
    {
      /// <summary>
      /// The underlying values run from 0 for Always to 6 for Trace, so comparing levels by value
      /// orders them as listed.
      /// </summary>
      Always,
      Fatal,
      Error,
      Warning,
      Info,
      Debug,
      Trace
    }

    #region Constructors

    /// <summary>
    /// Constructor
    /// In this way relay to a "parent" constructor.
    /// </summary>
    public LogDataBase()
      : this(null)
    {
    }

    /// <summary>
    /// Constructor
    /// In this way relay to a "parent" constructor.
    /// </summary>
    public LogDataBase(object _oParent)
      : this(_oParent, String.Empty)
    {
    }

    /// <summary>
    /// Constructor with the member variables of the class as parameters
    /// </summary>
    public LogDataBase(object _oParent, string _sMessage)
    {
      // Every new entry starts as invalid. IsValid has no setter, so only derived classes can mark
      // an entry valid, through the protected field.
      m_fIsValid = false;
      // Parent is typed object; ExportToCsvFile casts it to LogFileEtsStandard, so entries that
      // get exported need such a parent.
      m_oParent = _oParent;
      // Null is stored as given; the shorter constructors pass String.Empty instead.
      Message = _sMessage;
    }

    #endregion

    #region Public Member

    #region Properties

    /// <summary>
    /// Check, if class contains valid data
    /// </summary>
    public bool IsValid
    {
      get
      {
        return m_fIsValid;
      }
    }

    /// <summary>
    /// Get the line number in the log file
    /// </summary>
    public uint LineNumber
    {
      get
      {
        // Stays 0 unless set, because no constructor assigns it.
        return m_nLineNumber;
      }
      set
      {
        m_nLineNumber = value;
      }
    }

    /// <summary>
    /// Get the log file, where the log data belongs to
    /// </summary>
    public object Parent
    {
      get
      {
        return m_oParent;
      }
      set
      {
        m_oParent = value;
      }
    }

    /// <summary>
    /// Main text of the entry; LogDataAdditionalData places it in front of AdditionalData when
    /// building CSV, line or stack-trace text.
    /// </summary>
    public string Message { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Clone
    /// </summary>
    public abstract object Clone();

    /// <summary>
    /// Create CSV from member variables
    /// </summary>
    public abstract string CreateCsv();

    /// <summary>
    /// Get raw text
    /// </summary>
    /// <returns>Raw text</returns>
    public abstract string GetRawText();

    #endregion

    #endregion

    #region Public Readonly Fields

    /// <summary>
    /// String form of cDELIMETER (";") for callers that need a string separator. It can be
    /// initialised from the const whatever the field order, because constants are inlined at
    /// compile time.
    /// </summary>
    public static readonly string sDELIMETER = cDELIMETER.ToString();
    /// <summary>
    /// Equals default(DateTime), the same value as DateTime.MinValue, and can serve as a "no date"
    /// marker in comparisons.
    /// </summary>
    public static readonly DateTime dtEMPTY = new DateTime();

    #endregion

    #region Public Constants

    // Group: Format constants
    // 
    // This constants represents the format specifiers for date and float values.
    public const string sFORMAT_DATE_TIME = "yyyy.MM.dd HH:mm:ss.fff";

    // Group: Regular expression constants
    // 
    // This constants representing the pattern for the "regular expressions"
    public const string sREGEX_PATTERN_DATE_TIME = @"[0-9][0-9][0-9][0-9][.][0-9][0-9][.][0-9][0-9]\s[0-9][0-9][:][0-9][0-9][:][0-9][0-9][.][0-9][0-9][0-9]";

    #endregion

    #region Public Constants

    // Group: Separator constants
    // 
    // This constants are used as delimiter
    public const char cDELIMETER = ';';

    #endregion

    #region Protected Member

    #region Variables

    // Flag, if object contains valid data
    protected bool m_fIsValid;

    // Line number in the log file
    protected uint m_nLineNumber;

    // Log file, where the data belongs to
    protected object m_oParent;

    #endregion

    #endregion
  }

  /// <summary>
  /// Represents the base class for the log files with all log data
  /// </summary>
  public abstract class LogFileBase
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public LogFileBase(LogFileType _eLogFileType, uint _nId, string _sName)
    {
      // The file type is set only here: it has no setter, and Clear leaves it unchanged.
      m_eLogFileType = _eLogFileType;
      m_nLogFileId = _nId;
      m_sLogFileName = _sName;
      m_fImportCanceled = false;
      // The entry dictionary is created once and never replaced, so LogData is never null and
      // Clear empties it in place.
      m_dicLogData = new Dictionary<uint, LogDataBase>();
    }

    #endregion

    #region Public Member

    #region Events

    /// <summary>
    /// Raised by NotifyProgressChanged with this file as sender; LogFilesBase.NotifyProgressChanged
    /// has the matching signature for forwarding it.
    /// </summary>
    public event ProgressChangedEventHandler ProgressChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Get the file type
    /// </summary>
    public LogFileType FileType
    {
      get
      {
        return m_eLogFileType;
      }
    }

    /// <summary>
    /// Get the file identifier
    /// </summary>
    public uint ID
    {
      get
      {
        return m_nLogFileId;
      }
    }

    /// <summary>
    /// Get the log file name
    /// </summary>
    public string Name
    {
      get
      {
        return m_sLogFileName;
      }
    }

    /// <summary>
    /// Get all log data of log file
    /// </summary>
    public Dictionary<uint, LogDataBase> LogData
    {
      get
      {
        // Returns the live dictionary, not a copy, so callers can add or remove entries directly
        // and bypass the null check and regex filter of AddLogData.
        return m_dicLogData;
      }
    }

    /// <summary>
    /// Only records a cancel request: CancelImport sets it and CancelImportReset clears it. It has
    /// an effect only where import code reads it.
    /// </summary>
    public bool ImportCanceled
    {
      get
      {
        return m_fImportCanceled;
      }
      set
      {
        m_fImportCanceled = value;
      }
    }

    /// <summary>
    /// Get if register flag for progress event
    /// </summary>
    public bool ProgressChangedRegistered
    {
      get
      {
        // True when at least one handler is subscribed to ProgressChanged.
        return ProgressChanged != null;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Add log data to collection
    /// </summary>
    protected void AddLogData(uint _nID, LogDataBase _logData, string _sRegExPattern = null)
    {
      if (_logData == null)
      {
        // A null entry throws ArgumentNullException, and the formatted text is passed as the
        // exception's single argument.
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_logData"));
      }

      bool fAddThis = true;

      // With no pattern, every entry is kept. Otherwise only entries whose GetRawText output
      // contains a match are stored, and the rest are dropped without notice.
      if (!String.IsNullOrEmpty(_sRegExPattern))
      {
        string sInput = _logData.GetRawText();
        // Because of IgnoreCase, the pattern "error" also keeps an entry whose raw text contains
        // "ERROR". A malformed pattern makes Regex.IsMatch throw ArgumentException.
        RegexOptions regexOptions = RegexOptions.IgnoreCase;

        fAddThis = System.Text.RegularExpressions.Regex.IsMatch(sInput,
                                                                _sRegExPattern,
                                                                regexOptions);
      }

      if (fAddThis)
      {
        // Dictionary.Add throws ArgumentException when the ID is already present, so each kept
        // entry needs a unique ID. An entry rejected by the filter leaves its ID unused.
        m_dicLogData.Add(_nID,
                         _logData);
      }
    }

    /// <summary>
    /// Cancel import of log file
    /// </summary>
    public void CancelImport()
    {
      // Sets the flag only and does not stop work that is already running.
      ImportCanceled = true;
    }

    /// <summary>
    /// Cancel reset of import of log file
    /// </summary>
    public void CancelImportReset()
    {
      ImportCanceled = false;
    }

    /// <summary>
    /// Clear member variables
    /// </summary>
    public virtual void Clear()
    {
      // Resets the ID to 0 and the name to empty and removes all entries, but the file type and
      // the cancel flag keep their values.
      m_nLogFileId = 0;
      m_sLogFileName = String.Empty;
      m_dicLogData.Clear();
    }

    /// <summary>
    /// Count lines in log file
    /// </summary>
    protected uint CountLines(StreamReader _streamReader)
    {
      if (_streamReader == null)
      {
        // A null reader throws ArgumentNullException before anything is read.
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_streamReader"));
      }

      uint nLogDataLines = 0;

      // ReadLine yields no extra empty line after a trailing line break, so "a\nb\n" and "a\nb"
      // both count 2, and an empty stream counts 0.
      while (_streamReader.ReadLine() != null)
      {
        nLogDataLines++;
      }

      // Reset stream reader to start
      _streamReader.DiscardBufferedData();
      // DiscardBufferedData has to come first, because StreamReader has already buffered ahead and
      // would otherwise return stale data after the seek. Setting Position needs a seekable stream
      // and throws NotSupportedException otherwise.
      _streamReader.BaseStream.Position = 0;

      return nLogDataLines;
    }

    /// <summary>
    /// Get number of log data
    /// </summary>
    public int GetNumberOfLogData()
    {
      return m_dicLogData.Count;
    }

    /// <summary>
    /// Notify if progress is changed
    /// </summary>
    protected void NotifyProgressChanged(int _nProgressPercentage,
                                         object _oUserState)
    {
      // The null-conditional call makes this a no-op when there are no subscribers.
      ProgressChanged?.Invoke(this,
                              new ProgressChangedEventArgs(_nProgressPercentage,
                                                           _oUserState));
    }

    #endregion

    #region Abstract Methods

    /// <summary>
    /// Text describing the whole file; ExportToCsvFile writes it as the first line of the CSV
    /// output.
    /// </summary>
    public abstract string GetRawText();

    #endregion

    #endregion

    #region Private Member

    #region Variables

    // Log file type
    private LogFileType m_eLogFileType;

    // Log file identifier
    protected uint m_nLogFileId;

    // Log file name
    protected string m_sLogFileName;

    // Log data collection
    private Dictionary<uint, LogDataBase> m_dicLogData;

    // Cancel the import
    protected bool m_fImportCanceled;

    #endregion

    #endregion
  }

  /// <summary>
  /// Represents the base class for log files
  /// </summary>
  public abstract class LogFilesBase
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public LogFilesBase()
    {
      // Starts with no directory, no current file and an empty collection. The dictionary is never
      // replaced afterwards, so LogFiles is never null.
      m_sLogFilesDirectory = null;
      m_fImportCanceled = false;
      m_currentLogFile = null;
      m_dicLogFiles = new Dictionary<uint, LogFileBase>();
    }

    #endregion

    #region Public Member

    #region Events

    /// <summary>
    /// Raised by NotifyProgressChanged, which re-raises events with this collection as sender.
    /// </summary>
    public event ProgressChangedEventHandler ProgressChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Plain stored value that Clear resets to null.
    /// </summary>
    public string LogFilesDirectory
    {
      get
      {
        return m_sLogFilesDirectory;
      }
      set
      {
        m_sLogFilesDirectory = value;
      }
    }

    /// <summary>
    /// Protected, so outside code changes it only through CancelImport and CancelImportReset, which
    /// also forward to CurrentLogFile.
    /// </summary>
    protected bool ImportCanceled
    {
      get
      {
        return m_fImportCanceled;
      }
      set
      {
        m_fImportCanceled = value;
      }
    }

    /// <summary>
    /// The file that cancel requests are forwarded to when it is not null.
    /// </summary>
    protected LogFileBase CurrentLogFile
    {
      get
      {
        return m_currentLogFile;
      }
      set
      {
        m_currentLogFile = value;
      }
    }

    /// <summary>
    /// Live dictionary keyed by each file's ID, not a copy.
    /// </summary>
    public Dictionary<uint, LogFileBase> LogFiles { get { return m_dicLogFiles; } }

    public bool ProgressChangedRegistered
    {
      get
      {
        return ProgressChanged != null;
      }
    }

    #endregion

    #region Methods

    protected void AddLogFile(LogFileBase _logFileBase)
    {
      if (_logFileBase == null)
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_logFileBase"));
      }

      // A file whose ID is already present makes Dictionary.Add throw ArgumentException, so file
      // IDs must be unique within the collection.
      m_dicLogFiles.Add(_logFileBase.ID,
                        _logFileBase);
    }
    
    /// <summary>
    /// Cancel import of log file
    /// </summary>
    public void CancelImport()
    {
      // The collection's own flag is set first, then the current file's, so both levels see the
      // request.
      ImportCanceled = true;

      if (CurrentLogFile != null)
      {
        CurrentLogFile.CancelImport();
      }
    }

    /// <summary>
    /// Cancel the cancel import of log file
    /// </summary>
    public void CancelImportReset()
    {
      // Clears both flags in the same order, so an earlier cancel does not stop a later import.
      ImportCanceled = false;

      if (CurrentLogFile != null)
      {
        CurrentLogFile.CancelImportReset();
      }
    }

    /// <summary>
    /// Clear member variables
    /// </summary>
    public virtual void Clear()
    {
      // Leaves CurrentLogFile and the cancel flag as they are.
      m_sLogFilesDirectory = null;
      m_dicLogFiles.Clear();
    }

    /// <summary>
    /// Returns null for an unknown ID, String.Empty when the stored value is null, and the file's
    /// Name otherwise.
    /// </summary>
    private string GetNameFromLogFileId(uint _nID)
    {
      string sLogFileName = String.Empty;
      LogFileBase logFileBase;

      if (!m_dicLogFiles.TryGetValue(_nID,
                                     out logFileBase))
      {
        return null;
      }

      if (logFileBase != null)
      {
          sLogFileName = logFileBase.Name;
      }

      return sLogFileName;
    }

    /// <summary>
    /// Returns whichever entry the dictionary enumerates first, or null when it is empty.
    /// Dictionary order is not guaranteed to be insertion or ID order, so this need not be the file
    /// with the lowest ID.
    /// </summary>
    public LogFileBase GetFirstLogFile()
    {
      LogFileBase logFileBaseFirst = null;

      foreach (KeyValuePair<uint, LogFileBase> keyValuePair in m_dicLogFiles)
      {
        logFileBaseFirst = keyValuePair.Value;

        break;
      }

      return logFileBaseFirst;
    }

    /// <summary>
    /// Linear search comparing names with ==, which is ordinal and case-sensitive. It returns the
    /// key of the first match, or -1 when no name matches.
    /// </summary>
    private int GetIdFromLogFileName(string _sLogFileName)
    {
      int nLogFileId = -1;

      foreach (KeyValuePair<uint, LogFileBase> keyValuePair in m_dicLogFiles)
      {
        string sLogFileName = keyValuePair.Value.Name;

        if (_sLogFileName == sLogFileName)
        {
          // The uint key is cast to int so that -1 can mean "not found".
          nLogFileId = (int)keyValuePair.Key;

          break;
        }
      }

      return nLogFileId;
    }

    /// <summary>
    /// Get number of log data
    /// </summary>
    public int GetNumberOfLogData()
    {
      int nNumber = 0;

      // Sums the entry counts of all files, giving 0 when there are none.
      foreach (KeyValuePair<uint, LogFileBase> keyValuePair in m_dicLogFiles)
      {
        LogFileBase logFileBase = keyValuePair.Value;
        nNumber += logFileBase.GetNumberOfLogData();
      }

      return nNumber;
    }

    /// <summary>
    /// Get number of log file
    /// </summary>
    public uint GetNumberOfLogFiles()
    {
      return (uint)m_dicLogFiles.Count;
    }

    /// <summary>
    /// Notify if progress is changed
    /// </summary>
    protected void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Replaces the original sender with this collection and passes the event arguments on
      // unchanged. The signature matches ProgressChangedEventHandler, so this can be subscribed
      // directly to a file's ProgressChanged.
      ProgressChanged?.Invoke(this,
                              e);
    }

    protected bool RemoveLogFile(uint _nID)
    {
      // False when no file has this ID.
      return m_dicLogFiles.Remove(_nID);
    }

    protected bool RemoveLogFile(string _sLogFileName)
    {
      bool fResult = false;
      // Resolves the name to the first matching ID and removes only that file; the result is false
      // when no file has the name.
      int nId = GetIdFromLogFileName(_sLogFileName);

      if (nId >= 0)
      {
        fResult = RemoveLogFile((uint)nId);
      }

      return fResult;
    }

    #endregion

    #region Abstract Methods

    /// <summary>
    /// Import log file
    /// </summary>
    public abstract bool ImportLogFile(string _sLogFilePath,
                                       bool _fIgnoreErrors,
                                       string _sRegExPattern,
                                       ref string _sErrorInfo,
                                       ref string _sErrorDetails);

    /// <summary>
    /// Import log file files from given directory
    /// </summary>
    public abstract bool ImportLogFilesFromDirectory(string _sLogFilesDirectory,
                                                     string _sNameOfLogFiles,
                                                     bool _fIgnoreErrors,
                                                     string _sRegExPattern,
                                                     ref string _sErrorInfo,
                                                     ref string _sErrorDetails);

    #endregion

    #endregion

    #region Protected Member

    #region Variables

    /// <summary>
    /// Wildcard string "*" for derived classes.
    /// </summary>
    protected readonly string sWILDCARD_ASTERISK = "*";

    #endregion

    #endregion

    #region Private Member

    #region Variables

    // Cancel the import
    protected bool m_fImportCanceled;
    /// <summary>
    /// Private; derived classes and callers reach it through the LogFilesDirectory property.
    /// </summary>
    private string m_sLogFilesDirectory;
    /// <summary>
    /// Also reachable through the protected CurrentLogFile property.
    /// </summary>
    protected LogFileBase m_currentLogFile;

    // List of log files
    private Dictionary<uint, LogFileBase> m_dicLogFiles;

    #endregion

    #endregion
  }

  /// <summary>
  /// Provides the methods to handle log files
  /// </summary>
  public class LogFilesManager : ILogFilesManager
  {
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public LogFilesManager()
    {
      // Stays empty until an import records a directory, which happens on success or when errors
      // are ignored.
      m_sLogFilesDirectory = String.Empty;
      // The manager owns this one collection and passes every query, import and cancel call to it.
      m_logFilesEtsStandard = new LogFilesEtsStandard();
      // With this subscription, progress from the collection reaches the manager's own
      // subscribers, re-raised with the manager as sender.
      m_logFilesEtsStandard.ProgressChanged += NotifyProgressChanged;
      m_fModified = false;
    }

    #endregion

    #region Public Member

    #region Events

    public event ProgressChangedEventHandler ProgressChanged;

    #endregion

    #region Properties

    public string LogFilesDirectory
    {
      get
      {
        // Read-only for callers; the import methods set it to the imported directory or to the
        // folder of the last imported file.
        return m_sLogFilesDirectory;
      }
    }

    public LogFilesEtsStandard LogFilesEtsStandard
    {
      get
      {
        return m_logFilesEtsStandard;
      }
    }

    public bool Modified
    {
      get
      {
        return m_fModified;
      }
      set
      {
        // The guard only avoids a redundant write, and no event is raised when the value changes.
        if (m_fModified != value)
        {
          m_fModified = value;
        }
      }
    }

    public bool ProgressChangedRegistered
    {
      get
      {
        return ProgressChanged != null;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Notify if progress is changed
    /// </summary>
    private void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Forwards like LogFilesBase does: the sender becomes the manager, and the arguments pass
      // through unchanged.
      ProgressChanged?.Invoke(this,
                              e);
    }

    /// <summary>
    /// Cancel import of log files
    /// </summary>
    public void CancelImport()
    {
      // Passed to the collection, which sets its own flag and that of its current file.
      m_logFilesEtsStandard.CancelImport();
    }

    /// <summary>
    /// Cancel the cancel import of log file
    /// </summary>
    public void CancelImportReset()
    {
      m_logFilesEtsStandard.CancelImportReset();
    }

    /// <summary>
    /// Clear
    /// </summary>
    public void Clear()
    {
      // Clears the collection's files and directory, but not this manager's LogFilesDirectory or
      // Modified flag.
      m_logFilesEtsStandard.Clear();
    }

    /// <summary>
    /// Export to CSV file
    /// </summary>
    public bool ExportToCsvFile(string _sCsvFilePath,
                                List<LogDataBase> _lstLogData)
    {
      bool fResult = false;

      // Only the exact empty string is rejected here. A null path reaches File.CreateText, whose
      // ArgumentNullException is swallowed by the catch below, so the result is false either way.
      if (String.Empty == _sCsvFilePath)
      {
        return false;
      }

      if (_lstLogData == null)
      {
        return false;
      }

      // An empty list returns false before any file is created.
      if (_lstLogData.Count <= 0)
      {
        return false;
      }

      StreamWriter streamWriter = null;

      try
      {
        // File.CreateText creates the file or overwrites an existing one, so an existing file is
        // truncated even if writing fails later.
        streamWriter = File.CreateText(_sCsvFilePath);

        // The header comes from the first entry's parent only, so every entry is treated as part
        // of that file. A parent of another type throws InvalidCastException, and a null parent
        // casts to null and fails on the next call; both end in the catch.
        LogFileEtsStandard logFileEtsStandard = (LogFileEtsStandard)_lstLogData[0].Parent;
        string sRawText = logFileEtsStandard.GetRawText();

        streamWriter.WriteLine(sRawText);

        foreach (LogDataBase logData in _lstLogData)
        {
          // Each entry must be a LogDataEtsStandard. Any other type throws inside the loop and
          // leaves the lines written so far in the file.
          LogDataEtsStandard logDataEtsStandard = (LogDataEtsStandard)logData;
          string sCsv = logDataEtsStandard.CreateCsv();

          streamWriter.WriteLine(sCsv);
        }

        fResult = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        // The finally block closes the writer on success and failure alike, which flushes any
        // lines already written.
        if (streamWriter != null)
        {
          streamWriter.Close();
        }
      }

      // True only when the header and every line were written without an exception.
      return fResult;
    }

    /// <summary>
    /// Import log files
    /// </summary>
    private bool ImportLogFile(string _sLogFilePath,
                               bool _fImportLogFileTypeEtsStandard,
                               bool _fIgnoreErrors,
                               string _sRegExPattern,
                               ref string _sErrorInfo,
                               ref string _sErrorDetails)
    {
      var boolResult = false;

      // A path that GetPathType does not classify as a file returns false at once, before the
      // error strings are cleared, so callers still see their previous values.
      switch (DataFramework.Functions.MyFunctions.GetPathType(_sLogFilePath))
      {
        case DataFramework.Functions.MyFunctions.PathType.File :
          break;
        default:
          return false;
      }

      if (m_logFilesEtsStandard == null)
      {
        return false;
      }

      // From here on the error strings are reset, so each failure below reports only its own
      // cause.
      _sErrorInfo = String.Empty;
      _sErrorDetails = String.Empty;

      if (String.IsNullOrEmpty(_sLogFilePath))
      {
        _sErrorInfo = DataFramework.StringTable.MyStringTable.sErrorInfoInvalidFilePath;
        _sErrorDetails = String.Format(DataFramework.StringTable.MyStringTable.sFormatFilePath, _sLogFilePath);

        return false;
      }

      // Existence is checked separately, so a missing file gets its own error text.
      if (!File.Exists(_sLogFilePath))
      {
        _sErrorInfo = DataFramework.StringTable.MyStringTable.sErrorInfoFileNotExists;
        _sErrorDetails = String.Format(DataFramework.StringTable.MyStringTable.sFormatFilePath, _sLogFilePath);

        return false;
      }

      // Clears any earlier cancel request on the collection and its current file before importing.
      CancelImportReset();

      // ETS standard log file
      if (_fImportLogFileTypeEtsStandard)
      {
        // With the ETS flag off, or with a file name the collection does not accept, the result
        // stays false and both error strings stay empty.
        if (m_logFilesEtsStandard.IsValidLogFileName(_sLogFilePath))
        {
          boolResult = m_logFilesEtsStandard.ImportLogFile(_sLogFilePath,
                                                           _fIgnoreErrors,
                                                           _sRegExPattern,
                                                           ref _sErrorInfo,
                                                           ref _sErrorDetails);
        }
      }

      return boolResult;
    }

    /// <summary>
    /// Import log files
    /// </summary>
    public bool ImportLogFiles(string[] _asLogFilesOrDirectory,
                               string _sNameOfLogFiles,
                               bool _fImportLogFileTypeEtsStandard,
                               bool _fIgnoreErrors,
                               string _sRegExPattern,
                               ref string _sErrorInfo,
                               ref string _sErrorDetails)
    {
      // Holds the outcome of the last argument processed, since each argument overwrites it.
      var boolResult = false;

      if (_asLogFilesOrDirectory == null)
      {
        return false;
      }

      if (_asLogFilesOrDirectory.Length == 0)
      {
        return false;
      }

      // Set on a hard error; it ends the loop and forces false whatever earlier arguments
      // achieved.
      bool fErrorInsertIntoList = false;

      // Clear empties the collection first, so each call replaces previously imported files
      // instead of adding to them.
      Clear();

      foreach (string sArgument in _asLogFilesOrDirectory)
      {
        switch (DataFramework.Functions.MyFunctions.GetPathType(sArgument))
        {
          case DataFramework.Functions.MyFunctions.PathType.Directory:
            // A directory is accepted only as the sole argument; mixing a directory with other
            // paths is a hard error.
            if (_asLogFilesOrDirectory.Length == 1)
            {
              // An empty directory leaves boolResult false without setting the error flag.
              if (DataFramework.Functions.MyFunctions.IsDirectoryEmpty(sArgument) == false)
              {
                boolResult = ImportLogFilesFromDirectory(sArgument,
                                                         _sNameOfLogFiles,
                                                         _fImportLogFileTypeEtsStandard,
                                                         _fIgnoreErrors,
                                                         _sRegExPattern,
                                                         ref _sErrorInfo,
                                                         ref _sErrorDetails);

                // == binds tighter than &, and & tighter than ||, so this reads boolResult ||
                // (!boolResult & _fIgnoreErrors): true on success or whenever errors are ignored.
                // The directory is then recorded even if its import failed.
                if (boolResult == true ||
                    boolResult == false & _fIgnoreErrors)
                {
                  m_sLogFilesDirectory = sArgument;
                  boolResult = true;
                }
              }
            }
            else
            {
              fErrorInsertIntoList = true;
            }
            break;

          case DataFramework.Functions.MyFunctions.PathType.File:
            // A file whose name the collection does not accept is a hard error, unlike a path of
            // unknown type.
            if (m_logFilesEtsStandard.IsValidLogFileName(sArgument))
            {
              // ImportLogFile repeats the path-type and existence checks and returns false when
              // the ETS flag is off.
              boolResult = ImportLogFile(sArgument,
                                       _fImportLogFileTypeEtsStandard,
                                       _fIgnoreErrors,
                                       _sRegExPattern,
                                       ref _sErrorInfo,
                                       ref _sErrorDetails);

              if (boolResult == true ||
                  boolResult == false & _fIgnoreErrors)
              {
                // With several files each success overwrites the directory, so the folder of the
                // last imported file wins.
                m_sLogFilesDirectory = Path.GetDirectoryName(sArgument);
                boolResult = true;
              }
              else
              {
                fErrorInsertIntoList = true;
              }
            }
            else
            {
              fErrorInsertIntoList = true;
            }
            break;

          // A path that is neither file nor directory sets false but does not stop the loop, so a
          // later valid file can still make the result true. Example: for the arguments "a.log"
          // then "missing" the result is false, while "missing" then "a.log" gives true if a.log
          // imports.
          case DataFramework.Functions.MyFunctions.PathType.None:
          default:
            boolResult = false;
            break;
        }

        if (fErrorInsertIntoList)
        {
          boolResult = false;
          break;
        }
      }

      return boolResult;
    }

    /// <summary>
    /// Check if log file is in a specified directory
    /// </summary>
    public bool ImportLogFilesExistsInDirectory(string _sLogFilesDirectory, 
                                                out EnumLogFilesGroup _eLogFilesGroup)
    {
      bool fResult = false;

      // The output is set before any check, so every early return leaves it as None.
      _eLogFilesGroup = EnumLogFilesGroup.None;

      if (_sLogFilesDirectory == null)
      {
        return false;
      }

      if (_sLogFilesDirectory.Length == 0)
      {
        return false;
      }

      if (!DataFramework.Functions.MyFunctions.IsDirectoryEmpty(_sLogFilesDirectory))
      {
        // EnumerateFiles without options lists only top-level files, so files in subdirectories
        // are not examined. The first recognised file decides the group and ends the scan.
        IEnumerable<string> sFilePaths = Directory.EnumerateFiles(_sLogFilesDirectory);

        foreach (string sFilePath in sFilePaths)
        {
          var logFilesGroup = GetLogFilesGroupFromFile(sFilePath);
          if (logFilesGroup != EnumLogFilesGroup.None)
          {
            _eLogFilesGroup = logFilesGroup;
            fResult = true;
            break;
          }
        }
      }

      return fResult;
    }

    /// <summary>
    /// Check if file is part of a log file group
    /// </summary>
    public EnumLogFilesGroup GetLogFilesGroupFromFile(string _sLogFilePath)
    {
      // The outcome rests entirely on IsValidLogFileName of the collection, and Ets is the only
      // group returned besides None.
      EnumLogFilesGroup eLogFilesGroup = EnumLogFilesGroup.None;

      if (_sLogFilePath == null)
      {
        return EnumLogFilesGroup.None;
      }

      if (_sLogFilePath.Length == 0)
      {
        return EnumLogFilesGroup.None;
      }

      if (m_logFilesEtsStandard.IsValidLogFileName(_sLogFilePath))
      {
        eLogFilesGroup = EnumLogFilesGroup.Ets;
      }

      return eLogFilesGroup;
    }

    /// <summary>
    /// Check if file, or directory contains log files
    /// </summary>
    public bool ImportLogFilesExists(string[] _asLogFilesOrDirectory, 
                                     out EnumLogFilesGroup _eLogFilesGroup)
    {
      // Applies the argument rules of ImportLogFiles without importing anything: a directory must
      // be the only argument, and a file must belong to a known group.
      bool fResult = false;

      _eLogFilesGroup = EnumLogFilesGroup.None;

      if (_asLogFilesOrDirectory == null)
      {
        return false;
      }

      if (_asLogFilesOrDirectory.Length == 0)
      {
        return false;
      }

      if (m_logFilesEtsStandard == null)
      {
        return false;
      }

      bool fErrorInsertIntoList = false;

      foreach (string sArgument in _asLogFilesOrDirectory)
      {
        switch (DataFramework.Functions.MyFunctions.GetPathType(sArgument))
        {
          case DataFramework.Functions.MyFunctions.PathType.Directory:

            // This break leaves only the switch; the error flag then ends the loop below.
            if (_asLogFilesOrDirectory.Length != 1)
            {
              fErrorInsertIntoList = true;
              break;
            }

            // The caller's out parameter is passed straight on, so the group comes from the first
            // recognised file in the directory.
            if (ImportLogFilesExistsInDirectory(sArgument, out _eLogFilesGroup))
            {
              fResult = true;
            }
            break;

          case DataFramework.Functions.MyFunctions.PathType.File:

            // Each file argument overwrites the group, so with several files the last one
            // determines it.
            _eLogFilesGroup = GetLogFilesGroupFromFile(sArgument);
            if (_eLogFilesGroup != EnumLogFilesGroup.None)
            {
              fResult = true;
            }
            else
            {
              fErrorInsertIntoList = true;
            }
            break;

          // A path of unknown type gives false for this argument but, unlike an unrecognised file,
          // does not stop the loop.
          case DataFramework.Functions.MyFunctions.PathType.None:
          default:
            fResult = false;
            break;
        }

        if (fErrorInsertIntoList)
        {
          fResult = false;
          break;
        }
      }

      return fResult;
    }

    /// <summary>
    /// Import log files
    /// </summary>
    private bool ImportLogFilesFromDirectory(string _sLogFilesDirectory, 
                                             string _sNameOfLogFiles, 
                                             bool _fImportLogFileTypeEtsStandard, 
                                             bool _fIgnoreErrors, 
                                             string _sRegExPattern,
                                             ref string _sErrorInfo, 
                                             ref string _sErrorDetails)
    {
      var boolResult = false;

      if (m_logFilesEtsStandard == null)
      {
        return false;
      }

      // The error strings are cleared before validation, so each check below reports only its own
      // cause.
      _sErrorInfo = String.Empty;
      _sErrorDetails = String.Empty;

      bool fErrorLogFileEtsStandard = false;

      // Temporary strings receive the collection's errors, so they can be appended with a line
      // break instead of replacing the caller's strings.
      string sErrorInfoTemp = String.Empty;
      string sErrorDetailsTemp = String.Empty;

      if (String.IsNullOrEmpty(_sLogFilesDirectory))
      {
        _sErrorInfo = DataFramework.StringTable.MyStringTable.sErrorInfoInvalidDirectory;
        _sErrorDetails = String.Format(DataFramework.StringTable.MyStringTable.sFormatDirectory, _sLogFilesDirectory);

        return false;
      }

      if (!Directory.Exists(_sLogFilesDirectory))
      {
        _sErrorInfo = DataFramework.StringTable.MyStringTable.sErrorInfoDirectoryNotExists;
        _sErrorDetails = String.Format(DataFramework.StringTable.MyStringTable.sFormatDirectory, _sLogFilesDirectory);

        return false;
      }

      // Emptiness is tested after existence, so a missing directory reports the not-exists error
      // first.
      if (DataFramework.Functions.MyFunctions.IsDirectoryEmpty(_sLogFilesDirectory))
      {
        _sErrorInfo = DataFramework.StringTable.MyStringTable.sErrorInfoDirectoryIsEmpty;
        _sErrorDetails = String.Format(DataFramework.StringTable.MyStringTable.sFormatDirectory, _sLogFilesDirectory);

        return false;
      }

      // Resets cancellation before importing, as the single-file path does.
      CancelImportReset();

      // Starts true, so with the ETS flag off nothing is imported and the directory still counts
      // as a success.
      bool fResultEtsStandard = true;

      // ETS standard log file
      if (_fImportLogFileTypeEtsStandard)
      {
        sErrorInfoTemp = String.Empty;
        sErrorDetailsTemp = String.Empty;
        
        fResultEtsStandard = m_logFilesEtsStandard.ImportLogFilesFromDirectory(_sLogFilesDirectory,
                                                                               _sNameOfLogFiles,
                                                                               _fIgnoreErrors,
                                                                               _sRegExPattern,
                                                                               ref sErrorInfoTemp,
                                                                               ref sErrorDetailsTemp);

        if (!fResultEtsStandard)
        {
          // Each failure message is followed by Environment.NewLine, so the strings end in a line
          // break whenever they are set.
          _sErrorInfo = _sErrorInfo + sErrorInfoTemp + Environment.NewLine;
          _sErrorDetails = _sErrorDetails + sErrorDetailsTemp + Environment.NewLine;
        }
      }

      fErrorLogFileEtsStandard = !fResultEtsStandard;

      // Uses the same precedence as ImportLogFiles: true when the import succeeded or errors are
      // ignored, and only then is the directory recorded.
      if (fErrorLogFileEtsStandard == false ||
      fErrorLogFileEtsStandard == true & _fIgnoreErrors)
      {
        m_sLogFilesDirectory = _sLogFilesDirectory;
        boolResult = true;
      }
      
      return boolResult;
    }

    /// <summary>
    /// Get log files count
    /// </summary>
    public int LogFilesCount()
    {
      var intResult = 0;

      if (m_logFilesEtsStandard != null)
      {
        // Counts files, not entries; GetNumberOfLogData on the collection gives the total number
        // of entries.
        intResult += m_logFilesEtsStandard.LogFiles.Count;
      }

      return intResult;
    }

    #endregion

    #endregion

    #region Private Member

    #region Variables

    // Log file directory
    private string m_sLogFilesDirectory;

    // EstStandard log files
    private LogFilesEtsStandard m_logFilesEtsStandard;

    /// <summary>
    /// Starts false; within this class only the Modified property setter changes it.
    /// </summary>
    private bool m_fModified;

    #endregion

    #endregion
  }
}
