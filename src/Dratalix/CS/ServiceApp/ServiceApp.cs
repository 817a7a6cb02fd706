/*
 * Hosts a service add-in inside ETS and wires together its logging, configuration, update and
 * device components. The host calls Initialize first, which sets up the logger, the SDK version
 * check, the project handle, global and user configuration parameters, the ETS info and the
 * project configuration read from the project. GetAddInUI builds the update and device managers
 * and the UI on first use, from the fields Initialize filled. Project configuration changes are
 * written back to the project through a ParameterChanged subscription. OnPanelClosing lets the
 * user veto closing while a worker is busy, and Dispose releases the UI and both managers.
 */
using Dratalix.CS.Base.Pattern;
using Dratalix.CS.KnxEtsAppLibrary;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Data.Persister;
using Dratalix.CS.ServiceApp.Manufacturer;
using Dratalix.CS.ServiceApp.Properties;
using Knx.Ets.Common.Types;
using System;
using System.AddIn;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using MessageBoxButton = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxButton;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;
using MessageBoxResult = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxResult;

namespace Dratalix.CS.ServiceApp
{
    [AddIn("Zenvidex Service App", Version = "1.2.3.1523", Publisher = "Zenvidex")]
    public class ServiceApp : DisposableBase, global::Knx.Ets.Sdk.AddIns.AddInViews.IEts5ClosableAddin
    {
        #region Propert[y/ies]

        #region Public

