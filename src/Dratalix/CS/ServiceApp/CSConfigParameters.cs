using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// CSConfigParameters
    /// </summary>
    public class CSConfigParameters : IConfigParameters
    {
        #region Constants
        /// <summary>
        /// Template file names are combined with the caller's folder path. CSConfig receives the
        /// resulting path together with the XmlDocument.
        /// </summary>
        private const string sFILENAME_TEMPLATE_CONFIG = "Config.xml";

        private const string sFILENAME_TEMPLATE_CONFIG_USER = "ConfigUser.xml";

        /// <summary>
        /// This is the section name that every global parameter is looked up in and written to.
        /// </summary>
        public const string sSECTION_PARAMETERS_NAME = "Parameters";

        // Parameter: Tolerant device download.
        private const string sPARAM_TOLERANT_DEVICE_DOWNLOAD_NAME = "TolerantDeviceDownload";


        // Parameter: Cloud update URL
        private const string sPARAM_CLOUD_UPDATE_URL_NAME = "CloudUpdateUrl";
        /// <summary>
        /// The URL and proxy host length ranges run from 0 to 255, so an empty string is allowed.
        /// </summary>
        private const int dPARAM_CLOUD_UPDATE_URL_LENGTH_MIN = 0;
        private const int dPARAM_CLOUD_UPDATE_URL_LENGTH_MAX = 255;

        // Parameter: UseProxy
        private const string sPARAM_USE_PROXY_NAME = "UseProxy";

        // Parameter: Proxy host
        private const string sPARAM_PROXY_HOST_NAME = "ProxyUrl";
        private const int dPARAM_PROXY_HOST_LENGTH_MIN = 0;
        private const int dPARAM_PROXY_HOST_LENGTH_MAX = 255;

        // Parameter: Proxy port
        private const string sPARAM_PROXY_PORT_NAME = "ProxyPort";
        /// <summary>
        /// The proxy port range 1 to 65535 covers the valid TCP port numbers. A stored value of 0
        /// falls outside this range.
        /// </summary>
        private const long dPARAM_PROXY_PORT_VALUE_MIN = 1;
        private const long dPARAM_PROXY_PORT_VALUE_MAX = 65535;
        #endregion

        #region Variables
        private readonly ILogger m_log;

        /// <summary>
        /// The config.
        /// </summary>
        private CSConfig m_Config;
        /// <summary>
        /// The user config.
        /// </summary>
        private CSConfig m_UserConfig;

        /// <summary>
        /// The tolerant device download
        /// </summary>
        private CSParameterBool m_paramTolerantDeviceDownload;

        /// <summary>
        /// The cloud update URL.
        /// </summary>
        private CSParameterString m_paramCloudUpdateUrl;

        /// <summary>
        /// The UseProxy.
        /// </summary>
        private CSParameterBool m_paramUseProxy;

        /// <summary>
        /// The proxy host.
        /// </summary>
        private CSParameterString m_paramProxyHost;

        /// <summary>
        /// The proxy port.
        /// </summary>
        private CSParameterLong m_paramProxyPort;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets TolerantDeviceDownload.
        /// </summary>
        public CSParameterBool TolerantDeviceDownload
        {
            get { return m_paramTolerantDeviceDownload; }
            set { m_paramTolerantDeviceDownload = value; }
        }

        /// <summary>
        /// Gets or sets the cloud update URL.
        /// </summary>
        public CSParameterString CloudUpdateUrl
        {
            get { return m_paramCloudUpdateUrl; }
            set { m_paramCloudUpdateUrl = value; }
        }

        /// <summary>
        /// Gets or sets UseProxy.
        /// </summary>
        public CSParameterBool UseProxy
        {
            get { return m_paramUseProxy; }
            set { m_paramUseProxy = value; }
        }

        /// <summary>
        /// Gets or sets the proxy host.
        /// </summary>
        public CSParameterString ProxyHost
        {
            get { return m_paramProxyHost; }
            set { m_paramProxyHost = value; }
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        public CSParameterLong ProxyPort
        {
            get { return m_paramProxyPort; }
            set { m_paramProxyPort = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CSConfigParameters"/> class.
        /// </summary>
        /// <param name="_log">The log.</param>
        /// <param name="_configuration">The configuration.</param>
        /// <param name="_userConfiguration">The user configuration.</param>
        /// <param name="_sFolderPathConfigTemplates">The configuration templates' folder path.</param>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public CSConfigParameters(
            ILogger _log,
            XmlDocument _configuration,
            XmlDocument _userConfiguration,
            string _sFolderPathConfigTemplates,
            IConfigParametersDefaults _configParametersDefaults
            )
        {
            // Only the logger is null-checked here. The documents, folder path and defaults are
            // passed straight on.
            if (_log == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log"));
            }

            this.m_log = _log;

            Init(_configuration, _userConfiguration, _sFolderPathConfigTemplates, _configParametersDefaults);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSConfigParameters"/> class.
        /// </summary>
        /// <param name="_configParameters">The configuration parameters.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public CSConfigParameters(CSConfigParameters _configParameters)
        {
            if (_configParameters == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_configParameters"));
            }

            this.m_Config = CSConfig.Copy(_configParameters.m_Config);
            // Passing null defaults means any parameter missing from the copied config gets the
            // hard-coded fallback, and the copied values then replace it.
            InitConfigParameters(null);

            this.m_UserConfig = CSConfig.Copy(_configParameters.m_UserConfig);
            InitUserConfigParameters(null);

            CopyParameterValuesFromConfigParameters(_configParameters);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inits the specified configuration.
        /// </summary>
        /// <param name="_configuration">The configuration.</param>
        /// <param name="_userConfiguration">The user configuration.</param>
        /// <param name="_sFolderPathConfigTemplates">The configuration templates' folder path.</param>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void Init(
            XmlDocument _configuration,
            XmlDocument _userConfiguration,
            string _sFolderPathConfigTemplates,
            IConfigParametersDefaults _configParametersDefaults)
        {
            // The global config is built before the user config, but the two do not depend on each
            // other.
            InitConfig(_configuration, _sFolderPathConfigTemplates, _configParametersDefaults);
            InitUserConfig(_userConfiguration, _sFolderPathConfigTemplates, _configParametersDefaults);
        }

        /// <summary>
        /// Initializes the configuration.
        /// </summary>
        /// <param name="_configuration">The configuration.</param>
        /// <param name="_sFolderPathConfigTemplate">The configuration template's folder path.</param>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitConfig(XmlDocument _configuration, string _sFolderPathConfigTemplate, IConfigParametersDefaults _configParametersDefaults)
        {
            string sFilePathTemplate = Path.Combine(_sFolderPathConfigTemplate, CSConfigParameters.sFILENAME_TEMPLATE_CONFIG);

            this.m_Config = new CSConfig(this.m_log, _configuration, sFilePathTemplate);

            InitConfigParameters(_configParametersDefaults);
        }

        /// <summary>
        /// Initializes the user configuration.
        /// </summary>
        /// <param name="_userConfiguration">The user configuration.</param>
        /// <param name="_sFolderPathUserConfigTemplate">The user configuration template's folder path.</param>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitUserConfig(XmlDocument _userConfiguration, string _sFolderPathUserConfigTemplate, IConfigParametersDefaults _configParametersDefaults)
        {
            string sFilePathTemplate = Path.Combine(_sFolderPathUserConfigTemplate, CSConfigParameters.sFILENAME_TEMPLATE_CONFIG_USER);

            this.m_UserConfig = new CSConfig(this.m_log, _userConfiguration, sFilePathTemplate);

            InitUserConfigParameters(_configParametersDefaults);
        }

        /// <summary>
        /// Initializes the parameter TolerantDeviceDownload.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameterTolerantDeviceDownload(IConfigParametersDefaults _configParametersDefaults)
        {
            // If the parameter is found in the loaded config, that existing object is reused, so
            // later value changes act on the config's own instance. Only a missing parameter, or
            // one of a different type, falls back to a new default object.
            this.m_paramTolerantDeviceDownload = this.m_Config.GetParameterByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, CSConfigParameters.sPARAM_TOLERANT_DEVICE_DOWNLOAD_NAME) as CSParameterBool;

            if (this.m_paramTolerantDeviceDownload == null)
            {
                // The fallback order is an explicit default from _configParametersDefaults when it
                // is given, otherwise the literal here. The same pattern repeats for each
                // parameter below.
                bool fDefaultTolerantDeviceDownload = true;
                if (_configParametersDefaults != null)
                {
                    fDefaultTolerantDeviceDownload = _configParametersDefaults.TolerantDeviceDownload;
                }

                // This new parameter is not added to m_Config yet. CreateXmlDocumentFromConfig
                // calls SetConfigParameter with false for this one, so it is written only if the
                // config already holds it.
                this.m_paramTolerantDeviceDownload = new CSParameterBool(CSConfigParameters.sPARAM_TOLERANT_DEVICE_DOWNLOAD_NAME, false, false, fDefaultTolerantDeviceDownload);
            }
        }

        /// <summary>
        /// Initializes the parameter cloud URL.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameterCloudUpdateUrl(IConfigParametersDefaults _configParametersDefaults)
        {
            this.m_paramCloudUpdateUrl = this.m_Config.GetParameterByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, CSConfigParameters.sPARAM_CLOUD_UPDATE_URL_NAME) as CSParameterString;

            if (this.m_paramCloudUpdateUrl == null)
            {
                string sDefaultCloudUpdateUrl = "https://www.updates.example/dataserv/Update";
                if (_configParametersDefaults != null)
                {
                    sDefaultCloudUpdateUrl = _configParametersDefaults.CloudUpdateUrl;
                }

                this.m_paramCloudUpdateUrl = new CSParameterString(CSConfigParameters.sPARAM_CLOUD_UPDATE_URL_NAME, false, false,
                    sDefaultCloudUpdateUrl, CSConfigParameters.dPARAM_CLOUD_UPDATE_URL_LENGTH_MIN, CSConfigParameters.dPARAM_CLOUD_UPDATE_URL_LENGTH_MAX);
            }
        }

        /// <summary>
        /// Initializes the parameter use proxy.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameterUseProxy(IConfigParametersDefaults _configParametersDefaults)
        {
            this.m_paramUseProxy = this.m_Config.GetParameterByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, CSConfigParameters.sPARAM_USE_PROXY_NAME) as CSParameterBool;

            if (this.m_paramUseProxy == null)
            {
                bool fDefaultUseProxy = false;
                if (_configParametersDefaults != null)
                {
                    fDefaultUseProxy = _configParametersDefaults.UseProxy;
                }

                // Unlike TolerantDeviceDownload and CloudUpdateUrl, the proxy parameters pass true
                // as the third constructor argument.
                this.m_paramUseProxy = new CSParameterBool(CSConfigParameters.sPARAM_USE_PROXY_NAME,
                    false, true, fDefaultUseProxy);
            }
        }

        /// <summary>
        /// Initializes the parameter proxy host.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameterProxyHost(IConfigParametersDefaults _configParametersDefaults)
        {
            this.m_paramProxyHost = this.m_Config.GetParameterByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, CSConfigParameters.sPARAM_PROXY_HOST_NAME) as CSParameterString;

            if (this.m_paramProxyHost == null)
            {
                string sDefaultProxyHost = "";
                if (_configParametersDefaults != null)
                {
                    sDefaultProxyHost = _configParametersDefaults.ProxyHost;
                }

                this.m_paramProxyHost = new CSParameterString(CSConfigParameters.sPARAM_PROXY_HOST_NAME, false, true,
                    sDefaultProxyHost, CSConfigParameters.dPARAM_PROXY_HOST_LENGTH_MIN, CSConfigParameters.dPARAM_PROXY_HOST_LENGTH_MAX);
            }
        }

        /// <summary>
        /// Initializes the parameter proxy port.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameterProxyPort(IConfigParametersDefaults _configParametersDefaults)
        {
            this.m_paramProxyPort = this.m_Config.GetParameterByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, CSConfigParameters.sPARAM_PROXY_PORT_NAME) as CSParameterLong;

            if (this.m_paramProxyPort == null)
            {
                // The fallback port 80 lies within the 1 to 65535 range below.
                long nDefaultProxyPort = 80;
                if (_configParametersDefaults != null)
                {
                    nDefaultProxyPort = _configParametersDefaults.ProxyPort;
                }

                this.m_paramProxyPort = new CSParameterLong(CSConfigParameters.sPARAM_PROXY_PORT_NAME, false, true,
                    nDefaultProxyPort, CSConfigParameters.dPARAM_PROXY_PORT_VALUE_MIN, CSConfigParameters.dPARAM_PROXY_PORT_VALUE_MAX);
            }
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="_parameter">The new parameter.</param>
        /// <param name="_eConfigType">The configuration type.</param>
        /// <returns>True if the parameter has been successfully added, otherwise false.</returns>
        public bool AddParameter(CSParameterBase _parameter, EnumConfigType _eConfigType = EnumConfigType.Global)
        {
            if (_parameter == null)
            {
                return false;
            }

            bool fRet = false;
            // Any config type other than User or Global leaves fRet false, and nothing is added.
            switch (_eConfigType)
            {
                case EnumConfigType.User:
                    {
                        fRet = AddParameterToParametersSection(this.m_UserConfig, _parameter);
                    } break;

                case EnumConfigType.Global:
                    {
                        fRet = AddParameterToParametersSection(this.m_Config, _parameter);
                    } break;
            }

            return fRet;
        }

        /// <summary>
        /// Adds the parameter to parameters section.
        /// </summary>
        /// <param name="_config">The configuration.</param>
        /// <param name="_parameter">The new parameter.</param>
        /// <returns>True if the parameter has been successfully added, otherwise false.</returns>
        private bool AddParameterToParametersSection(CSConfig _config, CSParameterBase _parameter)
        {
            if (_config == null)
            {
                return false;
            }

            if (_parameter == null)
            {
                return false;
            }

            CSSection sectionParameters = _config.GetSectionByName(CSConfigParameters.sSECTION_PARAMETERS_NAME);
            if (sectionParameters == null)
            {
                // A missing Parameters section is created on demand, so adding a parameter never
                // fails just because the section is missing.
                sectionParameters = _config.CreateAndAddSection(CSConfigParameters.sSECTION_PARAMETERS_NAME);
            }

            return _config.AddParameterToSection(sectionParameters, _parameter);
        }

        /// <summary>
        /// Clears the configuration.
        /// </summary>
        /// <param name="_eConfigType">The configuration type.</param>
        public void ClearConfig(EnumConfigType _eConfigType)
        {
            // Clear empties only the CSConfig. The m_param* fields still reference their objects
            // until something initializes them again.
            switch (_eConfigType)
            {
                case EnumConfigType.User:
                    {
                        this.m_UserConfig.Clear();
                    }
                    break;

                case EnumConfigType.Global:
                    {
                        this.m_Config.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the parameter values from configuration parameters.
        /// </summary>
        /// <param name="_configParameters">The configuration parameters.</param>
        public void CopyParameterValuesFromConfigParameters(IConfigParameters _configParameters)
        {
            if (_configParameters == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_configParameters"));
            }

            // The code writes InitValue, not Value. TolerantDeviceDownload takes part even though
            // GenerateConfigTemplate leaves it out.
            this.m_paramTolerantDeviceDownload.InitValue = _configParameters.TolerantDeviceDownload.Value;
            // string.Copy throws ArgumentNullException if the source URL or host value is null.
            this.m_paramCloudUpdateUrl.InitValue = string.Copy(_configParameters.CloudUpdateUrl.Value);
            this.m_paramUseProxy.InitValue = _configParameters.UseProxy.Value;
            this.m_paramProxyHost.InitValue = string.Copy(_configParameters.ProxyHost.Value);
            this.m_paramProxyPort.InitValue = _configParameters.ProxyPort.Value;
        }

        /// <summary>
        /// Initializes the parameters.
        /// </summary>
        /// <param name="_eConfigType">The configuration type.</param>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitParameters(EnumConfigType _eConfigType, IConfigParametersDefaults _configParametersDefaults)
        {
            switch (_eConfigType)
            {
                case EnumConfigType.User:
                {
                    InitUserConfigParameters(_configParametersDefaults);
                }
                break;

                case EnumConfigType.Global:
                {
                    InitConfigParameters(_configParametersDefaults);
                }
                break;
            }
        }

        /// <summary>
        /// Inits the configuration parameters.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitConfigParameters(IConfigParametersDefaults _configParametersDefaults)
        {
            // parameters with global scope
            InitParameterTolerantDeviceDownload(_configParametersDefaults);
            InitParameterCloudUpdateUrl(_configParametersDefaults);
            InitParameterUseProxy(_configParametersDefaults);
            InitParameterProxyHost(_configParametersDefaults);
            InitParameterProxyPort(_configParametersDefaults);
        }

        /// <summary>
        /// Initializes the user configuration parameters.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        private void InitUserConfigParameters(IConfigParametersDefaults _configParametersDefaults)
        {
        }

        /// <summary>
        /// Creates the XML document from configuration.
        /// </summary>
        /// <param name="_eConfigType">The configuration type.</param>
        /// <returns>The XML document.</returns>
        public XmlDocument CreateXmlDocumentFromConfig(EnumConfigType _eConfigType)
        {
            XmlDocument xmlDocument = new XmlDocument();

            switch (_eConfigType)
            {
                case EnumConfigType.User:
                    {
                        xmlDocument = this.m_UserConfig.WriteToXMLDocument();
                    } break;

                case EnumConfigType.Global:
                    {
                        // TolerantDeviceDownload is only updated if it already exists in the
                        // config, not added. The other parameters are added when missing.
                        SetConfigParameter(this.m_paramTolerantDeviceDownload, false);
                        SetConfigParameter(this.m_paramCloudUpdateUrl, true);
                        SetConfigParameter(this.m_paramUseProxy, true);
                        SetConfigParameter(this.m_paramProxyHost, true);
                        SetConfigParameter(this.m_paramProxyPort, true);

                        // RemoveUnused runs after the Set calls, so the parameters that were just
                        // referenced survive the cleanup.
                        this.m_Config.RemoveUnused();

                        xmlDocument = this.m_Config.WriteToXMLDocument();
                    } break;
            }

            return xmlDocument;
        }

        /// <summary>
        /// Sets the configuration parameter.
        /// </summary>
        /// <param name="_parameter">The parameter.</param>
        /// <param name="_fAddIfNotExists">True to add the parameter, if it does not exist, otherwise false.</param>
        /// <param name="_eConfigType">The configuration type.</param>
        /// <returns>True if the parameter has been successfully referenced, otherwise false.</returns>
        public bool SetConfigParameter(CSParameterBase _parameter, bool _fAddIfNotExists = true, EnumConfigType _eConfigType = EnumConfigType.Global)
        {
            if (_parameter == null)
            {
                return false;
            }

            bool fRet = false;
            switch (_eConfigType)
            {
                case EnumConfigType.User:
                    {
                        fRet = SetConfigParameterInParametersSection(this.m_UserConfig, _parameter, _fAddIfNotExists);
                    }
                    break;

                case EnumConfigType.Global:
                    {
                        fRet = SetConfigParameterInParametersSection(this.m_Config, _parameter, _fAddIfNotExists);
                    }
                    break;
            }

            return fRet;
        }

        /// <summary>
        /// Sets the configuration parameter in parameters section.
        /// </summary>
        /// <param name="_config">The configuration.</param>
        /// <param name="_parameter">The parameter.</param>
        /// <param name="_fAddIfNotExists">True to add the parameter, if it does not exist, otherwise false.</param>
        /// <returns>True if the parameter has been successfully referenced, otherwise false.</returns>
        private bool SetConfigParameterInParametersSection(CSConfig _config, CSParameterBase _parameter, bool _fAddIfNotExists)
        {
            if (_config == null)
            {
                return false;
            }

            if (_parameter == null)
            {
                return false;
            }

            return _config.SetParameterInSectionByName(CSConfigParameters.sSECTION_PARAMETERS_NAME, _parameter, _fAddIfNotExists);
        }

        /// <summary>
        /// Generates the configuration template.
        /// </summary>
        /// <param name="_configParametersDefaults">The configuration parameters defaults.</param>
        public void GenerateConfigTemplate(IConfigParametersDefaults _configParametersDefaults)
        {
            // _configParametersDefaults is dereferenced without a null check here, unlike in the
            // Init* methods.
            CSParameterString paramCloudUpdateUrl = new CSParameterString(CSConfigParameters.sPARAM_CLOUD_UPDATE_URL_NAME, false, false,
                    _configParametersDefaults.CloudUpdateUrl, CSConfigParameters.dPARAM_CLOUD_UPDATE_URL_LENGTH_MIN, CSConfigParameters.dPARAM_CLOUD_UPDATE_URL_LENGTH_MAX);
            CSParameterBool paramUseProxy = new CSParameterBool(CSConfigParameters.sPARAM_USE_PROXY_NAME, false, true, _configParametersDefaults.UseProxy);
            CSParameterString paramProxyHost = new CSParameterString(CSConfigParameters.sPARAM_PROXY_HOST_NAME, false, true,
                    _configParametersDefaults.ProxyHost, CSConfigParameters.dPARAM_PROXY_HOST_LENGTH_MIN, CSConfigParameters.dPARAM_PROXY_HOST_LENGTH_MAX);
            CSParameterLong paramProxyPort = new CSParameterLong(CSConfigParameters.sPARAM_PROXY_PORT_NAME, false, true,
                    _configParametersDefaults.ProxyPort, CSConfigParameters.dPARAM_PROXY_PORT_VALUE_MIN, CSConfigParameters.dPARAM_PROXY_PORT_VALUE_MAX);

            List<CSParameterBase> lstParameters = new List<CSParameterBase>();

            lstParameters.Add(paramCloudUpdateUrl);
            lstParameters.Add(paramUseProxy);
            lstParameters.Add(paramProxyHost);
            lstParameters.Add(paramProxyPort);

            CSSection sectionParameters = new CSSection(CSConfigParameters.sSECTION_PARAMETERS_NAME, lstParameters);

            // The template omits TolerantDeviceDownload. It also adds a new Parameters section and
            // does not reuse an existing one.
            this.m_Config.AddSection(sectionParameters);
        }
        #endregion
    }
}
