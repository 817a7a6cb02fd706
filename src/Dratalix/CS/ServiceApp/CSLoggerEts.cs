using log4net;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Writes into the ETS log through log4net, with one logger named after the plug-in. The host
    /// configures the appenders; this class does not. Levels: Error and Fatal give ERROR (the log
    /// reader knows no FATAL), Warning WARN, Info and Report INFO, Debug and Intern DEBUG. Report
    /// lines start with "ReportEntry: ", which the reports view filters on.
    /// </summary>
    public class CSLoggerEts : ILogger
    {
        #region Constants

        /// <summary>
        /// Prefix of every report line; the reports view matches it after the plug-in name.
        /// </summary>
        public const string sREPORT_ENTRY_PREFIX = "ReportEntry: ";

        private const int nFLUSH_TIMEOUT_MS = 5000;

        #endregion

        #region Members

        private readonly string m_sPluginName;
        private readonly ILog m_logger;

        #endregion

        #region Properties

        public string PluginName
        {
            get { return m_sPluginName; }
        }

        #endregion

        #region Constructors

        public CSLoggerEts(string _sPluginName)
        {
            m_sPluginName = _sPluginName;
            m_logger = LogManager.GetLogger(typeof(CSLoggerEts).Assembly, _sPluginName);
        }

        #endregion

        #region ILogger Members

        public void Intern(string _sFormat, params object[] _obj)
        {
            m_logger.Debug(FormatMessage(_sFormat, _obj));
        }

        public void Intern_Message(string _sFormat, params object[] _obj)
        {
            Intern(_sFormat, _obj);
        }

        public void Debug(string _sFormat, params object[] _obj)
        {
            m_logger.Debug(FormatMessage(_sFormat, _obj));
        }

        public void Debug_Message(string _sFormat, params object[] _obj)
        {
            Debug(_sFormat, _obj);
        }

        public void Info(string _sFormat, params object[] _obj)
        {
            m_logger.Info(FormatMessage(_sFormat, _obj));
        }

        public void Info_Message(string _sFormat, params object[] _obj)
        {
            Info(_sFormat, _obj);
        }

        public void Warning(string _sFormat, params object[] _obj)
        {
            m_logger.Warn(FormatMessage(_sFormat, _obj));
        }

        public void Warning_Message(string _sFormat, params object[] _obj)
        {
            Warning(_sFormat, _obj);
        }

        public void Error(string _sFormat, params object[] _obj)
        {
            m_logger.Error(FormatMessage(_sFormat, _obj));
        }

        public void Error_Message(string _sFormat, params object[] _obj)
        {
            Error(_sFormat, _obj);
        }

        public void Fatal(string _sFormat, params object[] _obj)
        {
            m_logger.Error(FormatMessage(_sFormat, _obj));
        }

        public void Fatal_Message(string _sFormat, params object[] _obj)
        {
            Fatal(_sFormat, _obj);
        }

        public void Report(string _sFormat, params object[] _obj)
        {
            m_logger.Info(sREPORT_ENTRY_PREFIX + FormatMessage(_sFormat, _obj));
        }

        public void Report_Message(string _sFormat, params object[] _obj)
        {
            Report(_sFormat, _obj);
        }

        /// <summary>
        /// Flushes the buffering appenders of the repository.
        /// </summary>
        public void Flush()
        {
            LogManager.Flush(nFLUSH_TIMEOUT_MS);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Without arguments the text is taken as it is, so braces in it do no harm.
        /// </summary>
        private static string FormatMessage(string _sFormat, object[] _obj)
        {
            if ((_obj == null) || (_obj.Length == 0))
            {
                return _sFormat;
            }

            return string.Format(_sFormat, _obj);
        }

        #endregion
    }
}
