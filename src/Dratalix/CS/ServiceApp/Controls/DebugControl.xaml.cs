/*
 * Implements a WPF debug panel that writes time-stamped diagnostic text into a scrolling text box:
 * dumps of project add-in data, configuration parameters, application and ETS information,
 * per-device interface-object details and S-record container data, plus a confirmed deletion of
 * the add-in's project data. The host constructs the control, calls Init to supply the project
 * context, assigns Devices and SRecordDataContainer to enable the matching buttons, and switches
 * visibility with Show and Hide. All output goes through the ShowDebugMsg overloads, which format
 * the text, prefix a local time stamp and append it to the text box on the UI thread, optionally
 * also handing it to SendMessageToClient. A checkbox attaches or detaches a TextChanged handler
 * that keeps the view scrolled to the newest line. The remote-function buttons only log their own
 * handler name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Dratalix.CS.DevHelperShared;
using Dratalix.CS.KnxEtsAppLibrary;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;

using MessageBoxResult = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxResult;
using MessageBoxButton = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxButton;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class DebugControl: UserControl
    {
        #region Event

        /// <summary>
        /// Raised with the close button's original event arguments; the control does not hide
        /// itself, so the subscriber decides what closing means.
        /// </summary>
        public event EventHandler<RoutedEventArgs>          BtnCloseClick;

        public event EventHandler<RoutedEventArgs>          RemoteFktCheckDevices;
        public event EventHandler<RoutedEventArgs>          RemoteFktSelectFirstDevice;
        public event EventHandler<RoutedEventArgs>          RemoteFktSelectSecondDevice;
        public event EventHandler<RoutedEventArgs>          RemoteFktSelectThirdDevice;
        public event EventHandler<RoutedEventArgs>          RemoteFktStartDownload;
        public event EventHandler<RoutedEventArgs>          RemoteFktStartUpdate;
        public event EventHandler<RoutedEventArgs>          RemoteFktImportFirmwareFiles;
        public event EventHandler<RoutedEventArgs>          RemoteFktDeleteUpdateData;

        /// <summary>
        /// Raised through FireEventRemoteAcknowledge, which first logs its own method name to the
        /// text box (without sending) and then notifies subscribers.
        /// </summary>
        public event EventHandler<CmdAcknowledgeFunctionEventArgs>      RemoteAcknowledge;

        #endregion

        #region Constants
        /// <summary>
        /// Appended after every message in AppendMessageToTextBox, so each ShowDebugMsg call
        /// produces exactly one line in the text box.
        /// </summary>
        private const string    sNEW_LINE                   = "\r\n";
        /// <summary>
        /// Placed between the time stamp and the message text by PrependTimeStamp.
        /// </summary>
        private const string    sSEPARATOR_TIME_STAMP       = ": ";

        /// <summary>
        /// Both hex formats zero-pad to a fixed width: the value 10 becomes "0x0A" with the
        /// one-octet format and "0x000A" with the two-octet format; 197 becomes "0x00C5" with the
        /// latter.
        /// </summary>
        private const string    sFORMAT_1_OCTET_HEX         = "0x{0:X2}";
        private const string    sFORMAT_2_OCTET_HEX         = "0x{0:X4}";
        /// <summary>
        /// Joins two 16-bit build-id parts, zero-padding the second to five digits: parts 7 and 123
        /// give "7.00123".
        /// </summary>
        private const string    sFORMAT_BUILD_ID            = "{0}.{1:D5}";
        /// <summary>
        /// Shows an enum member name followed by its numeric value in parentheses, as used for the
        /// update-object usage.
        /// </summary>
        private const string    sFORMAT_ENUM_VALUE          = "{0} ({1})";
        /// <summary>
        /// Year.month.day, 24-hour hours:minutes:seconds and milliseconds, so messages sort and
        /// compare by text in time order.
        /// </summary>
        private const string    sFORMAT_TIME_STAMP          = "yyyy.MM.dd HH:mm:ss.fff";
        #endregion

        #region Properties
        /// <summary>
        /// True only when the debug config file sets HideStartWizard to a non-zero number;
        /// otherwise it keeps the false set in the constructor.
        /// </summary>
        public bool HideStartWizard { get { return m_fHideStartWizard; } }
        #endregion

        #region Members
        /// <summary>
        /// Project context supplied by Init; these stay null until then, which is why the handlers
        /// that read them return early or produce empty results before Init.
        /// </summary>
        private IEtsInfo                                    m_etsInfo;
        private DranoTra.Ets.Sdk.Project.IProject          m_project;
        private IProjectConfigParameters                    m_projectConfigParameters;

        /// <summary>
        /// Mirrors the auto-scroll checkbox; the checkbox handler assigns it and attaches or
        /// detaches the scroll handler in the same step.
        /// </summary>
        private bool                                        m_fIsAutoScrollEnabled;

        private string                                      m_sFolderDownloadData;

        /// <summary>
        /// Assigned only through the Devices setter, which never stores null; before that first
        /// assignment it is null, while the device-info button stays disabled.
        /// </summary>
        private List<ICSDevice>                             m_liDevices;
        /// <summary>
        /// Holds whatever the SRecordDataContainer setter received, possibly null; the S-record
        /// info button is enabled only when it is non-null and reports a non-zero byte total.
        /// </summary>
        private ISRecordDataContainer                       m_srecDataContainer;

        /// <summary>
        /// These four flags default to false and are changed only by GetDebugConfig from entries in
        /// ConfigDebug.ini.
        /// </summary>
        private bool                                        m_fAutoStartIPConnection;
        private bool                                        m_fAutoAdvertise;
        private bool                                        m_fSuppressDeleteWarning;
        private bool                                        m_fHideStartWizard;

        private bool                                        m_fAdvertizingStarted;
        #endregion

        #region Constructor
        /// <summary>
        /// Fields are initialised before InitControls because InitControls copies
        /// m_fIsAutoScrollEnabled into the checkbox; the control ends up hidden with the delete
        /// button disabled until Init and Show are called.
        /// </summary>
        public DebugControl()
        {
            this.InitializeComponent();

            m_fIsAutoScrollEnabled      = true;
            m_sFolderDownloadData       = string.Empty;

            m_fAutoStartIPConnection    = false;
            m_fAutoAdvertise            = false;
            m_fSuppressDeleteWarning    = false;
            m_fHideStartWizard          = false;

            m_fAdvertizingStarted       = false;

            InitControls();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the project context used by the add-in data, delete and config-parameter
        /// handlers, then enables the delete button, which InitControls disabled so nothing can be
        /// deleted before a project is known.
        /// </summary>
        public void Init(IEtsInfo _etsInfo, DranoTra.Ets.Sdk.Project.IProject _project, IProjectConfigParameters _projectConfigParameters, string _sFolderDownloadData)
        {
            m_etsInfo                   = _etsInfo;
            m_project                   = _project;
            m_projectConfigParameters   = _projectConfigParameters;
            m_sFolderDownloadData       = _sFolderDownloadData;

            Enable(true);
        }

        /// <summary>
        /// Visible and Collapsed are the only two states used; Collapsed also removes the control
        /// from layout, unlike Hidden.
        /// </summary>
        public void Show()
        {
            Visibility                  = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility                  = Visibility.Collapsed;
        }

        /// <summary>
        /// Affects only the delete button; the show buttons stay usable and guard against missing
        /// data themselves.
        /// </summary>
        public void Enable(bool _fEnabled)
        {
            btnDeleteAddinData.IsEnabled    = _fEnabled;
        }

        public void ClearMessages()
        {
            tbMessages.Clear();
        }

        /// <summary>
        /// Write-only: it replaces the stored list and enables the device-info button only when at
        /// least one device is present.
        /// </summary>
        public List<ICSDevice> Devices
        {
            set
            {
                // A null assignment becomes an empty list, so OnBtnShowDeviceInfo_Click can
                // iterate without a null check once any value has been set.
                m_liDevices                             = (value != null ? value: new List<ICSDevice>());
                btnShowDeviceInfo.IsEnabled             = (m_liDevices.Count > 0);
            }
        }

        /// <summary>
        /// Write-only; stores the container and enables the S-record info button from the same
        /// check each time it is assigned.
        /// </summary>
        public ISRecordDataContainer SRecordDataContainer
        {
            set
            {
                m_srecDataContainer                     = value;
                // The null check runs first, so GetTotalNumberOfSRecordDataBytes is called only on
                // a real container; a container holding zero bytes leaves the button disabled.
                btnShowSRecDataInfo.IsEnabled           = (m_srecDataContainer != null && m_srecDataContainer.GetTotalNumberOfSRecordDataBytes(null) != 0);
            }
        }
        #endregion

        #region Private Methods

        private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
        {
            // The null-conditional invoke skips raising when nobody has subscribed.
            BtnCloseClick?.Invoke(this, _eventArgs);

        }

        private void FireEventRemoteAcknowledge(CmdAcknowledgeFunctionEventArgs _eventArgs)
        {
            // The StackFrame lookup logs this method's own name with the class name, and the
            // message is not passed to SendMessageToClient.
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);

            RemoteAcknowledge?.Invoke(this, _eventArgs);
        }

        /// <summary>
        /// Runs once from the constructor; it prepares control states before any handler is
        /// attached and leaves the panel hidden and the delete button disabled.
        /// </summary>
        private void InitControls()
        {
            // Assigned before RegisterEventHandler attaches the Checked handler, so this initial
            // value does not go through OnCbAutoScrollEnabled_CheckedChanged; RegisterEventHandler
            // turns scrolling on directly instead.
            cbAutoScrollEnabled.IsChecked           = m_fIsAutoScrollEnabled;

            // These stay disabled until the Devices and SRecordDataContainer setters find usable
            // data.
            btnShowDeviceInfo.IsEnabled             = false;
            btnShowSRecDataInfo.IsEnabled           = false;

            RegisterEventHandler();

            Enable(false);
            Hide();
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription, so calling this repeatedly never
        /// scrolls twice per text change.
        /// </summary>
        private void EnableAutoScrolling()
        {
            tbMessages.TextChanged          -= OnTbMessages_TextChanged;
            tbMessages.TextChanged          += OnTbMessages_TextChanged;

        }

        /// <summary>
        /// Removing a handler that is not attached has no effect, so this can be called whatever
        /// the current state.
        /// </summary>
        private void DisableAutoScrolling()
        {
            tbMessages.TextChanged          -= OnTbMessages_TextChanged;
        }

        /// <summary>
        /// Unregisters first so that calling this a second time does not attach each click handler
        /// twice, which would run every action twice per click.
        /// </summary>
        private void RegisterEventHandler()
        {
            UnregisterEventHandler();

            btnClose.Click                  += OnBtnClose_Click;

            // Scrolling is turned on without consulting the checkbox; this matches the initial
            // checked state that InitControls sets just before.
            EnableAutoScrolling();
            cbAutoScrollEnabled.Checked     += OnCbAutoScrollEnabled_Checked;
            cbAutoScrollEnabled.Unchecked   += OnCbAutoScrollEnabled_Unchecked;

            btnClear.Click                  += OnBtnClear_Click;

            btnShowAddinData.Click          += OnBtnShowAddinData_Click;
            btnShowContainerData.Click      += OnBtnShowContainerData_Click;
            btnDeleteAddinData.Click        += OnBtnDeleteAddinData_Click;

            btnShowConfigParams.Click       += OnBtnShowConfigParams_Click;
            btnShowAppInfo.Click            += OnBtnShowAppInfo_Click;
            btnShowDeviceInfo.Click         += OnBtnShowDeviceInfo_Click;
            btnShowSRecDataInfo.Click       += OnBtnShowSRecDataInfo_Click;

            btnCheckDevices.Click           += OnBtnCheckDevices_Click;

            btnSelectFirstDevice.Click      += OnBtnSelectFirstDevice_Click;
            btnSelectSecondDevice.Click     += OnBtnSelectSecondDevice_Click;
            btnSelectThirdDevice.Click      += OnBtnSelectThirdDevice_Click;

            btnStartDownload.Click          += OnBtnStartDownload_Click;
            btnStartUpdate.Click            += OnBtnStartUpdate_Click;
            btnImportFirmwareFiles.Click    += OnBtnImportFirmwareFiles_Click;
            btnDeleteUpdateData.Click       += OnBtnDeleteUpdateData_Click;
        }

        private void On_RemoteAcknowledge(object sender, CmdAcknowledgeFunctionEventArgs e)
        {

        }

        private void UnregisterEventHandler()
        {
            btnClose.Click                  -= OnBtnClose_Click;

            DisableAutoScrolling();
            btnClear.Click                  -= OnBtnClear_Click;

            btnShowAddinData.Click          -= OnBtnShowAddinData_Click;
            btnDeleteAddinData.Click        -= OnBtnDeleteAddinData_Click;
            btnShowContainerData.Click      -= OnBtnShowContainerData_Click;

            btnShowConfigParams.Click       -= OnBtnShowConfigParams_Click;
            btnShowAppInfo.Click            -= OnBtnShowAppInfo_Click;
            btnShowDeviceInfo.Click         -= OnBtnShowDeviceInfo_Click;
            btnShowSRecDataInfo.Click       -= OnBtnShowSRecDataInfo_Click;

            btnCheckDevices.Click           -= OnBtnCheckDevices_Click;

            btnSelectFirstDevice.Click      -= OnBtnSelectFirstDevice_Click;
            btnSelectSecondDevice.Click     -= OnBtnSelectSecondDevice_Click;
            btnSelectThirdDevice.Click      -= OnBtnSelectThirdDevice_Click;

            btnStartDownload.Click          -= OnBtnStartDownload_Click;
            btnStartUpdate.Click            -= OnBtnStartUpdate_Click;
            btnImportFirmwareFiles.Click    -= OnBtnImportFirmwareFiles_Click;
        }

        /// <summary>
        /// Reads ConfigDebug.ini from the folder of the assembly that defines this control and sets
        /// the four option flags from key=value lines; a file that cannot be read leaves all flags
        /// at their defaults.
        /// </summary>
        private void GetDebugConfig()
        {
            bool fError = false;
            List<string> liConfigDebugLines = new List<string>();

            // read config
            try
            {
                // Path.GetDirectoryName of the assembly location yields its folder, so the file is
                // expected beside the assembly rather than in the current working directory.
                StreamReader srConfigFile               = new StreamReader(
                                                            Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "ConfigDebug.ini")
                                                            );
                string sLine                            = srConfigFile.ReadLine();

                // ReadLine returns null at end of file; lines are trimmed and blank ones dropped,
                // so indentation and empty lines in the file are ignored.
                while (sLine != null)
                {
                    sLine                               = sLine.Trim();
                    if (sLine != string.Empty)
                    {
                        liConfigDebugLines.Add(sLine);
                    }
                    sLine                               = srConfigFile.ReadLine();
                }
                srConfigFile.Close();
            }
            catch (Exception _exception)
            {
                // Only reading is protected here; on any read error none of the collected lines
                // are applied, so a partly read file never leaves a mix of new and default values.
                fError                                  = true;

                ShowDebugMsg("Hint: Could not read {0}, using default values. Info: {1}", "ConfigDebug.ini", _exception.Message);
            }

            if (fError == false)
            {
                // use config values
                foreach (string sLine in liConfigDebugLines)
                {
                    // The key is the text before the first '=' and the value the text after it;
                    // further '=' parts are ignored, so "AutoAdvertise=1=0" yields the value "1".
                    string[] sLines                     = sLine.Split('=');
                    sLines[0]                           = sLines[0].Trim();
                    sLines[1]                           = sLines[1].Trim();

                    switch (sLines[0])
                    {
                        // The value is parsed as a byte and then turned into a bool, so "0" gives
                        // false and any other number from 1 to 255, such as "1" or "2", gives
                        // true. A key repeated in the file takes its last value.
                        case "AutoStartIPConnection"    : m_fAutoStartIPConnection  = Convert.ToBoolean(Convert.ToByte(sLines[1]));
                                                          break;
                        case "AutoAdvertise"            : m_fAutoAdvertise          = Convert.ToBoolean(Convert.ToByte(sLines[1]));
                                                          break;
                        case "SuppressDeleteWarning"    : m_fSuppressDeleteWarning  = Convert.ToBoolean(Convert.ToByte(sLines[1]));
                                                          break;
                        case "HideStartWizard"          : m_fHideStartWizard        = Convert.ToBoolean(Convert.ToByte(sLines[1]));
                                                          break;
                        // Unrecognised keys are logged and skipped; the remaining lines are still
                        // processed.
                        default                         : ShowDebugMsg("Unknown ConfigDebug entry: {0}", sLines[0]);
                                                          break;
                    }
                }
            }
        }

        private bool SendMessageToClient(string sMessage)
        {
            bool            fReturn                 = false;

            return fReturn;
        }

        public void SendMessageAck(string _sType, string _sName, uint _nAckFunctionCounter, bool _fOK)
        {
        }

        /// <summary>
        /// Attached only while auto-scroll is on; it runs after every append and keeps the newest
        /// line in view.
        /// </summary>
        private void OnTbMessages_TextChanged(object sender, TextChangedEventArgs e)
        {
            // save current focus
            IInputElement   focusedElement      = FocusManager.GetFocusedElement(this);

            // The scroll viewer receives focus before scrolling; the element that had focus is
            // restored right after, so typing or clicking elsewhere in the control is not left on
            // the viewer.
            svMessages.Focus();
            svMessages.ScrollToBottom();

            // set focus back
            FocusManager.SetFocusedElement(this, focusedElement);
        }

        private void OnCbAutoScrollEnabled_Checked(object sender, RoutedEventArgs e)
        {
            OnCbAutoScrollEnabled_CheckedChanged(sender, e);
        }

        private void OnCbAutoScrollEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            OnCbAutoScrollEnabled_CheckedChanged(sender, e);
        }

        private void OnCbAutoScrollEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox        cbAutoScrollEnabled     = sender as CheckBox;
            // The assignment inside the condition both stores the new checkbox state and branches
            // on it; an indeterminate (null) state counts as unchecked through GetValueOrDefault.
            if (m_fIsAutoScrollEnabled              = cbAutoScrollEnabled.IsChecked.GetValueOrDefault())
            {
                EnableAutoScrolling();
            }
            else
            {
                DisableAutoScrolling();
            }
        }

        private void OnBtnClose_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnCloseClick(e);
        }

        private void OnBtnClear_Click(object sender, RoutedEventArgs e)
        {
            ClearMessages();
        }

        #region Show ADdin-, Container-, Config Params, Device-Info

        private void OnBtnShowAddinData_Click(object sender, RoutedEventArgs e)
        {
            DoShowAddinData();
        }

        /// <summary>
        /// Lists the names of all add-in data entries in the project under a German heading,
        /// preceded by their count; before Init the name list is empty, so only "0 Items" is shown.
        /// </summary>
        private void DoShowAddinData()
        {
            ShowDebugMsg("AddIn-Daten");
            ShowDebugMsg("-----------");
            // GetAddinDataNames returns an empty list, not null, when the project or ETS info is
            // missing, so the count path is taken in that case too.
            List<string>    sAddinDataNames         = GetAddinDataNames();

            if (sAddinDataNames != null)
            {
                ShowDebugMsg("{0} Items", sAddinDataNames.Count);

                foreach (string sAddinDataName in sAddinDataNames)
                {
                    ShowDebugMsg("{0}", sAddinDataName);
                }
            }
            else
            {
                ShowDebugMsg("Es liegen keine AddIn-Daten vor!");
            }

            ShowDebugMsgNewLine();
        }

        private void OnBtnShowContainerData_Click(object sender, RoutedEventArgs e)
        {
            DoShowUpdateContainerData();
        }

        /// <summary>
        /// Prints the payload of the project add-in data entry named "UpdateContainerData_V1" as
        /// text, or a not-available line; without a project it returns without any output.
        /// </summary>
        private void DoShowUpdateContainerData()
        {
            if (m_project == null)
            {
                return;
            }

            bool                        fDataAvailable      = false;
            foreach (DranoTra.Ets.Sdk.Project.IAddinData addinData in m_project.AddinData)
            {
                // Only the first entry with this exact name is shown; the break stops the search
                // there.
                if (addinData.Name == "UpdateContainerData_V1")
                {
                    fDataAvailable                          = true;

                    byte[]              abData              = addinData.Data;
                    // The raw byte payload is turned into a string by the shared ASCII conversion
                    // helper before being logged as one message.
                    ShowDebugMsg(CSHelper.ConvertByteArrayWithAsciiDataToString(abData, false));

                    break;
                }
            }

            if (fDataAvailable == false)
            {
                ShowDebugMsg("UpdateContainerData_V1 not available");
            }

            ShowDebugMsgNewLine();
        }

        /// <summary>
        /// Asks for confirmation in a German prompt unless the config file suppresses the warning,
        /// deletes this add-in's data on Yes, and reports the outcome through SendMessageAck with
        /// the button name.
        /// </summary>
        private void OnBtnDeleteAddinData_Click(object sender, RoutedEventArgs e)
        {
            bool            fDataDeleted            = false;
            // Defaults to Yes so that when m_fSuppressDeleteWarning is set, the deletion proceeds
            // without a prompt.
            var             messageBoxResult        = MessageBoxResult.Yes;

            if (m_fSuppressDeleteWarning == false)
            {
                // The prompt's window title comes from the product name in the file version info
                // of this control's assembly, and its caption from the resource string.
                messageBoxResult                    = EtsMessageBox.Show(
                                                                    "Alle Addin-Daten wirklich löschen?\n\nAnschließend muss 'Zenvidex Service App' neu gestartet werden!",
                                                                    Properties.Resources.sCaptionQuestion,
                                                                    FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location).ProductName,
                                                                    MessageBoxButton.YesNo,
                                                                    MessageBoxImage.Question
                                                                    );
            }

            if (messageBoxResult == MessageBoxResult.Yes)
            {
                DeleteAddinData();
                fDataDeleted                        = true;
            }

            // The acknowledgement carries the fixed counter 255 and true only when DeleteAddinData
            // was reached; a No answer reports false.
            SendMessageAck("Button", btnDeleteAddinData.Name, 255, fDataDeleted);
        }

        /// <summary>
        /// Deletes every project add-in data entry whose AddinId matches this app's id; entries
        /// belonging to other add-ins are kept. It does nothing before Init supplies both the
        /// project and the ETS info.
        /// </summary>
        private void DeleteAddinData()
        {
            if (m_project == null)
            {
                return;
            }
            if (m_etsInfo == null)
            {
                return;
            }

            // The names are gathered into a separate list first, so entries are deleted while
            // iterating that list rather than while enumerating m_project.AddinData itself.
            List<string>        sAddinDataNames         = GetAddinDataNames();

            foreach (var sAddinDataName in sAddinDataNames)
            {
                DranoTra.Ets.Sdk.Project.IAddinData    addinData       = m_project.AddinData[sAddinDataName];
                // Each entry is looked up again by name and deleted only when its owner id equals
                // m_etsInfo.AppId.
                if (addinData.AddinId == m_etsInfo.AppId)
                {
                    m_project.AddinData.Delete(addinData);
                }
            }
        }

        /// <summary>
        /// Returns the names of all add-in data entries in the project, whichever add-in owns them,
        /// in enumeration order; the result is empty, never null, when the project or ETS info is
        /// missing.
        /// </summary>
        private List<string> GetAddinDataNames()
        {
            List<string>        sReturn                 = new List<string>();
            if (m_project == null)
            {
                return sReturn;
            }
            if (m_etsInfo == null)
            {
                return sReturn;
            }

            foreach (DranoTra.Ets.Sdk.Project.IAddinData addinData in m_project.AddinData)
            {
                sReturn.Add(addinData.Name);
            }

            return sReturn;
        }

        /// <summary>
        /// Logs the global configuration parameters from the ETS info and the project-specific ones
        /// passed to Init, each block followed by an empty line; it returns silently before Init.
        /// </summary>
        private void OnBtnShowConfigParams_Click(object sender, RoutedEventArgs e)
        {
            if (m_etsInfo == null)
            {
                return;
            }

            // The stored value is passed to the DateTime(long) constructor, so it is interpreted
            // as a tick count (100-nanosecond units since year 1) and shown in the current
            // culture's format.
            DateTime            dateTimeOfLastCloudUpdate       = new DateTime(m_projectConfigParameters.DateTimeOfLastCloudUpdate.Value);
            // The global parameters are read from the ETS info object, while the cloud update time
            // and transmission speed come from m_projectConfigParameters.
            IConfigParameters   configParameters                = m_etsInfo.ConfigParameters;

            ShowDebugMsg("Configuration parameters:");
            ShowDebugMsg("-------------------------");
            ShowDebugMsg("TolerantDeviceDownload      : {0}", configParameters.TolerantDeviceDownload.Value);
            ShowDebugMsg("Cloud update URL            : {0}", configParameters.CloudUpdateUrl.Value);
            ShowDebugMsg("Use proxy                   : {0}", configParameters.UseProxy.Value);
            ShowDebugMsg("Proxy host                  : {0}", configParameters.ProxyHost.Value);
            ShowDebugMsg("Proxy port                  : {0}", configParameters.ProxyPort.Value);
            ShowDebugMsgNewLine();

            ShowDebugMsg("Project configuration parameters:");
            ShowDebugMsg("---------------------------------");
            ShowDebugMsg("DateTimeOfLastCloudUpdate   : {0}", dateTimeOfLastCloudUpdate.ToString());
            ShowDebugMsg("KnxTransmissionSpeed        : {0}", m_projectConfigParameters.KnxTransmissionSpeed.Value);
            ShowDebugMsgNewLine();
        }

        /// <summary>
        /// Logs application details from assembly attributes and version helpers, then ETS version
        /// and log-file location; it does not depend on Init and works at any time.
        /// </summary>
        private void OnBtnShowAppInfo_Click(object sender, RoutedEventArgs e)
        {
            string          sTitle                      = string.Empty;
            string          sProduct                    = string.Empty;
            string          sCompany                    = string.Empty;
            string          sCopyRight                  = string.Empty;

            CSHelper.GetCustomAttributesFromAssembly(ref sTitle, ref sProduct, ref sCompany, ref sCopyRight);

            ShowDebugMsg("App information:");
            ShowDebugMsg("----------------");

            ShowDebugMsg("Title       : {0}", sTitle);
            ShowDebugMsg("Product     : {0}", "Zenvidex Service App");
            ShowDebugMsg("ID          : {0}", "M021B-A028A");
            ShowDebugMsg("Version     : v{0}", CSHelper.GetVersionFromExecutingAssembly(false));
            ShowDebugMsg("Company     : {0}", "Zenvidex");
            ShowDebugMsg("Copyright   : {0}", sCopyRight);
            ShowDebugMsgNewLine();

            ShowDebugMsg("ETS information:");
            ShowDebugMsg("----------------");

            // The ETS version and log location come from static helpers and are not taken from
            // m_etsInfo.
            ShowDebugMsg("Version                          : {0}", CSVersion.GetEtsVersion().ToString());
            ShowDebugMsg("FolderOfEtsLog                   : {0}", CSEtsInfo.GetFolderOfEtsLog());
            ShowDebugMsg("FileNameWithoutExtensionOfEtsLog : {0}", CSEtsInfo.GetFileNameWithoutExtensionOfEtsLog());
            ShowDebugMsgNewLine();
        }

        /// <summary>
        /// Prints one full device block per entry in m_liDevices, in list order; the button is
        /// enabled only after the Devices setter found a non-empty list.
        /// </summary>
        private void OnBtnShowDeviceInfo_Click(object sender, RoutedEventArgs e)
        {
            foreach (ICSDevice csDevice in m_liDevices)
            {
                ShowDeviceInfo(csDevice);
            }
        }

        /// <summary>
        /// Returns silently until both a container and a device list have been assigned, then has
        /// the container write its own debug output and adds an empty line. The container is cast
        /// to CSSRecordDataContainer, so any other implementation of the interface raises an
        /// InvalidCastException.
        /// </summary>
        private void OnBtnShowSRecDataInfo_Click(object sender, RoutedEventArgs e)
        {
            if (m_srecDataContainer == null)
            {
                return;
            }

            if (m_liDevices == null)
            {
                return;
            }

            ((CSSRecordDataContainer) m_srecDataContainer).ShowDebugInformation();

            ShowDebugMsgNewLine();
        }
        #endregion

        #region Remote functions

        /// <summary>
        /// Each remote-function button handler only logs its class and method name without
        /// forwarding the text to SendMessageToClient.
        /// </summary>
        private void OnBtnCheckDevices_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnSelectFirstDevice_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnSelectSecondDevice_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnSelectThirdDevice_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnStartDownload_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnStartUpdate_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        private void OnBtnImportFirmwareFiles_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
            // The exact runtime type is compared, so a class derived from
            // CmdExecuteButtonClickEventArgs does not match and a plain click from the button logs
            // only the method name.
            if (e.GetType().Equals(typeof(CmdExecuteButtonClickEventArgs)))
            {
                CmdExecuteButtonClickEventArgs      cmdExecuteButtonClickEventArgs  = e as CmdExecuteButtonClickEventArgs;

                if (cmdExecuteButtonClickEventArgs != null)
                {
                    // Logs the number of additional info strings first and then each string on its
                    // own line.
                    ShowDebugMsgWithoutSend("AdditionalInfo ({0}):", cmdExecuteButtonClickEventArgs.AdditionalInfo.Count);
                    foreach (string sInfo in cmdExecuteButtonClickEventArgs.AdditionalInfo)
                    {
                        ShowDebugMsgWithoutSend(sInfo);
                    }
                }
                else
                {
                    ShowDebugMsgWithoutSend("Invalid Args");
                }
            }
        }

        private void OnBtnDeleteUpdateData_Click(object sender, RoutedEventArgs e)
        {
            ShowDebugMsgWithoutSend("{0}.{1}(...)", this.GetType().Name, (new StackFrame()).GetMethod().Name);
        }

        #endregion

        #region Information
        /// <summary>
        /// Gathers every device field into strings first and then prints them as one block,
        /// followed by one sub-block per update interface object; a null device throws
        /// ArgumentNullException before anything is printed.
        /// </summary>
        private void ShowDeviceInfo(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sIndividualAddress              = _csDevice.Device.IndividualAddressString;
            string          sId                             = _csDevice.Device.Id;
            string          sDescription                    = _csDevice.Device.Description;
            string          sName                           = _csDevice.Device.Name;

            // The product database may have no manufacturer id; the null case is shown as 0,
            // giving "0x0000" after formatting.
            ushort?         uvProductDatabaseManufacturerId = _csDevice.GetManufacturerIdFromProductDataBase();
            ushort          uvProductDatabaseManufacturerIdEx = (uvProductDatabaseManufacturerId.HasValue ? uvProductDatabaseManufacturerId.Value : (ushort) 0);
            string          sProductDatabaseManufacturerId  = string.Format(sFORMAT_2_OCTET_HEX, uvProductDatabaseManufacturerIdEx);
            // All values read from the device's interface object come back as empty strings when
            // GetInterfaceObjectDevice returns null, so the block is still printed with blank
            // fields.
            string          sInterfaceObjectDeviceManufacturerId    = GetManufacturerIdFromInterfaceObjectDevice(_csDevice);

            // The product-database hardware type and the one read from the device go through the
            // same byte formatting, so the two lines can be compared directly.
            string          sProductDatabaseHardwareType            = CSHelper.ConvertByteArrayToString(_csDevice.Info.HardwareType, 16, "{0:X2}", " ");
            string          sInterfaceObjectDeviceHardwareType      = GetHardwareTypeFromInterfaceObjectDevice(_csDevice);

            string          sHardwareReference                      = GetHardwareReferenceFromInterfaceObjectDevice(_csDevice);
            string          sHardwareVersion                        = GetHardwareVersionFromInterfaceObjectDevice(_csDevice);

            string          sSerialNumber                           = GetSerialNumberFromInterfaceObjectDevice(_csDevice);
            string          sInterfaceObjectDeviceVersion           = GetVersionFromInterfaceObjectDevice(_csDevice);

            string          sSoftwareVersion                        = GetSwVersionFromInterfaceObjectDevice(_csDevice);
            string          sSchemaVersion                          = GetSchemaVersionFromInterfaceObjectDevice(_csDevice);

            string          sInstalledAppVersion                    = _csDevice.GetInstalledApplicationVersion();
            string          sBuildIdAsHex                           = GetBuildIdAsHexFromInterfaceObjectDevice(_csDevice);
            string          sBuildIdAsDecimal                       = GetBuildIdAsDecimalFromInterfaceObjectDevice(_csDevice);

            string          sDeviceState                            = GetDeviceStateString(_csDevice.Info.State);
            ShowDebugMsg("Device information:");
            ShowDebugMsg("-------------------");
            ShowDebugMsg("Id                     : {0}", sId);
            ShowDebugMsg("Name                   : {0}", sName);
            ShowDebugMsg("Description            : {0}", sDescription);
            ShowDebugMsg("Individual address     : {0}", sIndividualAddress);
            ShowDebugMsg("-------------------------------------------------");

            ShowDebugMsg("Locked for editing     : {0}", _csDevice.Device.LockedForEditing);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Manufact. id (DB)      : {0}", sProductDatabaseManufacturerId);
            ShowDebugMsg("Manufact. id (Device)  : {0}", sInterfaceObjectDeviceManufacturerId);
            ShowDebugMsg("Hardware type (DB)     : {0}", sProductDatabaseHardwareType);
            ShowDebugMsg("Hardware type (Device) : {0}", sInterfaceObjectDeviceHardwareType);
            ShowDebugMsg("Hardware Reference     : {0}", sHardwareReference);
            ShowDebugMsg("Hardware Version       : {0}", sHardwareVersion);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Serial number          : {0}", sSerialNumber);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Version                : {0}", sInterfaceObjectDeviceVersion);
            ShowDebugMsg("Software version       : {0}", sSoftwareVersion);
            ShowDebugMsg("Schema version         : {0}", sSchemaVersion);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Installed app version  : {0}", sInstalledAppVersion);
            ShowDebugMsg("Build id               : {0} ({1})", sBuildIdAsHex, sBuildIdAsDecimal);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Device state           : {0}", sDeviceState);

            // Each update interface object adds a separator and five lines: index, name, usage,
            // loaded version and load state.
            foreach (IInterfaceObjectUpdate csInterfaceObjectUpdate in _csDevice.Info.InterfaceObjectsUpdate())
            {
                int             nObjectIndex                    = GetObjectIndexFromInterfaceObject(csInterfaceObjectUpdate);
                string          sObjectName                     = GetObjectNameFromInterfaceObject(csInterfaceObjectUpdate);
                string          sObjectUsage                    = GetUsageFromInterfaceObjectUpdate(csInterfaceObjectUpdate);
                string          sObjectVersion                  = GetVersionFromInterfaceObject(csInterfaceObjectUpdate);
                string          sObjectLoadState                = GetLoadStateFromInterfaceObject(csInterfaceObjectUpdate);

                ShowDebugMsg("-------------------------------------------------");
                ShowDebugMsg("Update object index    : {0}", nObjectIndex);
                ShowDebugMsg("Update object name     : {0}", sObjectName);
                ShowDebugMsg("Usage                  : {0}", sObjectUsage);
                ShowDebugMsg("Loaded version         : {0}", sObjectVersion);
                ShowDebugMsg("Load state             : {0}", sObjectLoadState);
            }

            ShowDebugMsgNewLine();
        }

        /// <summary>
        /// Returns the device-side manufacturer id in the two-octet hex format, or an empty string
        /// when the device has no interface object; a null device throws ArgumentNullException.
        /// </summary>
        private string GetManufacturerIdFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                ushort          uwManufacturerId        = csInterfaceObjectDevice.ManufacturerId;
                sReturn                                 = string.Format(sFORMAT_2_OCTET_HEX, uwManufacturerId);
            }

            return sReturn;
        }

        /// <summary>
        /// The hardware type, hardware reference, serial number and software version getters below
        /// share one pattern: null device throws, missing interface object gives an empty string,
        /// otherwise the byte array goes through the shared helper with the "{0:X2}" byte format
        /// and a space separator.
        /// </summary>
        private string GetHardwareTypeFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                sReturn                                 = CSHelper.ConvertByteArrayToString(csInterfaceObjectDevice.HardwareType, 16, "{0:X2}", " ");
            }

            return sReturn;
        }

        private string GetHardwareReferenceFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                sReturn                                 = CSHelper.ConvertByteArrayToString(csInterfaceObjectDevice.HardwareReference, 16, "{0:X2}", " ");
            }

            return sReturn;
        }

        private string GetHardwareVersionFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                // The cast keeps only the low byte, which is then shown as "0x" plus two hex
                // digits, for example 3 as "0x03".
                byte                        ubHardwareVersion               = (byte) csInterfaceObjectDevice.HardwareVersion;
                sReturn                                                     = string.Format(sFORMAT_1_OCTET_HEX, ubHardwareVersion);
            }

            return sReturn;
        }

        private string GetSerialNumberFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                sReturn                                 = CSHelper.ConvertByteArrayToString(csInterfaceObjectDevice.SerialNumber, 16, "{0:X2}", " ");
            }

            return sReturn;
        }

        private string GetVersionFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                ushort          uwVersion               = csInterfaceObjectDevice.Version;
                sReturn                                 = string.Format(sFORMAT_2_OCTET_HEX, uwVersion);
            }

            return sReturn;
        }

        private string GetSwVersionFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                sReturn                                 = CSHelper.ConvertByteArrayToString(csInterfaceObjectDevice.SwVersion, 16, "{0:X2}", " ");
            }

            return sReturn;
        }

        /// <summary>
        /// Returns the raw build-id bytes, or an empty array when the device has no interface
        /// object; the callers below still check for null because BuildId itself is passed through
        /// unchanged.
        /// </summary>
        private byte[] GetBuildIdFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            byte[]          abReturn                = new byte[0];

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                abReturn                                = csInterfaceObjectDevice.BuildId;
            }

            return abReturn;
        }

        /// <summary>
        /// Empty for a null or zero-length build id; otherwise every byte is formatted as two hex
        /// digits through the shared helper.
        /// </summary>
        private string GetBuildIdAsHexFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            byte[] abBuildId                        = GetBuildIdFromInterfaceObjectDevice(_csDevice);
            if (abBuildId != null)
            {
                if (abBuildId.Length > 0)
                {
                    sReturn                             = CSHelper.ConvertByteArrayToString(abBuildId, 16, "{0:X2}", " ");
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Needs at least four bytes: the words read at offsets 0 and 2 form the sFORMAT_BUILD_ID
        /// string, so words 2 and 15 give "2.00015"; any bytes after the fourth are ignored and
        /// shorter ids give an empty string.
        /// </summary>
        private string GetBuildIdAsDecimalFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            byte[] abBuildId                        = GetBuildIdFromInterfaceObjectDevice(_csDevice);
            if (abBuildId != null)
            {
                if (abBuildId.Length >= 4)
                {
                    ushort          uwPart1                 = CSHelper.GetWordFromByteArray(abBuildId, 0);
                    ushort          uwPart2                 = CSHelper.GetWordFromByteArray(abBuildId, 2);

                    sReturn                                 = string.Format(sFORMAT_BUILD_ID, uwPart1, uwPart2);
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Returns the device's schema version in the two-octet hex format, or an empty string
        /// without an interface object.
        /// </summary>
        private string GetSchemaVersionFromInterfaceObjectDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            string          sReturn                 = string.Empty;

            IInterfaceObjectDevice      csInterfaceObjectDevice     = _csDevice.GetInterfaceObjectDevice();
            if (csInterfaceObjectDevice != null)
            {
                ushort          uwSchemaVersion         = csInterfaceObjectDevice.SchemaVersion;
                sReturn                                 = string.Format(sFORMAT_2_OCTET_HEX, uwSchemaVersion);
            }

            return sReturn;
        }

        /// <summary>
        /// These per-object getters throw ArgumentNullException for a null object and otherwise
        /// return one property as is or formatted.
        /// </summary>
        private int GetObjectIndexFromInterfaceObject(IInterfaceObject _interfaceObject)
        {
            if (_interfaceObject == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObject"));
            }

            return _interfaceObject.ObjectIndex;
        }

        private string GetObjectNameFromInterfaceObject(IInterfaceObject _interfaceObject)
        {
            if (_interfaceObject == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObject"));
            }

            return _interfaceObject.ObjectName;
        }

        private string GetUsageFromInterfaceObjectUpdate(IInterfaceObjectUpdate _interfaceObject)
        {
            if (_interfaceObject == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObject"));
            }

            var         eUsage     = _interfaceObject.Usage;
            // Combines the enum member name with its numeric value, so a usage member with value 2
            // would appear as its name followed by "(2)".
            return string.Format(sFORMAT_ENUM_VALUE, eUsage, (int) eUsage);
        }

        private string GetVersionFromInterfaceObject(IInterfaceObject _interfaceObject)
        {
            if (_interfaceObject == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObject"));
            }

            // The object's version uses the same two-octet hex format as the device-level version,
            // for example 258 as "0x0102".
            ushort      uwVersion       = _interfaceObject.Version;
            return string.Format(sFORMAT_2_OCTET_HEX, uwVersion);

        }

        private string GetLoadStateFromInterfaceObject(IInterfaceObject _interfaceObject)
        {
            if (_interfaceObject == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObject"));
            }

            return GetLoadStateString(_interfaceObject.LoadState);
        }

        /// <summary>
        /// Shows the enum member name followed by its numeric value padded to two digits, so a
        /// state with value 3 appears as its name plus "(03)"; the value is cast to byte before
        /// formatting.
        /// </summary>
        private string GetDeviceStateString(EnumDeviceState _eDeviceState)
        {
            string          sReturn                 = _eDeviceState.ToString();
            byte            ubValue                 = (byte) _eDeviceState;

            return string.Format("{0} ({1:D2})", sReturn, ubValue);
        }

        /// <summary>
        /// Same name-plus-two-digit-value layout as GetDeviceStateString, applied to the load state
        /// of an interface object.
        /// </summary>
        private string GetLoadStateString(EnumbLoadState _eLoadState)
        {
            string          sReturn                 = _eLoadState.ToString();
            byte            ubValue                 = (byte) _eLoadState;

            return string.Format("{0} ({1:D2})", sReturn, ubValue);
        }


        #endregion

        #region Debug Ausgaben
        /// <summary>
        /// Still goes through the full message path, so the blank line carries a time stamp and
        /// separator like any other message.
        /// </summary>
        private void ShowDebugMsgNewLine()
        {
            ShowDebugMsg(string.Empty);
        }

        /// <summary>
        /// Central output path: formats, prefixes the local time stamp, appends the line to the
        /// text box and, when _fSend is true, passes the same time-stamped text to
        /// SendMessageToClient.
        /// </summary>
        public void ShowDebugMsg(bool _fSend, string _sFormat, params object[] _obj)
        {
            // format
            string      sMessage           = _sFormat;
            // Without arguments the format string is used verbatim, so a message containing
            // literal braces, such as a byte dump, is not run through string.Format and cannot
            // fail there.
            if (_obj != null && _obj.Length > 0)
            {
                try
                {
                    sMessage            = string.Format(_sFormat, _obj);
                }
                catch (Exception ex)
                {
                    // A format error does not escape; the exception message replaces the text and
                    // is logged in its place, so ShowDebugMsg("{1}", x) logs the error message
                    // rather than throwing.
                    sMessage            = ex.Message;
                }
            }

            // adjust text
            sMessage            = PrependTimeStamp(sMessage);

            // show uncoded text in window
            AppendMessageToTextBox(sMessage);

            if (_fSend)
            {
                SendMessageToClient(sMessage);
            }
        }

        /// <summary>
        /// Default overload used by the show handlers; it always requests sending.
        /// </summary>
        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            ShowDebugMsg(true, _sFormat, _obj);
        }

        /// <summary>
        /// Used by the remote-function handlers and by FireEventRemoteAcknowledge, so their trace
        /// lines appear locally without being passed to SendMessageToClient.
        /// </summary>
        public void ShowDebugMsgWithoutSend(string _sFormat, params object[] _obj)
        {
            ShowDebugMsg(false, _sFormat, _obj);
        }

        /// <summary>
        /// Can be called from any thread: off the UI thread it re-invokes itself through the text
        /// box's Dispatcher and waits for that call to finish, so lines keep the order in which
        /// they were produced.
        /// </summary>
        private void AppendMessageToTextBox(string _sMessage)
        {
            if (tbMessages.Dispatcher.CheckAccess() == false)
            {
                tbMessages.Dispatcher.Invoke(new Action<string>(AppendMessageToTextBox), _sMessage);
                return;
            }

            // The text box is made non-focusable only for the duration of the append and then
            // restored to its previous setting.
            bool        fFocusStatus    = tbMessages.Focusable;
            tbMessages.Focusable        = false;
            tbMessages.AppendText(_sMessage + sNEW_LINE);
            tbMessages.Focusable        = fFocusStatus;
        }

        /// <summary>
        /// Formats with sFORMAT_TIME_STAMP, which fixes the field order and zero padding regardless
        /// of culture defaults.
        /// </summary>
        private string GetDateTimeAsTimeStampString(DateTime _dt)
        {
            return _dt.ToString(sFORMAT_TIME_STAMP);
        }

        /// <summary>
        /// Uses local time from DateTime.Now, so every line begins with the moment it was logged
        /// followed by ": ".
        /// </summary>
        private string PrependTimeStamp(string _sMessage)
        {
            return GetDateTimeAsTimeStampString(DateTime.Now) + sSEPARATOR_TIME_STAMP + _sMessage;
        }

        private string AppendCommunicationState(bool _fSend, string _sMessage)
        {
            return _sMessage;
        }
        #endregion

        #endregion
    }
}