        /// <summary>
        /// Builds a UriBuilder from the assembly's CodeBase, which is a URI string rather than a
        /// plain path. It unescapes the resulting path, so that %20 becomes a space, and returns
        /// the containing directory. Initialize and ShowConfigurationDialog pass this value as the
        /// folder for configuration templates, and it is also handed to the project configuration
        /// parameters.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder u_uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(u_uriBuilder.Path));
            }
        }

        /// <summary>
        /// Fixed identifier passed to every persister, data manager and ETS info created in this
        /// class. It is also appended to the logger's plugin name.
        /// </summary>
        public string AppId
        {
            get { return "M021B-A028A"; }
        }

        #endregion

        #region XML

        /// <summary>
        /// Returns null until m_configParameters is set by Initialize or ShowConfigurationDialog.
        /// Each get creates a new XmlDocument from the global configuration.
        /// </summary>
        public XmlDocument Configuration
        {
            get { return m_configParameters?.CreateXmlDocumentFromConfig(EnumConfigType.Global); }
        }

        /// <summary>
        /// Same as Configuration, but built from the user-scope configuration.
        /// </summary>
        public XmlDocument UserConfiguration
        {
            get { return m_configParameters?.CreateXmlDocumentFromConfig(EnumConfigType.User); }
        }

        #endregion

        #endregion

        #region ETS - Methode[n]

        #region Public

        /// <summary>
        /// Returns the same display name that the AddIn attribute declares. It is used only to
        /// format message box captions and hint texts.
        /// </summary>
        private static string GetAppName()
        {
            return "Zenvidex Service App";
        }

        #endregion

        #region Private

        /// <summary>
        /// Runs only after m_log exists, because a mismatch is logged with the full expected and
        /// actual versions. A mismatch shows an information box and does not stop initialization;
        /// Initialize continues either way.
        /// </summary>
        private void CheckEtsSdkVersion()
        {
            if (!CSVersion.CheckEtsSdkVersion(out Version u_etsVersionExpected, out Version u_etsVersionActual))
            {
                m_log.Report("Version conflict. [Expected ETS version={0}; Actual ETS version={1}]", u_etsVersionExpected.ToString(), u_etsVersionActual.ToString());

                // Only Major.Minor.Build go into the user-facing text, so two versions differing
                // only in revision would print identically.
                string s_etsVersionExpected = string.Format(Properties.Resources.sFormat_Version_ETS, u_etsVersionExpected.Major, u_etsVersionExpected.Minor, u_etsVersionExpected.Build);
                string s_etsVersionActual = string.Format(Properties.Resources.sFormat_Version_ETS, u_etsVersionActual.Major, u_etsVersionActual.Minor, u_etsVersionActual.Build);
                string s_caption = string.Format(Properties.Resources.sCaptionInfo, GetAppName());
                // The third argument is the product name taken from the assembly's file version
                // info.
                EtsMessageBox.Show(string.Format(Resources.sHintEtsVersionConflict, GetAppName(), s_etsVersionExpected, s_etsVersionActual), s_caption, FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #endregion

        #endregion

        #region Sidebar - Methode[n]

        #region Public

        /// <summary>
        /// No sidebar properties panel is offered; null is returned for any selection.
        /// </summary>
        public FrameworkElement GetSidebarProperties(System.Collections.Generic.IEnumerable<object> selectedObjects)
        {
            return null;
        }

        #endregion

        #endregion

        #region Constructor - Destructor - Method[s]

        #region Protected

        /// <summary>
        /// Releases managed fields only when called with true, and returns at once if already
        /// disposed, so repeated calls do nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "call me when real exception types are known.")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "dispose this ressource in overriden 'Dispose()'.")]
        protected override void Dispose(bool _fDisposing)
        {
            if (Disposed)
            {
                return;
            }

            if (_fDisposing)
            {
                // The UI was constructed with both managers, so it is disposed before them. Each
                // field is set to null after disposal so a later pass skips it.
                if (m_serviceAppUI != null)
                {
                    m_serviceAppUI.Dispose();
                    m_serviceAppUI = null;
                }

                // Managed ressources only!
                if (m_cloudUpdateManager != null)
                {
                    m_cloudUpdateManager.Dispose();
                    m_cloudUpdateManager = null;
                }
                if (m_deviceManager != null)
                {
                    m_deviceManager.Dispose();
                    m_deviceManager = null;
                }
            }

            // The base class is called last, after this class has released the fields it owns.
            base.Dispose(_fDisposing);
        }

        #endregion

        #endregion

        #region IEts4AddIn Member[s]

        #region Methode[n]

        #region Public

        /// <summary>
        /// Called on selection changed.
        /// There are no explicit external dependencies for this method implementation.
        /// </summary>
        public void Ets4SelectionChanged(System.Collections.Generic.IEnumerable<global::Knx.Ets.Sdk.DomObject> selectedObjects)
        {
        }

        /// <summary>
        /// This method is called when the EtsApp is about to display its GUI and needs to load all relevant values before.
        /// There are no explicit external dependencies for this method implementation.
        /// </summary>
        public FrameworkElement GetAddInUI()
        {
            // Lazily builds the component chain on the first call and returns the same UI on later
            // calls. The order is fixed because each object takes the previous one: persister,
            // data manager, update container data, update data manager, file manager, then cloud
            // and device managers. Initialize must have run, since m_log, m_project, m_etsInfo,
            // m_projectConfigParameters and m_manufacturerSettings come from it.
            if (m_serviceAppUI == null)
            {
                IDataPersister dataPersister = new CSAddinDataPersister(m_log, m_project, AppId);
                IDataManager dataManager = new CSAddinDataManager(m_log, m_project, AppId, dataPersister);
                // Uses the container data already stored through the data manager, or a new empty
                // one if none could be read.
                IUpdateContainerData updateContainerData = CreateOrReadUpdateContainerData(dataManager);
                IUpdateDataManager updateDataManager = new CSUpdateDataManager(m_log, m_etsInfo, m_project, dataManager, updateContainerData);
                IUpdateFileManager updateFileManager = new CSUpdateFileManager(m_log, m_etsInfo, m_project, updateDataManager);
                m_cloudUpdateManager = new CSCloudUpdateManager(m_log, m_etsInfo, m_projectConfigParameters, updateFileManager);
                // The device manager receives null as its last constructor argument.
                m_deviceManager = new CSDeviceManager(m_log, m_project, updateDataManager, null);
                m_serviceAppUI = new ServiceAppUI(m_log, m_etsInfo, m_manufacturerSettings, m_project, m_projectConfigParameters, m_deviceManager, updateDataManager, updateFileManager, m_cloudUpdateManager);
            }

            return m_serviceAppUI;
        }

        #endregion

        #endregion

        #endregion

        #region IEts4AddInV2 Member[s]

        #region Methode[n]

        #region Public

        /// <summary>
        /// Initialize the Add-In.
        /// </summary>
        /// <param name="initializationContext">
        /// Context in which the add-in is initialized.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "We don't care if the EtsInfo is null, just forward it down.")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "We don't care if the EtsInfo is null, just forward it down.")]
        public void Initialize(global::Knx.Ets.Sdk.AddIns.AddInViews.IInitializationContext initializationContext)
        {
            // The order matters here. The logger must exist before CheckEtsSdkVersion, which logs.
            // m_project must be set before ReadProjectConfiguration. The synchronizer is
            // initialized with the ETS info that ShowConfigurationDialog later relies on.
            m_manufacturerSettings = new ManufacturerSettings();

            m_log = CreateLogger();
            CheckEtsSdkVersion();

            // Adapts the SDK's initialization context to the DranoTra interface; the project and
            // both configuration documents are taken from this adapter.
            DranoTra.Ets.Sdk.AddIns.AddInViews.IInitializationContext u_initializationContextMapping = new DranoTra.Ets.Sdk.AddIns.AddInViews.InitializationContextAdapter(initializationContext);
            m_project = u_initializationContextMapping.Project;

            var u_configParametersDefaults = new CSConfigParametersDefaultsOem();
            // Global and user configuration come from the context, with the assembly directory as
            // the template folder and the OEM defaults as fallback.
            m_configParameters = CreateConfigParametersFromInitializationContext(u_initializationContextMapping, AssemblyDirectory, u_configParametersDefaults);

            m_etsInfo = new CSEtsInfo(m_log, u_initializationContextMapping, AppId, m_configParameters);
            // Initializes the shared synchronizer singleton. ShowConfigurationDialog synchronizes
            // only when IsInitialized is set.
            CSSynchronizerForConfigParameters.Instance.Init(m_etsInfo);

            // xmlDocument holds whatever ReadXmlDocument returns through its out parameter for the
            // project configuration key.
            XmlDocument u_projectConfigurationXml = ReadProjectConfiguration();
            m_projectConfigParameters = new CSProjectConfigParameters(m_log, u_projectConfigurationXml, AssemblyDirectory);
            // The handler is attached after construction, so only later parameter changes trigger
            // a write to the project.
            m_projectConfigParameters.ParameterChanged += OnProjectConfigParameterChanged;
        }

        #endregion

        #region Private

        /// <summary>
        /// Creates a new logger on each call, named by CreatePluginName.
        /// </summary>
        private ILogger CreateLogger()
        {
            return new CSLoggerEts(CreatePluginName(AppId));
        }

        /// <summary>
        /// Appends the delimiter and app id to the assembly's FileDescription. For a description of
        /// "Service App" this yields "Service App_M021B-A028A"; with a null or empty id, the
        /// description is returned alone.
        /// </summary>
        private string CreatePluginName(string _sAppId)
        {
            string s_pluginName = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileDescription;
            if (!string.IsNullOrEmpty(_sAppId))
            {
                s_pluginName += sDELIMETER_PLUGIN_NAME + _sAppId;
            }
            return s_pluginName;
        }

        /// <summary>
        /// Wraps the context's global and user XML together with the template folder and defaults
        /// into one config object, logging through m_log.
        /// </summary>
        private IConfigParameters CreateConfigParametersFromInitializationContext(DranoTra.Ets.Sdk.AddIns.AddInViews.IInitializationContext _initializationContext, string _sFolderPathConfigTemplates, IConfigParametersDefaults _configParametersDefaults)
        {
            return new CSConfigParameters(m_log, _initializationContext.Configuration, _initializationContext.UserConfiguration, _sFolderPathConfigTemplates, _configParametersDefaults);
        }

        #endregion

        #endregion

        #endregion

        #region IEtsClosableAddin Member[s]

        #region Methode[n]

        #region Public

        /// <summary>
        /// This method is called when the end knxAddin button of the ribbon menu is clicked.
        /// There are no explicit external dependencies for this method implementation.
        /// </summary>
        public void ToolbarItemClick(string itemIdentifier)
        {
        }

        #endregion

        #endregion

        #region Event-Handler[s]

        /// <summary>
        /// Every parameter change rewrites the whole project configuration; the property name in
        /// the event args is not checked.
        /// </summary>
        private void OnProjectConfigParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            WriteProjectConfiguration();
        }

        #endregion

        #endregion

        #region IAddIn Member[s]

        #region Sidebar - Methode[n]

        #region Public

        public FrameworkElement GetSidebarControl(System.Collections.Generic.IEnumerable<object> selectedObjects)
        {
            return null;
        }

        #endregion

        #endregion

        #endregion

        #region IEtsClosableAddin Member[s]

        #region Methode[n]

        #region Public

        /// <summary>
        /// Is triggered when the window to close all opened plugins and the ETS itself is triggered. Description of {Knx.Ets.Sdk.AddIns.AddInViews.IEts5ClosableAddin.OnPanelClosing()}.
        /// </summary>
        /// <returns>'True', if close is okay, else 'False'.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Can be removed when real exception are handled.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "call me if really exception types are known.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public bool OnPanelClosing()
        {
            // Closing is allowed by default. When the UI was never built, no question is asked and
            // no worker is touched.
            bool result = true;
            if (m_serviceAppUI != null)
            {
                if (IsAnyWorkerBusy())
                {
                    string s_caption = string.Format(Resources.sCaptionCloseApp, GetAppName());
                    // Hint and question are joined with a space. Any answer other than Yes counts
                    // as a refusal.
                    if (MessageBoxResult.Yes != EtsMessageBox.Show(Resources.sHintDeviceAccessMBCloseApp + " " + Resources.sQuestionCloseApp,
                                                                    s_caption, FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        result = false;
                    }
                }
                if (result)
                {
                    // Workers are cancelled only when closing proceeds.
                    DoCancelWorkerIfIsBusy();
                }

                // check if configuration is changed in ETS-configuration dialog and update local configuration
                if (m_etsInfo != null && m_etsInfo.ConfigParameters != null)
                {
                    // Runs whether or not closing was refused, picking up configuration the ETS
                    // info holds after edits in the ETS configuration dialog.
                    m_configParameters = m_etsInfo.ConfigParameters;
                }
            }
            // The log entry records whether the app closed or whether the user cancelled closing.
            if (result) {
                m_log.Report("App closed");
            } else {
                m_log.Report(CSDLConst.sREPORT_ENTRY_APP_INFO_USER_CANCELED_APP_CLOSING);
            }
            return result;
        }

        #endregion

        #region Private

        /// <summary>
        /// Called only while m_serviceAppUI is not null; busy state comes entirely from the UI.
        /// </summary>
        private bool IsAnyWorkerBusy()
        { 
            return m_serviceAppUI.IsWorkerBusy;
        }

        /// <summary>
        /// Forwards cancellation to the UI, which owns the workers.
        /// </summary>
        private void DoCancelWorkerIfIsBusy()
        {
            m_serviceAppUI.DoCancelWorkerIfIsBusy();
        }

        /// <summary>
        /// A null result from the read is replaced by a new empty container, so callers never
        /// receive null.
        /// </summary>
        private IUpdateContainerData CreateOrReadUpdateContainerData(IDataManager _dataManager)
        {
            // read from ETS, or create new one
            IUpdateContainerData updateContainerData = CSUpdateDataManager.ReadUpdateContainerData(m_log, _dataManager);
            if (updateContainerData == null)
            {
                updateContainerData = new UpdateContainerData();
            }
            return updateContainerData;
        }

        /// <summary>
        /// Uses its own persister for the project and app id rather than the one built in
        /// GetAddInUI.
        /// </summary>
        private XmlDocument ReadProjectConfiguration()
        {
            XmlDocument xmlDocument = null;
            IXmlPersister xmlPersister = new CSAddinDataPersister(m_log, m_project, AppId);
            xmlPersister.ReadXmlDocument(sNAME_PROJECT_CONFIGURATION, out xmlDocument);
            return xmlDocument;
        }

        private void WriteProjectConfiguration()
        {
            WriteProjectConfigParameters();
        }

        /// <summary>
        /// Does nothing until Initialize has created the project configuration parameters.
        /// Otherwise it serializes the full configuration under the fixed key, passing true as the
        /// third argument.
        /// </summary>
        private void WriteProjectConfigParameters()
        {
            if (m_projectConfigParameters != null)
            {
                XmlDocument u_projectConfigurationXml = m_projectConfigParameters.CreateXmlDocumentFromConfig();
                IXmlPersister u_xmlPersister = new CSAddinDataPersister(m_log, m_project, AppId);
                u_xmlPersister.WriteXmlDocument(sNAME_PROJECT_CONFIGURATION, u_projectConfigurationXml, true);
            }
        }

        /// <summary>
        /// Is triggered when any project is closing.
        /// </summary>
        /// <param name="closingProject">
        /// The project that will be closed.
        /// Can be null if there is currently no project opened.
        /// </param>
        /// <param name="changesSinceProjectOpened">
        /// Defines if changes were made on the project that should be saved.
        /// If true the IAddIn should save the internal state to the project file.
        /// IMPORTANT - Must have a project object parameter for project save even if no project active within the the ETSApp! It will be called too.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "No implementation code required.")]
        public void OnProjectClosing(global::Knx.Ets.Sdk.Project.Project closingProject, bool changesSinceProjectOpened)
        {
        }

        /// <summary>
        /// Is triggered when a project is opened.
        /// </summary>
        /// <param name="openedProject">The project that was opened.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "No implementation code required.")]
        public void OnProjectOpened(global::Knx.Ets.Sdk.Project.Project openedProject)
        {
        }

        /// <summary>
        /// Triggered if the config parameters should be changed.
        /// NOTE: This method should be called on a seperate UI thread.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "This is just forwarding paramerters of this class.")]
        public bool ShowConfigurationDialog(XmlDocument _configuration, XmlDocument _userConfiguration)
        {
            // The dialog may run without Initialize having set the configuration. In that case
            // parameters are built from the XML passed in, with a new logger and OEM defaults.
            if (m_configParameters == null)
            {
                var u_configParametersDefaults = new CSConfigParametersDefaultsOem();
                m_configParameters = new CSConfigParameters(CreateLogger(), _configuration, _userConfiguration, AssemblyDirectory, u_configParametersDefaults);
            }

            var u_configurationWindow = new CSConfigurationWindow(m_configParameters);

            var u_dialogResult = u_configurationWindow.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true counts as accepted, while
            // null or false returns false without synchronizing.
            if (u_dialogResult.HasValue && u_dialogResult.Value)
            {
                // The edited parameters are pushed through the synchronizer only if Initialize has
                // initialized it.
                if (CSSynchronizerForConfigParameters.Instance.IsInitialized)
                    CSSynchronizerForConfigParameters.Instance.Synchronize(m_configParameters);
                
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #endregion

        #endregion

        #region Private - Const[s]

        /// <summary>
        /// The delimiter is kept as a char and as a string; CreatePluginName concatenates the
        /// string form.
        /// </summary>
        private const char cDELIMETER_PLUGIN_NAME = '_';
        private static readonly string sDELIMETER_PLUGIN_NAME = cDELIMETER_PLUGIN_NAME.ToString();
        /// <summary>
        /// Key under which the project configuration is both read and written, so both paths must
        /// use the same name.
        /// </summary>
        private const string sNAME_PROJECT_CONFIGURATION = "ProjectConfiguration";

        #endregion

        #region Private - Datenelement[e]

        /// <summary>
        /// Set in Initialize together with the logger, ETS info, project, project config parameters
        /// and global config; the UI and both managers below are set in GetAddInUI and released in
        /// Dispose.
        /// </summary>
        private Dratalix.CS.ServiceApp.Manufacturer.IManufacturerSettings m_manufacturerSettings;
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private DranoTra.Ets.Sdk.Project.IProject m_project;
        private IProjectConfigParameters m_projectConfigParameters;
        private ServiceAppUI m_serviceAppUI;
        private IConfigParameters m_configParameters;
        private ICloudUpdateManager m_cloudUpdateManager;
        private IDeviceManager m_deviceManager;

        #endregion
    }
}
