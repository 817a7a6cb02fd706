/*
 * Builds a WPF panel for preparing a firmware update on the devices currently selected in a device
 * manager. The user picks a firmware version, a download priority, an update type and, for manual
 * updates, an optional scheduled date and time; button clicks and choices are passed on to
 * listeners through events. Init must supply the device and update-data managers before UpdateView
 * is called. UpdateView reads the selection, rebuilds the version combo box and then sets the
 * visibility and enabled state of every part from a few flags. The selection handlers recompute
 * the same parts. An update counter mutes the selection and priority events while the view
 * rebuilds itself, and the scheduled time is kept in one nullable field that the date picker and
 * time control write into.
 */
#region Using

using Dratalix.CS.Controls;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using Dratalix.CS.ServiceApp.Helper;
using Dratalix.CS.ServiceApp.Properties;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

#endregion // Using

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class PrepareUpdateView : UserControl, IIsUpdatable
    {
        #region Constants

        /// <summary>
        /// Key of the single "latest version" entry offered when several devices are selected.
        /// Because it is null, GetSelectedFirmwareVersion returns null both for this entry and when
        /// nothing is selected.
        /// </summary>
        private readonly ushort? wnFW_VERSION_USE_LATEST_VERSION = null;
        /// <summary>
        /// Key of the "reset to factory settings" entry that closes every rebuilt version list.
        /// GetSelectedFirmwareVersionAndCheckForDevice also returns it when the selected version is
        /// not valid for a device.
        /// </summary>
        private const ushort wFW_VERSION_RESET_TO_FACTORY_SETTINGS = 0xFFFF;

        #endregion // Constants

        #region Data

        /// <summary>
        /// Static, so every instance of this control locks on the same object, while each instance
        /// keeps its own counter.
        /// </summary>
        private static readonly Object m_lockObject = new Object();

        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate. While it is above zero,
        /// FireEventSelectedFWVersionChanged and FireEventSelectedDLPriorityChanged return without
        /// raising anything.
        /// </summary>
        private int m_nUpdateCounter;

        /// <summary>
        /// Suffix texts used in entry labels. Empty strings add no suffix at all, because
        /// GetTextExtDropDownElementVersionFW skips empty parts.
        /// </summary>
        private string m_sTextExtLatestVersion;
        private string m_sTextExtVersionToActivate;

        #endregion // Data

        #region Definition und initialisation

        /// <summary>
        /// Raised after the version combo box selection changes, unless an update is running. The
        /// argument is the entry key: null for latest, 0xFFFF for reset, otherwise a version.
        /// </summary>
        public event EventHandler<SelectedFWVersionChangedEventArgs> SelectedFWVersionChanged;
        public event EventHandler<SelectedDLPriorityChangedEventArgs> SelectedDLPriorityChanged;
        /// <summary>
        /// The three button events pass on the routed click arguments unchanged and are never muted
        /// by the update counter.
        /// </summary>
        public event EventHandler<RoutedEventArgs> BtnStartDLClick;
        public event EventHandler<RoutedEventArgs> BtnStartFactoryResetClick;
        public event EventHandler<RoutedEventArgs> BtnStartUpdateClick;

        /// <summary>
        /// Read when UpdateViewSelectFWComboBox builds labels, so it must be set before UpdateView.
        /// A later change does not relabel existing entries, but GetSelectedApplikationVersion
        /// reads it at call time.
        /// </summary>
        public string TextExtLatestVersion
        {
            get
            {
                return m_sTextExtLatestVersion;
            }

            set
            {
                m_sTextExtLatestVersion = value;
            }
        }

        /// <summary>
        /// Like TextExtLatestVersion, this is read while labels are built. It marks an entry whose
        /// version is already loaded on a device in state dsOpenUpdate.
        /// </summary>
        public string TextExtVersionToActivate
        {
            get
            {
                return m_sTextExtVersionToActivate;
            }

            set
            {
                m_sTextExtVersionToActivate = value;
            }
        }

        /// <summary>
        /// Both managers stay null until Init. UpdateView, the version selection handler and the
        /// version checks throw InvalidOperationException without them.
        /// </summary>
        private IDeviceManager m_deviceManager;
        private IUpdateDataManager m_updateDataManager;
        /// <summary>
        /// Scheduled date and time. It stays null until GetSchedulerDateTime first fills it with
        /// the current time or a control handler stores a value.
        /// </summary>
        private DateTime? m_dtnScheduler;

        /// <summary>
        /// Selecting the default update type in InitControls already runs
        /// OnCbUpdateType_SelectionChanged, which needs no manager. Any later selection in the
        /// version combo box does need Init first.
        /// </summary>
        public PrepareUpdateView()
        {
            // This call is required by the designer.
            InitializeComponent();

            // Add any initialization after the InitializeComponent() call.
            m_nUpdateCounter = 0;

            this.m_sTextExtLatestVersion = string.Empty;
            this.m_sTextExtVersionToActivate = string.Empty;

            // Left unset here. InitPrepareUpdateSchedulerDateTime then fills the date and time
            // controls, and the date picker handler it subscribed can store a value during that
            // step.
            SetSchedulerDateTime(null);

            InitControls();
        }

        /// <summary>
        /// Calls nest: each BeginUpdate needs a matching EndUpdate before events flow again.
        /// </summary>
        public void BeginUpdate()
        {
            lock (m_lockObject)
            {
                m_nUpdateCounter++;
            }
        }

        /// <summary>
        /// Reads the counter under the shared lock. A value above zero means a rebuild is in
        /// progress.
        /// </summary>
        public bool IsUpdating()
        {
            bool fRetVal = false;

            lock (m_lockObject)
            {
                fRetVal = m_nUpdateCounter > 0;
            }
            return fRetVal;
        }

        /// <summary>
        /// A call while the counter is zero does nothing, so the counter never drops below zero.
        /// </summary>
        public void EndUpdate()
        {
            if (IsUpdating())
            {
                lock (m_lockObject)
                {
                    m_nUpdateCounter--;
                }
            }
        }

        /// <summary>
        /// Both arguments are required. The managers are only stored here; nothing is loaded until
        /// UpdateView.
        /// </summary>
        public void Init(IDeviceManager _deviceManager, IUpdateDataManager _updateDataManager)
        {
            if (_deviceManager == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_deviceManager)));
            }
            if (_updateDataManager == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_updateDataManager)));
            }

            m_deviceManager = _deviceManager;
            m_updateDataManager = _updateDataManager;
        }

        /// <summary>
        /// Items in the version combo box are KeyValuePair&lt;ushort?,
        /// DropDownElementVersionFW&gt;. SelectedValuePath "Key" yields the version key, and
        /// DisplayMemberPath shows the entry's FirmwareVersionToShow.
        /// </summary>
        private void InitControls()
        {
            cbVersionFW.DropDownOpened += OnCbVersionFW_DropDownOpened;
            cbVersionFW.SelectionChanged += OnCbVersionFW_SelectionChanged;
            cbVersionFW.SelectedValuePath = "Key";
            cbVersionFW.DisplayMemberPath = "Value.FirmwareVersionToShow";

            // A shared group name makes the two radio buttons mutually exclusive. Both report to
            // the same handler.
            string sRbDLPrioGroupName = "M021B-A028A:rbgDLPrio";
            rbDLPrioLow.GroupName = sRbDLPrioGroupName;
            rbDLPrioHigh.GroupName = sRbDLPrioGroupName;

            rbDLPrioLow.Checked += OnRbDownloadPrio_Checked;
            rbDLPrioHigh.Checked += OnRbDownloadPrio_Checked;

            cbUpdateType.SelectionChanged += OnCbUpdateType_SelectionChanged;
            cbUpdateType.SelectedValuePath = "Key";
            cbUpdateType.DisplayMemberPath = "Value";
            // Each entry pairs an EnumUpdateType with its resource text. Setting index 1 raises
            // OnCbUpdateType_SelectionChanged, subscribed just above, which shows the scheduler
            // grid for manual updates.
            cbUpdateType.Items.Clear();
            cbUpdateType.Items.Add(new KeyValuePair<EnumUpdateType, string>(EnumUpdateType.DownloadAndAutoUpdate, Properties.Resources.sCbUpdateTypeFWDownloadAutoUpdate));
            cbUpdateType.Items.Add(new KeyValuePair<EnumUpdateType, string>(EnumUpdateType.DownloadAndManualUpdate, Properties.Resources.sCbUpdateTypeFWDownloadManualUpdate));
            cbUpdateType.SelectedIndex = 1; // Default-Selection: EnumUpdateType.DownloadAndManualUpdate

            // Set before the handlers are attached, so this initial state runs no scheduler logic.
            cbSchedulerActivate.IsChecked = false;
            cbSchedulerActivate.Checked += OnCbScheduler_Checked;
            cbSchedulerActivate.Unchecked += OnCbScheduler_Unchecked;

            // The date/time panel stays hidden until the scheduler checkbox is checked.
            spSchedulerDateTime.Visibility = Visibility.Hidden;
            InitPrepareUpdateSchedulerDateTime();

            btnStartDL.Click += OnBtnStartDL_Click;
            btnStartFactoryReset.Click += OnBtnStartFactoryReset_Click;
            btnStartUpdate.Click += OnBtnStartUpdate_Click;
        }

        /// <summary>
        /// Sets the checkbox without running its handlers. OnCbScheduler_Checked/Unchecked call
        /// UpdateViewScheduler, which calls this method, so a change made with the handlers
        /// attached would re-enter that path. A null checkbox is ignored.
        /// </summary>
        private void InitSchedulerCheckBoxChecked(CheckBox _chkbx, bool? _fnChecked)
        {
            if (_chkbx == null)
            {
                return;
            }

            // Abmelden des Event um Funktion ohne Auswirkung zu starten -> Anmelden des Event erfolgt unten nach dem Status setzen
            _chkbx.Checked -= OnCbScheduler_Checked;
            _chkbx.Unchecked -= OnCbScheduler_Unchecked;

            // A null value leaves the box indeterminate, which IsSchedulerEnabled treats as off.
            _chkbx.IsChecked = _fnChecked;

            // Event für die checkbox zum Start der Sperrzeit anmelden
            _chkbx.Checked += OnCbScheduler_Checked;
            _chkbx.Unchecked += OnCbScheduler_Unchecked;
        }

        #endregion // Definition und initialisation

        #region Methoden (public)

        /// <summary>
        /// Returns the root border of the panel. Hide hides only this border, not the UserControl
        /// itself.
        /// </summary>
        public Border GetView()
        {
            return this.bdrPrepareUpdateView;
        }

        public void Hide()
        {
            GetView().Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Used by UpdateViewUpdateFWButtons and open to callers, for example to disable the button
        /// during a download.
        /// </summary>
        public void EnableBtnStartUpdate(bool _fEnabled)
        {
            this.btnStartUpdate.IsEnabled = _fEnabled;
        }

        public Button GetBtnStartUpdate()
        {
            return this.btnStartUpdate;
        }

        /// <summary>
        /// Returns null for no selection and for the "latest version" entry, 0xFFFF for the reset
        /// entry, otherwise the entry's version.
        /// </summary>
        public ushort? GetSelectedFirmwareVersion()
        {
            return GetFirmwareVersionFromComboBoxItem(cbVersionFW.SelectedItem);
        }

        private ushort? GetFirmwareVersionFromComboBoxItem(object _cbItem)
        {
            ushort? wnRetVersion = null;
            if (_cbItem != null)
            {
                // The cast requires the item to be the pair type that UpdateViewSelectFWComboBox
                // inserts. A null key passes through as null.
                KeyValuePair<ushort?, DropDownElementVersionFW> keyvaluepair = (KeyValuePair<ushort?, DropDownElementVersionFW>)_cbItem;
                if (keyvaluepair.Key != null)
                {
                    wnRetVersion = (ushort)keyvaluepair.Key;
                }
            }
            return wnRetVersion;
        }

        public EnumUpdateType GetSelectedUpdateType()
        {
            return GetSelectedUpdateTypeFromComboBoxItem(cbUpdateType.SelectedItem);
        }

        /// <summary>
        /// Falls back to DownloadAndManualUpdate when nothing is selected, matching the default
        /// picked in InitControls.
        /// </summary>
        private EnumUpdateType GetSelectedUpdateTypeFromComboBoxItem(object _cbItem)
        {
            EnumUpdateType eRetUpdateType = EnumUpdateType.DownloadAndManualUpdate;
            if (_cbItem != null)
            {
                eRetUpdateType = ((KeyValuePair<EnumUpdateType, string>)_cbItem).Key;
            }
            return eRetUpdateType;
        }

        /// <summary>
        /// Checks the device argument, then validates the current combo box choice against that
        /// device.
        /// </summary>
        public ushort? GetSelectedFirmwareVersionAndCheckForDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_csDevice)));
            }
            return GetSelectedFirmwareVersionAndCheckForDevice(_csDevice, GetSelectedFirmwareVersion());
        }

        /// <summary>
        /// A null version (latest) is returned unchanged. The reset key is returned as-is, and any
        /// version the update data manager rejects for the device is turned into 0xFFFF. For
        /// example, a selected 0x0203 that is invalid for the device comes back as 0xFFFF.
        /// Short-circuit evaluation means the reset key is never passed to
        /// IsValidFirmwareAppVersionForDevice.
        /// </summary>
        private ushort? GetSelectedFirmwareVersionAndCheckForDevice(ICSDevice _csDevice, ushort? _wnSelectedFirmwareVersion)
        {
            if (m_updateDataManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_updateDataManager)));
            }

            ushort? wnRetVersion = _wnSelectedFirmwareVersion;
            if (_wnSelectedFirmwareVersion != null)
            {
                if (IsVersionForResetToFactorySettings(_wnSelectedFirmwareVersion) || !m_updateDataManager.IsValidFirmwareAppVersionForDevice(_csDevice, (ushort)wnRetVersion))
                {
                    wnRetVersion = wFW_VERSION_RESET_TO_FACTORY_SETTINGS;
                }
            }
            return wnRetVersion;
        }

        /// <summary>
        /// Returns the plain version text of the selected entry, with the "latest" suffix appended
        /// when VersionIsLatest is set. For example, "1.2.3" with suffix "latest" gives "1.2.3
        /// (latest)". The latest and reset entries carry a null FirmwareVersion, so null is
        /// returned for them.
        /// </summary>
        public string GetSelectedApplikationVersion()
        {
            string sRetVersion = null;
            if (cbVersionFW.SelectedItem != null)
            {
                KeyValuePair<ushort?, DropDownElementVersionFW> keyvaluepair = (KeyValuePair<ushort?, DropDownElementVersionFW>)cbVersionFW.SelectedItem;
                if (keyvaluepair.Value != null)
                {
                    sRetVersion = keyvaluepair.Value.FirmwareVersion;
                    if (keyvaluepair.Value.VersionIsLatest)
                    {
                        sRetVersion += GetTextExtDropDownElementVersionFW(m_sTextExtLatestVersion, null);
                    }
                }
            }
            return sRetVersion;
        }

        /// <summary>
        /// Defaults to EnumDownloadPriority.Hight and switches to Low only when the low radio
        /// button is checked. Neither button checked therefore counts as high.
        /// </summary>
        public EnumDownloadPriority GetSelectedDownloadPriority()
        {
            EnumDownloadPriority eRetPrio = EnumDownloadPriority.Hight;
            if (rbDLPrioLow.IsChecked.HasValue ? rbDLPrioLow.IsChecked.Value : false)
            {
                eRetPrio = EnumDownloadPriority.Low;
            }
            return eRetPrio;
        }

        #region PrepareUpdateSchedulerDateTime

        /// <summary>
        /// The date picker blocks days before the moment this runs. The handler is attached before
        /// the controls are filled, so filling them can already store a scheduled time. The time is
        /// taken over only when the time control loses focus.
        /// </summary>
        private void InitPrepareUpdateSchedulerDateTime()
        {
            dpSchedulerDate.DisplayDateStart = DateTime.Now;
            dpSchedulerDate.SelectedDateChanged += OnDatePickerScheduler_SelectedDateChanged;

            tcSchedulerTime.LostFocus += OnTimeControlSchedulerTime_LostFocus;

            SetPrepareUpdateSchedulerDateTime(null);
        }

        /// <summary>
        /// A null selection (none, or the latest entry) gives false without asking the update data
        /// manager. Any other key is passed to IsFirmwareForDowndate.
        /// </summary>
        public bool IsSelectedFirmwareVersionForDowndate()
        {
            if (m_updateDataManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_updateDataManager)));
            }
            bool fRetVal = false;
            ushort? wnVersion = GetSelectedFirmwareVersion();
            if (wnVersion != null)
            {
                fRetVal = m_updateDataManager.IsFirmwareForDowndate((ushort)wnVersion);
            }
            return fRetVal;
        }

        /// <summary>
        /// A null version is never a reset. Only the exact key 0xFFFF is.
        /// </summary>
        public bool IsVersionForResetToFactorySettings(ushort? _wnFirmwareVersion)
        {
            return _wnFirmwareVersion != null ? ((ushort)_wnFirmwareVersion == wFW_VERSION_RESET_TO_FACTORY_SETTINGS) : false;
        }

        /// <summary>
        /// Nullable equality against the null constant: true for null, false for every actual
        /// version, including 0xFFFF.
        /// </summary>
        public bool IsVersionForUseLatestVersion(ushort? _wnFirmwareVersion)
        {
            return _wnFirmwareVersion == wnFW_VERSION_USE_LATEST_VERSION;
        }

        /// <summary>
        /// Hides or shows the whole scheduler grid. The inner date/time panel is handled separately
        /// in UpdateViewScheduler.
        /// </summary>
        private void HidePrepareUpdateScheduler()
        {
            gridScheduler.Visibility = Visibility.Hidden;
        }

        private void ShowPrepareUpdateScheduler()
        {
            gridScheduler.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A null time, or one already in the past, is replaced by the current time. This sets the
        /// controls and, once a time is stored, also writes the shown date and time to m_dtnScheduler.
        /// </summary>
        private void SetPrepareUpdateSchedulerDateTime(DateTime? _dtnScheduler)
        {
            if ((_dtnScheduler == null) || ((DateTime)_dtnScheduler < DateTime.Now))
            {
                _dtnScheduler = DateTime.Now;
            }
            dpSchedulerDate.SelectedDate = ((DateTime)_dtnScheduler).Date;
            tcSchedulerTime.Hours = ((DateTime)_dtnScheduler).Hour;
            tcSchedulerTime.Minutes = ((DateTime)_dtnScheduler).Minute;
            // Skipped while nothing is stored, so calling this only fills the controls. The check
            // happens after the date picker is set, so a value stored by its change handler is
            // seen here.
            if (m_dtnScheduler != null)
            {
                // Drops seconds and smaller parts. For example, 14:37:52 is stored as 14:37:00.
                SetSchedulerDateTime(((DateTime)_dtnScheduler).Date + new TimeSpan(((DateTime)_dtnScheduler).Hour, ((DateTime)_dtnScheduler).Minute, 0));
            }
        }
        #endregion // PrepareUpdateSchedulerDateTime

        /// <summary>
        /// InProgress swaps the duration text for the progress image. Every other state shows the
        /// text.
        /// </summary>
        public void SetDurationState(EnumControlState _eControlState)
        {
            if (_eControlState == EnumControlState.InProgress)
            {
                tbDurationValue.Visibility = Visibility.Hidden;
                ccImgDurationStateInProgress.Visibility = Visibility.Visible;
            }
            else
            {
                tbDurationValue.Visibility = Visibility.Visible;
                ccImgDurationStateInProgress.Visibility = Visibility.Hidden;
            }
        }

        public void SetDurationValue(TimeSpan _tsDuration)
        {
            SetDurationValue(tbDurationValue, _tsDuration);
        }

        /// <summary>
        /// The text is built in whole-minute units by HelperViews.GenerateTimeDurationString.
        /// </summary>
        private void SetDurationValue(TextBlock _tbDurationValue, TimeSpan _tsDuration)
        {
            // Ausgabe, welche nur im Minutentakt aktualisiert werden soll
            _tbDurationValue.Text = HelperViews.GenerateTimeDurationString(_tsDuration, EnumTimeDurationUnit.Minutes);
        }

        /// <summary>
        /// Lazily stores the current time on first access. Later calls return that same stored
        /// instant instead of a newer time.
        /// </summary>
        public DateTime GetSchedulerDateTime()
        {
            if (m_dtnScheduler == null)
            {
                SetSchedulerDateTime(DateTime.Now);
            }
            return ((DateTime)m_dtnScheduler);
        }

        /// <summary>
        /// Replaces the date and keeps the stored time of day. For example, stored day A at 10:30
        /// and day B picked gives day B at 10:30.
        /// </summary>
        private void SetSchedulerDate(DateTime _dtDate)
        {
            DateTime dtScheduler = GetSchedulerDateTime();
            dtScheduler = _dtDate.Date + dtScheduler.TimeOfDay;
            SetSchedulerDateTime(dtScheduler);
        }

        private void SetSchedulerDateTime(DateTime? _dtnScheduler)
        {
            m_dtnScheduler = _dtnScheduler;
        }

        /// <summary>
        /// A negative argument keeps the stored part. For example, stored 09:15 with (-1, 40) gives
        /// 09:40. Seconds are always reset to zero.
        /// </summary>
        private void SetSchedulerTime(int _nHours, int _nMinutes)
        {
            DateTime dtScheduler = GetSchedulerDateTime();

            int hours = dtScheduler.Hour;
            int minutes = dtScheduler.Minute;
            if (_nHours > -1)
            {
                hours = _nHours;
            }
            if (_nMinutes > -1)
            {
                minutes = _nMinutes;
            }
            TimeSpan tsTimeChange = new TimeSpan(hours, minutes, 0);
            dtScheduler = dtScheduler.Date + tsTimeChange;

            SetSchedulerDateTime(dtScheduler);
        }

        #region Update

        /// <summary>
        /// Rebuilding the combo box changes its selection and so runs
        /// OnCbVersionFW_SelectionChanged midway. The update counter mutes that handler's event,
        /// and UpdateViewParts below then overwrites the parts it set, using the flags from the
        /// rebuild.
        /// </summary>
        public void UpdateView()
        {
            if (m_deviceManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_deviceManager)));
            }

            this.BeginUpdate();

            List<ICSDevice> liSelectedDevices = new List<ICSDevice>();
            // The device manager fills the list passed by reference with the selected devices from
            // its cache.
            m_deviceManager.GetSelectedDevicesFromCache(ref liSelectedDevices);
            UpdateViewInstalledFW(liSelectedDevices);

            bool fFWDownloadAvailable = false;
            bool fResetToFactorySettings = false;
            UpdateViewSelectFWComboBox(liSelectedDevices, out fFWDownloadAvailable, out fResetToFactorySettings);

            // An update is offered when CSDeviceManager.HasDevice finds a selected device in state
            // dsOpenUpdate.
            bool fFWUpdateAvailable = CSDeviceManager.HasDevice(liSelectedDevices, null, EnumDeviceState.dsOpenUpdate);
            UpdateViewParts(fFWDownloadAvailable, fFWUpdateAvailable, fResetToFactorySettings);

            this.EndUpdate();
        }

        /// <summary>
        /// Recomputes every part from three flags. The scheduler is shown only when a download is
        /// available and the update type is manual, and the current checkbox state decides the
        /// date/time panel.
        /// </summary>
        private void UpdateViewParts(bool _fFWDownloadAvailable, bool _fFWUpdateAvailable, bool _fResetToFactorySettings = false)
        {
            UpdateViewPriority(_fFWDownloadAvailable);
            UpdateViewUpdateType(_fFWDownloadAvailable);

            // Scheduler
            EnumUpdateType eSelectedUpdateType = GetSelectedUpdateType();
            UpdateViewScheduler(_fFWDownloadAvailable, eSelectedUpdateType == EnumUpdateType.DownloadAndManualUpdate, IsSchedulerEnabled());

            // Duration
            UpdateViewDuration(_fFWDownloadAvailable, _fResetToFactorySettings);

            // Download FW
            UpdateViewDownloadFW(_fFWDownloadAvailable);

            // Update FW
            UpdateViewUpdateFW(_fFWUpdateAvailable);

            // Reset to factory settings
            UpdateViewFactoryReset(_fResetToFactorySettings);
        }

        /// <summary>
        /// An indeterminate checkbox counts as off.
        /// </summary>
        public bool IsSchedulerEnabled()
        {
            if (cbSchedulerActivate.IsChecked == null)
            {
                return false;
            }
            return (bool)cbSchedulerActivate.IsChecked;
        }

        /// <summary>
        /// A null or empty list leaves the panel as it was. Two or more devices hide it, and one
        /// device shows it only when its installed version text is non-empty.
        /// </summary>
        private void UpdateViewInstalledFW(List<ICSDevice> _liSelectedDevices)
        {
            if (_liSelectedDevices == null || (_liSelectedDevices.Count == 0))
            {
                return;
            }

            this.spInstalledFW.Visibility = Visibility.Hidden;

            if (_liSelectedDevices.Count == 1)
            {
                string sInstalledApplicationVersion = _liSelectedDevices.First().GetInstalledApplicationVersion();
                if (!string.IsNullOrEmpty(sInstalledApplicationVersion))
                {
                    this.spInstalledFW.Visibility = Visibility.Visible;
                    this.lbInstalledFWValue.Content = sInstalledApplicationVersion;
                }
            }
        }

        /// <summary>
        /// For a null or empty list, both flags are false and the combo box keeps its old items.
        /// Otherwise the list is rebuilt inside the marked block, and the combo box is disabled
        /// until it is full.
        /// </summary>
        private void UpdateViewSelectFWComboBox(List<ICSDevice> _liSelectedDevices, out bool _fFWDownloadAvailable, out bool _fResetToFactorySettings)
        {
            if (m_deviceManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_deviceManager)));
            }
            if (m_updateDataManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_updateDataManager)));
            }

            _fFWDownloadAvailable = false;
            _fResetToFactorySettings = false;
            if (_liSelectedDevices == null || (_liSelectedDevices.Count == 0))
            {
                return;
            }

            bool fRet_FWDownloadAvailable = false;
            bool fRet_ForResetToFactorySettings = false;

            this.spSelectVersionFW.Visibility = Visibility.Hidden;

            ///////////////////////////////////
            // BEGIN BLOCK
            ///////////////////////////////////
            this.cbVersionFW.IsEnabled = false;
            // Clearing the selection before Items.Clear raises SelectionChanged with no added
            // item.
            this.cbVersionFW.SelectedIndex = -1;    // Bei '-1' wird nichts selektiert, bei '0' wird das erste Element selektiert, wenn eines vorhanden ist.
            this.cbVersionFW.Items.Clear();

            // With exactly one device, entries come from that device's firmware data. With several
            // devices, only a generic "latest version" entry can appear.
            if (_liSelectedDevices.Count == 1)
            {
                List<IUpdateDataEntrySoftwareApp> liAvailableFWVersions = new List<IUpdateDataEntrySoftwareApp>();
                List<IUpdateDataEntrySoftwareApp> liAvailableAndLoadableFWVersions = new List<IUpdateDataEntrySoftwareApp>();
                // The update data manager fills two lists by reference: available versions, and
                // versions that are both available and loadable.
                m_updateDataManager.GetFirmwareDataInfoForDevice(_liSelectedDevices.First(), ref liAvailableFWVersions, ref liAvailableAndLoadableFWVersions);

                bool fAvailableFWVersions = liAvailableFWVersions.Count > 0;
                bool fAvailableAndLoadableFWVersions = liAvailableAndLoadableFWVersions.Count > 0;

                if (fAvailableAndLoadableFWVersions || fAvailableFWVersions)
                {
                    fRet_FWDownloadAvailable = true;
                    List<KeyValuePair<ushort?, DropDownElementVersionFW>> liEntries2Sort = new List<KeyValuePair<ushort?, DropDownElementVersionFW>>();

                    bool fIsAlreadyLoaded;

                    ICSDevice csDevice = _liSelectedDevices.First();
                    ushort? wnLoadedFirmwareVersion = csDevice.GetLoadedFirmwareVersion();
                    foreach (IUpdateDataEntrySoftwareApp updateDataEntrySoftwareApp in liAvailableAndLoadableFWVersions)
                    {
                        ushort wFirmwareVersion = updateDataEntrySoftwareApp.Version;

                        // check if this version is already loaded
                        fIsAlreadyLoaded = false;
                        // Flagged as loaded only when the version equals the device's loaded
                        // version and the device is in state dsOpenUpdate. A null loaded version
                        // never matches.
                        if (wnLoadedFirmwareVersion != null && (wFirmwareVersion == wnLoadedFirmwareVersion && (csDevice.Info.State == EnumDeviceState.dsOpenUpdate)))
                        {
                            fIsAlreadyLoaded = true;
                        }

                        string sFirmwareVersion = m_updateDataManager.GetSWVersionFromUpdateData(updateDataEntrySoftwareApp);
                        string sFirmwareVersionToShow = sFirmwareVersion;
                        DropDownElementVersionFW dropDownElementVersionFW = new DropDownElementVersionFW(sFirmwareVersion, sFirmwareVersionToShow, fIsAlreadyLoaded);
                        liEntries2Sort.Add(new KeyValuePair<ushort?, DropDownElementVersionFW>(wFirmwareVersion, dropDownElementVersionFW));
                    }

                    // Same as the loop above, for the list of available versions. Entries from
                    // both lists go into the same list before sorting.
                    foreach (IUpdateDataEntrySoftwareApp updateDataEntrySoftwareApp in liAvailableFWVersions)
                    {
                        ushort wFirmwareVersion = updateDataEntrySoftwareApp.Version;

                        // check if this version is already loaded
                        fIsAlreadyLoaded = false;
                        if (wnLoadedFirmwareVersion != null && (wFirmwareVersion == wnLoadedFirmwareVersion && (csDevice.Info.State == EnumDeviceState.dsOpenUpdate)))
                        {
                            fIsAlreadyLoaded = true;
                        }

                        string sFirmwareVersion = m_updateDataManager.GetSWVersionFromUpdateData(updateDataEntrySoftwareApp);
                        string sFirmwareVersionToShow = sFirmwareVersion;
                        DropDownElementVersionFW dropDownElementVersionFW = new DropDownElementVersionFW(sFirmwareVersion, sFirmwareVersionToShow, fIsAlreadyLoaded);
                        liEntries2Sort.Add(new KeyValuePair<ushort?, DropDownElementVersionFW>(wFirmwareVersion, dropDownElementVersionFW));
                    }

                    if (liEntries2Sort.Count > 0)
                    {
                        // Sort by version, newest first
                        liEntries2Sort.Sort((kvp1, kvp2) =>
                        {
                            // Both versions are compared after GetVersionWithoutDowndateFlag. The
                            // comparison is negated so the highest sorts first: with values 258
                            // and 513, 513 comes first. A null key would map to 0xFFFF.
                            ushort wVersion1 = (kvp1.Key != null) ? m_updateDataManager.GetVersionWithoutDowndateFlag((ushort)kvp1.Key) : (ushort)0xFFFF;
                            ushort wVersion2 = (kvp2.Key != null) ? m_updateDataManager.GetVersionWithoutDowndateFlag((ushort)kvp2.Key) : (ushort)0xFFFF;
                            return -StringComparer.OrdinalIgnoreCase.Compare(wVersion1, wVersion2);
                        });

                        // Index 0 is the highest version after sorting. Entries with a null
                        // element are added without a suffix.
                        for (int i = 0; i < liEntries2Sort.Count; i++)
                        {
                            KeyValuePair<ushort?, DropDownElementVersionFW> entry2 = liEntries2Sort[i];
                            if (entry2.Value != null)
                            {
                                string sTextExtLatestVersion = string.Empty;
                                string sTextExtVersionToActivate = string.Empty;

                                // The newest entry is marked latest and gets the latest suffix
                                // only if the loadable list is non-empty. If it is also loaded,
                                // both suffixes are combined, as " (latest / activate)".
                                if (i == 0)     // neueste Version
                                {
                                    if (fAvailableAndLoadableFWVersions)
                                    {
                                        entry2.Value.VersionIsLatest = true;
                                        sTextExtLatestVersion = GetTextExtDropDownElementVersionFW(m_sTextExtLatestVersion, null);
                                        if (entry2.Value.VersionIsLoaded == true)
                                        {
                                            sTextExtLatestVersion = GetTextExtDropDownElementVersionFW(m_sTextExtLatestVersion, m_sTextExtVersionToActivate);
                                        }
                                    }
                                    else
                                    {
                                        // nur auf Device verfügbare FW-Version
                                        if (entry2.Value.VersionIsLoaded == true)
                                        {
                                            sTextExtVersionToActivate = GetTextExtDropDownElementVersionFW(null, m_sTextExtVersionToActivate);
                                        }
                                    }
                                }
                                else
                                {
                                    // Wenn eine ältere FW-Version im Pfad zu den Updatedateien vorhanden ist, soll diese ausgewählt werden können.
                                    if (entry2.Value.VersionIsLoaded == true)
                                    {
                                        sTextExtVersionToActivate = GetTextExtDropDownElementVersionFW(null, m_sTextExtVersionToActivate);
                                    }
                                }

                                // Suffixes are appended to a freshly created element, so they do
                                // not pile up across rebuilds.
                                if (!string.IsNullOrEmpty(sTextExtLatestVersion))
                                {
                                    entry2.Value.FirmwareVersionToShow += sTextExtLatestVersion;
                                }
                                if (!string.IsNullOrEmpty(sTextExtVersionToActivate))
                                {
                                    entry2.Value.FirmwareVersionToShow += sTextExtVersionToActivate;
                                }
                            }
                            this.cbVersionFW.Items.Add(entry2);
                        }

                    }
                }
            }
            else
            {
                // With several devices, the single "latest version" entry with the null key is
                // added only if some selected device is in an update or open-update state.
                fRet_FWDownloadAvailable = m_deviceManager.HasSelectedDeviceWithStateUpdateOrOpenUpdate();
                if (fRet_FWDownloadAvailable)
                {
                    this.cbVersionFW.IsEnabled = true;

                    string sText_LatestVersion = Properties.Resources.sLatestVersion;
                    DropDownElementVersionFW dropDownElementVersionFW = new DropDownElementVersionFW(null, sText_LatestVersion, false);
                    this.cbVersionFW.Items.Add(new KeyValuePair<ushort?, DropDownElementVersionFW>(wnFW_VERSION_USE_LATEST_VERSION, dropDownElementVersionFW));
                }
            }

            // Ergänzung des Eintrags "Reset to factory settings" hinter den Versionseinträgen.
            string sText_ResetToFactorySettings = Properties.Resources.sResetToFactorySettings;
            // The reset entry, keyed 0xFFFF, is always appended last once the list has any device,
            // so the reset flag is always true from here on.
            DropDownElementVersionFW dropDownElementVersionFWResetToFactorySettings = new DropDownElementVersionFW(null, sText_ResetToFactorySettings, false);
            this.cbVersionFW.Items.Add(new KeyValuePair<ushort?, DropDownElementVersionFW>(wFW_VERSION_RESET_TO_FACTORY_SETTINGS, dropDownElementVersionFWResetToFactorySettings));
            fRet_ForResetToFactorySettings = true;

            // Selects the first entry: the newest version, the "latest version" entry, or the
            // reset entry when nothing else was added. This raises OnCbVersionFW_SelectionChanged.
            if (_liSelectedDevices.Count > 0)
            {
                this.cbVersionFW.SelectedIndex = 0;
            }
            this.cbVersionFW.IsEnabled = true;
            //////////////////////////////////
            // END BLOCK
            //////////////////////////////////

            this.spSelectVersionFW.Visibility = Visibility.Visible;

            _fFWDownloadAvailable = fRet_FWDownloadAvailable;
            // Reset is offered only when no download is possible. For example, one device with no
            // firmware versions gives an empty version list, download false and reset true.
            _fResetToFactorySettings = !fRet_FWDownloadAvailable & fRet_ForResetToFactorySettings;
        }

        /// <summary>
        /// Builds a label suffix: both texts give " (A / B)", one gives " (A)", and none or empty
        /// texts give an empty string.
        /// </summary>
        private string GetTextExtDropDownElementVersionFW(string _sTextExtLatestVersion, string _sTextExtVersionToActivate)
        {
            string sRetVal = string.Empty;

            if (!string.IsNullOrEmpty(_sTextExtLatestVersion) && !string.IsNullOrEmpty(_sTextExtVersionToActivate))
            {
                sRetVal = string.Format(" ({0} / {1})", _sTextExtLatestVersion, _sTextExtVersionToActivate);
            }
            else if (!string.IsNullOrEmpty(_sTextExtLatestVersion))
            {
                sRetVal = string.Format(" ({0})", _sTextExtLatestVersion);
            }
            else if (!string.IsNullOrEmpty(_sTextExtVersionToActivate))
            {
                sRetVal = string.Format(" ({0})", _sTextExtVersionToActivate);
            }
            return sRetVal;
        }

        /// <summary>
        /// The priority and update type panels are shown only when a download is available.
        /// </summary>
        private void UpdateViewPriority(bool _fFWDownloadAvailable)
        {
            spPriority.Visibility = Visibility.Hidden;

            if (_fFWDownloadAvailable)
            {
                spPriority.Visibility = Visibility.Visible;
            }
        }

        private void UpdateViewUpdateType(bool _fFWDownloadAvailable)
        {
            spUpdateType.Visibility = Visibility.Hidden;

            if (_fFWDownloadAvailable)
            {
                spUpdateType.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The outer grid depends on download availability and the manual update type; hiding it
        /// silently resets the checkbox to false. The enabled flag is handled on its own
        /// afterwards: passing true re-checks the box, shows the date/time panel and refreshes its
        /// controls from the stored time.
        /// </summary>
        private void UpdateViewScheduler(bool _fFWDownloadAvailable, bool _fShowScheduler, bool _fSchedulerEnabled, bool _fDownloadInProgress = false)
        {
            if ((_fFWDownloadAvailable) && (_fShowScheduler))
            {
                ShowPrepareUpdateScheduler();
            }
            else
            {
                HidePrepareUpdateScheduler();
                InitSchedulerCheckBoxChecked(cbSchedulerActivate, false);
            }

            if (_fSchedulerEnabled)
            {
                InitSchedulerCheckBoxChecked(cbSchedulerActivate, true);
                spSchedulerDateTime.Visibility = Visibility.Visible;
                // Refreshes the date and time controls from the stored value. A stored time
                // already in the past is replaced by the current time, rounded to the minute.
                SetPrepareUpdateSchedulerDateTime(GetSchedulerDateTime());
            }
            else
            {
                spSchedulerDateTime.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The label text follows the reset flag. The duration grid is visible only when a download
        /// is available.
        /// </summary>
        private void UpdateViewDuration(bool _fFWDownloadAvailable, bool _fResetToFactorySettings)
        {
            gridDuration.Visibility = Visibility.Hidden;

            if (_fFWDownloadAvailable)
            {
                if (_fResetToFactorySettings)
                {
                    tbDurationText.Text = Properties.Resources.sLbDurationTextFactoryReset;
                }
                else
                {
                    tbDurationText.Text = Properties.Resources.sLbDurationTextUpdate;
                }
            }

            if (_fFWDownloadAvailable)
            {
                gridDuration.Visibility = Visibility.Visible;
            }
        }

        private void UpdateViewDownloadFW(bool _fFWDownloadAvailable, bool _fDownloadInProgress = false)
        {
            // Download FW
            dpDownloadFW.Visibility = Visibility.Hidden;

            if (_fFWDownloadAvailable)
            {
                dpDownloadFW.Visibility = Visibility.Visible;
            }

            UpdateViewDownloadFWButtons(_fFWDownloadAvailable, _fDownloadInProgress);
        }

        /// <summary>
        /// The label follows the selected update type; any type other than auto update uses the
        /// plain download text. The button is enabled only when a download is available and none is
        /// in progress.
        /// </summary>
        public void UpdateViewDownloadFWButtons(bool _fFWDownloadAvailable, bool _fDownloadInProgress = false)
        {
            EnumUpdateType eSelectedUpdateType = GetSelectedUpdateType();
            switch (eSelectedUpdateType)
            {
                case EnumUpdateType.DownloadAndAutoUpdate:
                    btnStartDL.Content = Properties.Resources.sBtnStartDLAndUpdate;
                    break;
                case EnumUpdateType.DownloadAndManualUpdate:
                default:
                    btnStartDL.Content = Properties.Resources.sBtnStartDL;
                    break;
            }
            btnStartDL.IsEnabled = _fFWDownloadAvailable && !_fDownloadInProgress;
        }

        private void UpdateViewUpdateFW(bool _fFWUpdateAvailable, bool _fDownloadInProgress = false)
        {
            // Update FW
            dpUpdateFW.Visibility = Visibility.Hidden;

            if (_fFWUpdateAvailable)
            {
                dpUpdateFW.Visibility = Visibility.Visible;
            }

            UpdateViewUpdateFWButtons(_fFWUpdateAvailable, _fDownloadInProgress);
        }

        /// <summary>
        /// Enables the start-update button only when an update is available and no download is in
        /// progress.
        /// </summary>
        public void UpdateViewUpdateFWButtons(bool _fUpdateAvailable, bool _fDownloadInProgress = false)
        {
            EnableBtnStartUpdate(_fUpdateAvailable && !_fDownloadInProgress);
        }

        private void UpdateViewFactoryReset(bool _fResetToFactorySettings, bool _fDownloadInProgress = false)
        {
            // Reset to factory settings
            dpFactoryReset.Visibility = Visibility.Hidden;

            if (_fResetToFactorySettings)
            {
                dpFactoryReset.Visibility = Visibility.Visible;
            }

            UpdateViewFactoryResetButtons(_fResetToFactorySettings, _fDownloadInProgress);
        }

        /// <summary>
        /// Enables factory reset only when it is offered and no download is running.
        /// </summary>
        private void UpdateViewFactoryResetButtons(bool _fResetToFactorySettings, bool _fDownloadInProgress = false)
        {
            btnStartFactoryReset.IsEnabled = _fResetToFactorySettings && !_fDownloadInProgress;
        }

        #endregion // Update

        #endregion // Methoden (public)

        #region Events

        /// <summary>
        /// When the only item is the latest entry or the reset entry, the dropdown is closed right
        /// away, since there is nothing else to choose.
        /// </summary>
        private void OnCbVersionFW_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.HasItems)
            {
                if (comboBox.Items.Count == 1)
                {
                    if (comboBox.SelectedItem != null)
                    {
                        KeyValuePair<ushort?, DropDownElementVersionFW> keyvaluepair = (KeyValuePair<ushort?, DropDownElementVersionFW>)comboBox.SelectedItem;
                        if ((keyvaluepair.Key == null) || IsVersionForResetToFactorySettings(keyvaluepair.Key))
                        {
                            comboBox.IsDropDownOpen = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flags are derived from the newly selected item: a null key (the latest entry, or a
        /// cleared selection) means download, 0xFFFF means reset, and any other version means
        /// download. Update availability comes from the device manager. The change event is raised
        /// last and is muted during UpdateView.
        /// </summary>
        private void OnCbVersionFW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_deviceManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_deviceManager)));
            }

            // AddedItems is empty when the selection is cleared, for example by SelectedIndex -1
            // during a rebuild. The key then resolves to null.
            object objAddedItem = (e.AddedItems.Count >= 1) ? e.AddedItems[0] : null;

            bool fFWDownloadAvailable = false;
            bool fFWUpdateAvailable = false;
            bool fResetToFactorySettings = false;

            ushort? wnFirmwareVersion = GetFirmwareVersionFromComboBoxItem(objAddedItem);
            if (wnFirmwareVersion == null)
            {
                fFWDownloadAvailable = true;
            }
            else
            {
                if (IsVersionForResetToFactorySettings(wnFirmwareVersion))
                {
                    fResetToFactorySettings = true;
                }
                else
                {
                    fFWDownloadAvailable = true;
                }
            }
            fFWUpdateAvailable = m_deviceManager.HasSelectedDeviceWithState(EnumDeviceState.dsOpenUpdate);

            UpdateViewParts(fFWDownloadAvailable, fFWUpdateAvailable, fResetToFactorySettings);

            FireEventSelectedFWVersionChanged(wnFirmwareVersion);
        }

        /// <summary>
        /// A cleared date (null) is ignored and keeps the stored date.
        /// </summary>
        private void OnDatePickerScheduler_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker dtpicker = sender as DatePicker;
            if (dtpicker != null)
            {
                if (dtpicker.SelectedDate != null)
                {
                    SetSchedulerDate((DateTime)dtpicker.SelectedDate);
                }
            }
        }

        /// <summary>
        /// Checked is raised only for the button that becomes checked, so one notification follows
        /// each priority change, unless an update is running.
        /// </summary>
        private void OnRbDownloadPrio_Checked(object sender, RoutedEventArgs e)
        {
            FireEventSelectedDLPriorityChanged(GetSelectedDownloadPriority());
        }

        /// <summary>
        /// Auto update hides the scheduler grid, which also unchecks the box; manual update shows
        /// it. Download availability is passed as true and the scheduler as disabled, so the
        /// date/time panel is hidden in both cases.
        /// </summary>
        private void OnCbUpdateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool fShowScheduler = false;
            EnumUpdateType eSelectedUpdateType = GetSelectedUpdateType();
            switch (eSelectedUpdateType)
            {
                case EnumUpdateType.DownloadAndAutoUpdate:
                    fShowScheduler = false;
                    break;
                case EnumUpdateType.DownloadAndManualUpdate:
                    fShowScheduler = true;
                    break;
            }

            UpdateViewScheduler(true, fShowScheduler, false);
            UpdateViewDownloadFWButtons(true);
        }

        /// <summary>
        /// Checked and Unchecked run the same logic and read the box's current state.
        /// UpdateViewScheduler then sets the box again through InitSchedulerCheckBoxChecked, which
        /// detaches these handlers first.
        /// </summary>
        private void OnCbScheduler_Checked(object sender, RoutedEventArgs e)
        {
            // The sender is assumed to be a CheckBox.
            CheckBox chkbx = sender as CheckBox;
            bool fSchedulerEnabled = chkbx.IsChecked != null ? (bool)chkbx.IsChecked : false;
            UpdateViewScheduler(true, true, fSchedulerEnabled);
        }

        private void OnCbScheduler_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkbx = sender as CheckBox;
            bool fSchedulerEnabled = chkbx.IsChecked != null ? (bool)chkbx.IsChecked : false;
            UpdateViewScheduler(true, true, fSchedulerEnabled);
        }

        /// <summary>
        /// Hours and minutes are taken over only when the control loses focus, so the stored time
        /// lags behind typing until then.
        /// </summary>
        private void OnTimeControlSchedulerTime_LostFocus(object sender, RoutedEventArgs e)
        {
            TimeControl tc = sender as TimeControl;
            SetSchedulerTime(tc.Hours, tc.Minutes);
        }

        private void OnBtnStartDL_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnStartDLClick(e);
        }

        private void OnBtnStartFactoryReset_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnStartFactoryResetClick(e);
        }

        private void OnBtnStartUpdate_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnStartUpdateClick(e);
        }

        #endregion // Events

        #region FireEvents

        /// <summary>
        /// Both selection notifications are dropped while IsUpdating is true, so listeners see only
        /// user changes, not rebuilds.
        /// </summary>
        private void FireEventSelectedFWVersionChanged(ushort? _wnFWVersion)
        {
            if (IsUpdating())
            {
                return;
            }
            SelectedFWVersionChangedEventArgs eventArgs = new SelectedFWVersionChangedEventArgs(_wnFWVersion);
            SelectedFWVersionChanged?.Invoke(this, eventArgs);
        }

        private void FireEventSelectedDLPriorityChanged(EnumDownloadPriority _eDownloadPriority)
        {
            if (IsUpdating())
            {
                return;
            }
            SelectedDLPriorityChangedEventArgs eventArgs = new SelectedDLPriorityChangedEventArgs(_eDownloadPriority);
            SelectedDLPriorityChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Click notifications go to any subscribers without checking the update counter.
        /// </summary>
        private void FireEventBtnStartDLClick(RoutedEventArgs _eventArgs)
        {
            BtnStartDLClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnStartFactoryResetClick(RoutedEventArgs _eventArgs)
        {
            BtnStartFactoryResetClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnStartUpdateClick(RoutedEventArgs _eventArgs)
        {
            BtnStartUpdateClick?.Invoke(this, _eventArgs);
        }

        #endregion // FireEvents

        #region Classe DropDownElementVersionFW

        /// <summary>
        /// The display model for one version combo box entry. FirmwareVersion holds the plain text,
        /// and FirmwareVersionToShow is the label shown through DisplayMemberPath, built from that
        /// text plus suffixes. VersionIsLoaded is fixed at construction, while VersionIsLatest is
        /// set only after sorting.
        /// </summary>
        public class DropDownElementVersionFW
        {
            private string m_sFirmwareVersion;
            private string m_sFirmwareVersionToShow;
            private bool m_fVersionIsLatest;
            private bool m_fVersionIsLoaded;

            public string FirmwareVersion { get { return m_sFirmwareVersion; } set { m_sFirmwareVersion = value; } }
            public string FirmwareVersionToShow { get { return m_sFirmwareVersionToShow; } set { m_sFirmwareVersionToShow = value; } }
            public bool VersionIsLoaded { get { return m_fVersionIsLoaded; } }
            public bool VersionIsLatest { get { return m_fVersionIsLatest; } set { m_fVersionIsLatest = value; } }

            /// <summary>
            /// Every entry starts as not latest. UpdateViewSelectFWComboBox marks the newest one
            /// afterwards, and the latest and reset entries pass a null version text.
            /// </summary>
            public DropDownElementVersionFW(string _sFirmwareVersion, string _sFirmwareVersionToShow, bool _fVersionIsLoaded)
            {
                m_sFirmwareVersion = _sFirmwareVersion;
                m_sFirmwareVersionToShow = _sFirmwareVersionToShow;
                m_fVersionIsLatest = false;
                m_fVersionIsLoaded = _fVersionIsLoaded;
            }
        }

        #endregion // Klasse DropDownElementVersionFW
    }
}
