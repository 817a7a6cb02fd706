using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// CSProjectConfigParameters
    /// </summary>
    public class CSProjectConfigParameters : IProjectConfigParameters
    {
        #region Constants
        private const string sFILENAME_TEMPLATE_CONFIG_PROJECT = "ConfigProject.xml";

        private const string sSECTION_PARAMETERS_NAME = "Parameters";

        // Parameter: DateTimeOfLastCloudUpdate.
        private const string sPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_NAME = "DateTimeOfLastCloudUpdate";
        /// <summary>
        /// A default and minimum of 0 for the last cloud update timestamp means the project has
        /// never been updated.
        /// </summary>
        private const long dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_DEFAULT = 0;
        private const long dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MIN = 0;
        private const long dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MAX = long.MaxValue; // 64 bit

        // Parameter: KnxTransmissionSpeed.
        private const string sPARAM_KNX_TRANSMISSION_SPEED_NAME = "KnxTransmissionSpeed";
        /// <summary>
        /// The transmission speed defaults to 450 and is bounded to the range 10 to 100000.
        /// </summary>
        private const double dPARAM_KNX_TRANSMISSION_SPEED_VALUE_DEFAULT = 450;
        private const double dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MIN = 10;
        private const double dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MAX = 100000;
        #endregion

        #region Variables
        private ILogger m_log;

        /// <summary>
        /// The configuration.
        /// </summary>
        private CSConfig m_config;

        /// <summary>
        /// The DateTime of last cloud update.
        /// </summary>
        private CSParameterLong m_paramDateTimeOfLastCloudUpdate;

        /// <summary>
        /// The knx transmission speed.
        /// </summary>
        private CSParameterDouble m_paramKnxTransmissionSpeed;
        #endregion

        #region Events
        public event PropertyChangedEventHandler ParameterChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the DateTimeOfLastCloudUpdate.
        /// </summary>
        public CSParameterLong DateTimeOfLastCloudUpdate
        {
            get { return m_paramDateTimeOfLastCloudUpdate; }
            set { m_paramDateTimeOfLastCloudUpdate = value; }
        }

        /// <summary>
        /// Gets or sets the knx transmission speed.
        /// </summary>
        public CSParameterDouble KnxTransmissionSpeed
        {
            get { return m_paramKnxTransmissionSpeed; }
            set { m_paramKnxTransmissionSpeed = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CSProjectConfigParameters" /> class.
        /// </summary>
        /// <param name="_log">The log.</param>
        /// <param name="_projectConfiguration">The project configuration.</param>
        /// <param name="_sFolderPathConfigTemplates">The configuration templates' folder path.</param>
        public CSProjectConfigParameters(ILogger _log, XmlDocument _projectConfiguration, string _sFolderPathConfigTemplates)
        {
            // Unlike CSConfigParameters, this class accepts a null logger without checking it.
            this.m_log = _log;

            Init(_projectConfiguration, _sFolderPathConfigTemplates);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the specified project configuration.
        /// </summary>
        /// <param name="_projectConfiguration">The project configuration.</param>
        /// <param name="_sFolderPathProjectConfigTemplate">The project configuration template's folder path.</param>
        private void Init(XmlDocument _projectConfiguration, string _sFolderPathProjectConfigTemplate)
        {
            string sFilePathTemplate = Path.Combine(_sFolderPathProjectConfigTemplate, CSProjectConfigParameters.sFILENAME_TEMPLATE_CONFIG_PROJECT);

            this.m_config = new CSConfig(this.m_log, _projectConfiguration, sFilePathTemplate);

            InitParameters();
        }

        /// <summary>
        /// Initializes the specified configuration.
        /// </summary>
        /// <param name="_configuration">The configuration.</param>
        private void Init(XmlDocument _configuration)
        {
            this.m_config = new CSConfig(this.m_log);

            if (_configuration != null)
            {
                this.m_config.ReadFromXMLDocument(_configuration);
            }

            InitParameters();
        }
        /// <summary>
        /// Inits the parameter DateTimeOfLastCloudUpdate.
        /// </summary>
        private void InitParameterDateTimeOfLastCloudUpdate()
        {
            this.m_paramDateTimeOfLastCloudUpdate = this.m_config.GetParameterByName(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME, CSProjectConfigParameters.sPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_NAME) as CSParameterLong;

            if (this.m_paramDateTimeOfLastCloudUpdate == null)
            {
                this.m_paramDateTimeOfLastCloudUpdate = new CSParameterLong(CSProjectConfigParameters.sPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_NAME, false, false,
                    CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_DEFAULT, CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MIN, CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MAX);
            }

            // The handler is attached to whichever object ends up in the field, loaded or default.
            // A change to either one is therefore forwarded through ParameterChanged.
            m_paramDateTimeOfLastCloudUpdate.ParameterChanged += new PropertyChangedEventHandler(OnProjectConfigParameterChanged);
        }

        /// <summary>
        /// Initializes the parameter knx transmission speed.
        /// </summary>
        private void InitParameterKnxTransmissionSpeed()
        {
            this.m_paramKnxTransmissionSpeed = this.m_config.GetParameterByName(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME, CSProjectConfigParameters.sPARAM_KNX_TRANSMISSION_SPEED_NAME) as CSParameterDouble;

            if (this.m_paramKnxTransmissionSpeed == null)
            {
                this.m_paramKnxTransmissionSpeed = new CSParameterDouble(CSProjectConfigParameters.sPARAM_KNX_TRANSMISSION_SPEED_NAME, false, false,
                    CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_DEFAULT, CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MIN, CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MAX);
            }

            m_paramKnxTransmissionSpeed.ParameterChanged += new PropertyChangedEventHandler(OnProjectConfigParameterChanged);
        }

        /// <summary>
        /// Called when a project configuration parameter has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnProjectConfigParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(sender, e);
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="_parameter">The parameter.</param>
        /// <returns>True if the parameter has been successfully added, otherwise false.</returns>
        public bool AddParameter(CSParameterBase _parameter)
        {
            if (_parameter == null)
            {
                return false;
            }

            return AddParameterToParametersSection(this.m_config, _parameter);
        }

        /// <summary>
        /// Adds the parameter to parameters section.
        /// </summary>
        /// <param name="_config">The configuration.</param>
        /// <param name="_parameter">The parameter.</param>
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

            CSSection sectionParameters = _config.GetSectionByName(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME);
            if (sectionParameters == null)
            {
                sectionParameters = _config.CreateAndAddSection(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME);
            }

            return _config.AddParameterToSection(sectionParameters, _parameter);
        }

        /// <summary>
        /// Clears the configuration.
        /// </summary>
        public void ClearConfig()
        {
            this.m_config.Clear();
        }

        /// <summary>
        /// Copies the parameter values from configuration parameters.
        /// </summary>
        /// <param name="_configParameters">The configuration parameters.</param>
        public void CopyParameterValuesFromConfigParameters(IProjectConfigParameters _configParameters)
        {
            if (_configParameters == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_configParameters"));
            }

            // This assigns Value, not InitValue as the global class does, so the ParameterChanged
            // handlers attached during initialization may fire for each copied value.
            this.m_paramDateTimeOfLastCloudUpdate.Value = _configParameters.DateTimeOfLastCloudUpdate.Value;
            this.m_paramKnxTransmissionSpeed.Value = _configParameters.KnxTransmissionSpeed.Value;
        }

        /// <summary>
        /// Initializes the parameters.
        /// </summary>
        private void InitParameters()
        {
            // parameters with global scope
            InitParameterDateTimeOfLastCloudUpdate();
            InitParameterKnxTransmissionSpeed();
        }

        /// <summary>
        /// Creates the XML document from configuration.
        /// </summary>
        /// <returns>The XML document.</returns>
        public XmlDocument CreateXmlDocumentFromConfig()
        {
            // Both parameters use the default _fAddIfNotExists of true, so a config that lacks
            // them gains them here before RemoveUnused runs.
            SetConfigParameter(this.m_paramDateTimeOfLastCloudUpdate);
            SetConfigParameter(this.m_paramKnxTransmissionSpeed);

            this.m_config.RemoveUnused();

            return this.m_config.WriteToXMLDocument();
        }

        /// <summary>
        /// Sets the configuration parameter.
        /// </summary>
        /// <param name="_parameter">The parameter.</param>
        /// <param name="_fAddIfNotExists">True to add the parameter, if it does not exist, otherwise false.</param>
        /// <returns>True if the parameter has been successfully referenced, otherwise false.</returns>
        public bool SetConfigParameter(CSParameterBase _parameter, bool _fAddIfNotExists = true)
        {
            if (_parameter == null)
            {
                return false;
            }

            return SetConfigParameterInParametersSection(this.m_config, _parameter, _fAddIfNotExists);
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

            return _config.SetParameterInSectionByName(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME, _parameter, _fAddIfNotExists);
        }

        /// <summary>
        /// Generates the configuration template.
        /// </summary>
        public void GenerateConfigTemplate()
        {
            CSParameterLong paramDateTimeOfLastCloudUpdate = new CSParameterLong(CSProjectConfigParameters.sPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_NAME, false, false,
                    CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_DEFAULT, CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MIN, CSProjectConfigParameters.dPARAM_DATE_TIME_OF_LAST_CLOUD_UPDATE_VALUE_MAX);
            CSParameterDouble paramKnxTransmissionSpeed = new CSParameterDouble(CSProjectConfigParameters.sPARAM_KNX_TRANSMISSION_SPEED_NAME, false, false,
                    CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_DEFAULT, CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MIN, CSProjectConfigParameters.dPARAM_KNX_TRANSMISSION_SPEED_VALUE_MAX);

            List<CSParameterBase> lstParameters = new List<CSParameterBase>();
            lstParameters.Add(paramDateTimeOfLastCloudUpdate);
            lstParameters.Add(paramKnxTransmissionSpeed);

            CSSection sectionParameters = new CSSection(CSProjectConfigParameters.sSECTION_PARAMETERS_NAME, lstParameters);

            // The template section holds fresh default objects. The m_param* fields keep
            // referencing their earlier instances and get no change handlers from this call.
            this.m_config.AddSection(sectionParameters);
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The null-conditional invoke makes raising the event a no-op when there are no
            // subscribers.
            ParameterChanged?.Invoke(sender, e);
        }
        #endregion
    }
}
