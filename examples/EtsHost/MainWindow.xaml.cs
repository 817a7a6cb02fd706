using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.Product;
using Knx.Ets.Sdk.Project;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using ServiceApp = Dratalix.CS.ServiceApp.ServiceApp;

namespace EtsHost
{
    /// <summary>
    /// Does the host tool's part and nothing else: builds a stand-in project, configures the host's log,
    /// initializes the add-in, shows its panel, offers its settings and closes it.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constants

        private const string sAPP_ID = "M021B-A028A";
        private const ushort wMANUFACTURER = 0x021B;
        private const ushort wMASK_VERSION = 0x07B0;
        private static readonly byte[] baHW_TYPE = { 0x00, 0x00, 0x00, 0x0A, 0x0B, 0x01 };

        /// <summary>
        /// The host's line format, which the add-in's reports tab reads.
        /// </summary>
        private const string sLOG_PATTERN = "%date{yyyy-MM-dd HH:mm:ss,fff} [%thread] %-5level %logger - %message%newline";

        /// <summary>
        /// The host's configuration of the add-in: the update server on this machine; the add-in takes its defaults
        /// for every other parameter.
        /// </summary>
        private const string sCONFIGURATION =
            "<ConfigData xmlns:sXSI=\"http://www.w3.org/2001/XMLSchema-instance\"><Sections><Section Name=\"Parameters\"><Parameters>" +
            "<Parameter sXSI:type=\"String\" Name=\"CloudUpdateUrl\" IsReadOnly=\"false\" IsVisible=\"false\" Value=\"http://127.0.0.1:8080/dataserv/Update\" MinLength=\"0\" MaxLength=\"255\" />" +
            "</Parameters></Section></Sections></ConfigData>";

        private const string sUSER_CONFIGURATION = "<ConfigData><Sections /></ConfigData>";

        #endregion

        #region Members

        private readonly ServiceApp m_serviceApp = new ServiceApp();
        private readonly XmlDocument m_configuration = LoadXml(sCONFIGURATION);
        private readonly XmlDocument m_userConfiguration = LoadXml(sUSER_CONFIGURATION);

        #endregion

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();
            ConfigureLog();

            Project u_project = CreateProject();
            // The host stamps the add-in's data with the id of the add-in it calls.
            u_project.Root.CurrentAddinId = sAPP_ID;
            m_serviceApp.Initialize(new InitializationContext(u_project, m_configuration, m_userConfiguration));
            m_contentAddIn.Content = m_serviceApp.GetAddInUI();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A file appender on %LOCALAPPDATA%\KNX\ETS&lt;major&gt;\Log\ETS&lt;major&gt;.log, major of this program's version.
        /// </summary>
        private static void ConfigureLog()
        {
            int u_nMajor = Assembly.GetEntryAssembly().GetName().Version.Major;
            string u_sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KNX", "ETS" + u_nMajor, "Log");
            FileAppender u_appender = new FileAppender();
            u_appender.File = Path.Combine(u_sFolder, "ETS" + u_nMajor + ".log");
            u_appender.AppendToFile = true;
            u_appender.Layout = new PatternLayout(sLOG_PATTERN);
            u_appender.ActivateOptions();
            BasicConfigurator.Configure(u_appender);
        }

        /// <summary>
        /// Area 1 with lines 1.1 and 1.2 and three devices of manufacturer 539 with hardware type 0000000A0B01; the
        /// first two are linked to room 1 on floor 1 of building 1, the third to no building part.
        /// </summary>
        private static Project CreateProject()
        {
            Project u_project = new Project("EtsHost project");
            Area u_area = u_project.DefaultInstallation.Areas.Add(1, "Area 1");
            Line u_line1 = u_area.Lines.Add("Line 1").First();
            Line u_line2 = u_area.Lines.Add("Line 2").First();
            ApplicationProgram u_app = new ApplicationProgram(u_project.Root, new Manufacturer(u_project.Root, wMANUFACTURER), new MaskVersion(u_project.Root, wMASK_VERSION), 0x0001, 0x10);

            BuildingPart u_building = u_project.DefaultInstallation.Buildings.Add(BuildingPartType.Building, "Building 1");
            BuildingPart u_floor = u_building.BuildingParts.Add(BuildingPartType.Floor, "Floor 1");
            BuildingPart u_room = u_floor.BuildingParts.Add(BuildingPartType.Room, "Room 1");

            u_room.Link(AddDevice(u_project, u_line1, 1, "Actuator 1", u_app));
            u_room.Link(AddDevice(u_project, u_line1, 2, "Actuator 2", u_app));
            AddDevice(u_project, u_line2, 1, "Actuator 3", u_app);
            return u_project;
        }

        /// <summary>
        /// Adds a device with a stand-in bus device in the state before an update (formats.md §4.7): running version
        /// 0x0101, application object 0x0101, updater object 0x0004; images loaded there report 0x0102 and 0x0005.
        /// </summary>
        private static Device AddDevice(Project _project, Line _line, ushort _wAddress, string _sName, ApplicationProgram _app)
        {
            SimulatedBusDevice u_busDevice = new SimulatedBusDevice(wMASK_VERSION);
            u_busDevice.SetUpUpdateDevice(wMANUFACTURER, baHW_TYPE, 0x0001, 0x10, 0x0101, 0x0101, 0x0004, 1);
            u_busDevice.SetImageVersion(5, 0x0102);
            u_busDevice.SetImageVersion(6, 0x0005);
            Device u_device = _project.DefaultInstallation.AllDevices.Add(_line, _wAddress, _sName, wMANUFACTURER, baHW_TYPE, _app);
            u_device.BusDevice = u_busDevice;
            return u_device;
        }

        private static XmlDocument LoadXml(string _sXml)
        {
            XmlDocument u_xmlDocument = new XmlDocument();
            u_xmlDocument.LoadXml(_sXml);
            return u_xmlDocument;
        }

        #endregion

        #region Event handlers

        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            m_serviceApp.ShowConfigurationDialog(m_configuration, m_userConfiguration);
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !m_serviceApp.OnPanelClosing();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            m_serviceApp.Dispose();
        }

        #endregion
    }
}
