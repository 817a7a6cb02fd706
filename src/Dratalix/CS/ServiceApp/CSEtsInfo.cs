using DranoTra.Ets.Common.Resources;
using DranoTra.Ets.Sdk.AddIns.AddInViews;
using System;
using System.Diagnostics;
using System.Globalization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>CSEtsInfo</c> models basic info for ETS.
    /// </summary>
    public sealed class CSEtsInfo : IEtsInfo
    {
        #region class members

        /// <summary>
        /// <c>nMAJOR_ETS_VERSION_5</c> defines major ETS version 5.
        /// </summary>
        public const int nMAJOR_ETS_VERSION_5 = 5;

        /// <summary>
        /// <c>nMAJOR_ETS_VERSION_6</c> defines major ETS version 6.
        /// </summary>
        public const int nMAJOR_ETS_VERSION_6 = 6;

        /// <summary>
        /// <c>sFORMAT_RELATIVE_FOLDER_ETS_LOG</c> defines relative path ETS log. [format]
        /// </summary>
        private const string    sFORMAT_RELATIVE_FOLDER_ETS_LOG = "\\KNX\\ETS{0}\\Log";

        /// <summary>
        /// <c>sFORMAT_LOG_FILE_NAME_PREFIX</c> defines file name prefix of the ETS log. [format]
        /// </summary>
        private const string sFORMAT_LOG_FILE_NAME_PREFIX        = @"ETS{0}";

        /// <summary>
        /// <c>m_log</c> is a reference to an ILogger.
        /// </summary>
        private ILogger m_log;

        /// <summary>
        /// <c>m_initializationContext</c> is a reference to the IInitializationContext.
        /// </summary>
        private IInitializationContext m_initializationContext;

        /// <summary>
        /// <c>m_configParameters</c> stores a copy of the configuration parameters.
        /// </summary>
        private IConfigParameters m_configParameters;

        /// <summary>
        /// <c>m_etsVersion</c> stores the detected ETS version.
        /// </summary>
        private readonly Version m_etsVersion;

        /// <summary>
        /// <c>m_nEtsVersionMajor</c> stores the detected ETS version, Major.
        /// </summary>
        private readonly int m_nEtsVersionMajor;

        /// <summary>
        /// <c>m_ciPresentationCulture</c> stores the detected ETS presentation language.
        /// </summary>
        private readonly CultureInfo m_ciPresentationCulture;

        /// <summary>
        /// <c>m_nEtsPresentationLCID</c> stores the detected ETS presentation language.
        /// </summary>
        private readonly int m_nEtsPresentationLCID;

        /// <summary>
        /// <c>m_ciProductCulture</c> stores the detected ETS product language.
        /// </summary>
        private readonly CultureInfo m_ciProductCulture;

        /// <summary>
        /// <c>m_nEtsProductLCID</c> stores the detected ETS product language.
        /// </summary>
        private readonly int m_nEtsProductLCID;

        /// <summary>
        /// <c>m_sAppId</c> stores the application id.
        /// </summary>
        private readonly string m_sAppId;
        #endregion

        /// <summary>
        /// Defines the ETS version.
        /// </summary>
        public Version EtsVersion { get { return m_etsVersion; } }

        /// <summary>
        /// Defines the ETS version, Major.
        /// </summary>
        public int EtsVersionMajor { get { return m_nEtsVersionMajor; } }

        /// <summary>
        /// Defines the application id.
        /// </summary>
        public string AppId { get { return m_sAppId; } }

        /// <summary>
        /// Defines the configuration parameters.
        /// </summary>
        public IConfigParameters ConfigParameters { get { return m_configParameters; } set { m_configParameters = value; } }

        /// <summary>
        /// Defines the presentation / UI culture and returns the corresponding culture.
        /// </summary>
        public CultureInfo PresentationCulture { get { return m_ciPresentationCulture; } }

        /// <summary>
        /// Defines the ETS presentation language / LCID.
        /// </summary>
        public int EtsPresentationLCID { get { return m_nEtsPresentationLCID; } }

        /// <summary>
        /// Defines the product / project culture and returns the corresponding culture.
        /// </summary>
        public CultureInfo ProductCulture { get { return m_ciProductCulture; } }

        /// <summary>
        /// Defines the ETS product language / LCID.
        /// </summary>
        public int EtsProductLCID { get { return m_nEtsProductLCID; } }

        /// <summary>
        /// Read on every access from the initialization context; throws if the context passed to
        /// the constructor was null.
        /// </summary>
        public IEtsResources EtsResources { get { return m_initializationContext.Resources; } }


        /// <summary>
        /// Sole constructor. (Constructor for a non-derivable class.)
        /// </summary>
        /// <param name="_log">The <see cref="ILogger"/> instance as a reference to the logger.</param>
        /// <param name="_initializationContext">The <see cref="IInitializationContext"/> instance for access to the ETS.</param>
        public CSEtsInfo(ILogger _log, IInitializationContext _initializationContext, string _sAppId, IConfigParameters _configParameters)
        {
            // The logger must be assigned first, because it is used for the start log message on
            // the next line.
            m_log = _log;
            // StackFrame supplies the method name for the trace message at runtime.
            m_log.Debug("Function '{0}.{1}(...)' Start", this.GetType().Name, new StackFrame().GetMethod().Name);

            m_initializationContext = _initializationContext;

            // The configuration parameters are stored by reference; the synchronizer can replace
            // them later through the ConfigParameters property.
            m_sAppId                 = _sAppId;
            m_configParameters       = _configParameters;

            // Get the current ETS version
            m_etsVersion = CSVersion.GetEtsVersion();
            // When no version is detected, EtsVersion stays null and EtsVersionMajor stays 0.
            if (m_etsVersion != null)
            {
                // Only the major number is kept separately; callers compare it with
                // nMAJOR_ETS_VERSION_5 and nMAJOR_ETS_VERSION_6.
                m_nEtsVersionMajor = m_etsVersion.Major;
                m_log.Info(string.Format("ETS version: {0}", m_etsVersion.ToString()));
            }
            else
            {
                // Construction goes on without a version; the culture reads below still need a
                // project.
                m_log.Info("Couldn't detect ETS version");
            }

            // Get active valid presentation / UI culture
            m_ciPresentationCulture    = _initializationContext.Project.Root.PresentationLanguage;
            // Throws if the project root returns no presentation language.
            m_nEtsPresentationLCID     = m_ciPresentationCulture.LCID;

            // Get active valid product / project culture
            m_ciProductCulture         = _initializationContext.Project.Root.ProductLanguage;
            // Throws if the project root returns no product language.
            m_nEtsProductLCID          = m_ciProductCulture.LCID;

            // Logged only when construction gets past the culture reads.
            m_log.Debug("Function '{0}.{1}(...)' End", this.GetType().Name, new StackFrame().GetMethod().Name);
        }

        #region members
        /// <summary>
        /// Return the TwoLetterISOLanguageName (e.g. "de" for German, "en" for English)
        /// of the actual PresentationCulture
        /// </summary>
        /// <returns>"de" / "en" ...</returns>
        public string GetActualTwoLetterISOLanguageName()
        {
            // The result depends on the presentation culture only, not the product culture.
            return m_ciPresentationCulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Returns the file name without extension of the ETS log
        /// </summary>
        /// <returns></returns>
        public static string GetFileNameWithoutExtensionOfEtsLog()
        {
            // Asks CSVersion directly, so this static method works without a CSEtsInfo instance.
            int nEtsVersionMajor = CSVersion.GetMajorEtsVersion();
            // For example, major version 6 gives the name "ETS6".
            return string.Format(sFORMAT_LOG_FILE_NAME_PREFIX, nEtsVersionMajor);
        }

        /// <summary>
        /// Returns the folder of the ETS log.
        /// </summary>
        public static string GetFolderOfEtsLog()
        {
            // Retrieving the user's local application data directory
            string sFolderLocalApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The version is asked for again here, not taken from an instance.
            int nEtsVersionMajor               = CSVersion.GetMajorEtsVersion();
            return CreateFolderOfEtsLog(sFolderLocalApplicationData, nEtsVersionMajor);
        }

        /// <summary>
        /// Creates the folder of the ETS log.
        /// </summary>
        public static string CreateFolderOfEtsLog(string _sFolderLocalApplicationData, int _nEtsVersionMajor)
        {
            // Stays empty when the input is unusable, so callers get an empty string instead of
            // null.
            string sFolderEtsLog = String.Empty;
            // A negative major version or an empty base folder gives an empty result. Nothing is
            // created on disk, despite the method name.
            if ((!string.IsNullOrEmpty(_sFolderLocalApplicationData)) && (_nEtsVersionMajor >= 0))
            {
                // Plain concatenation is used; the format string begins with a backslash, so the
                // base folder must not end with one.
                sFolderEtsLog = sFolderEtsLog
                                + _sFolderLocalApplicationData
                                + String.Format(sFORMAT_RELATIVE_FOLDER_ETS_LOG, _nEtsVersionMajor);
            }
            // The result can be the empty string; callers need to check for that before using it
            // as a path.
            return sFolderEtsLog;
        }
        #endregion
    }
}
