using Dratalix.CS.Controls;
using Dratalix.CS.ServiceApp.Events;
using Dratalix.CS.ServiceApp.Helper;
using Knx.Ets.Common.Resources.Enumerations;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Knx.Ets.Common.Types.Enumerations;

namespace Dratalix.CS.ServiceApp.Controls
{
    /// <summary>
    /// Interaktionslogik für DevicesView.xaml
    /// </summary>
    public partial class DevicesView : UserControl, IIsUpdatable
    {
        #region Variables
        /// <summary>
        /// Static, so a single lock object guards the update counters of every DevicesView
        /// instance, although each instance keeps its own counter.
        /// </summary>
        private static readonly object m_lockObject = new object();

        /// <summary>
        /// Nesting depth of BeginUpdate calls. Any value above zero means "updating", and while it
        /// does, FireEventSelectedTreeViewItemChanged raises nothing.
        /// </summary>
        private int m_nUpdateCounter;

        /// <summary>
        /// The four service references are null until Init is called. Reload, logging and item
        /// creation dereference them, so Init has to run first.
        /// </summary>
        private ILogger m_log;
        private IEtsInfo m_etsInfo;
        private IProject m_project;
        private IDeviceManager m_deviceManager;

        #region Controls
        /// <summary>
        /// The single menu instance taken from the control's resources. CreateTreeViewItemDevice
        /// assigns it to every device item, so the item a command applies to must be recorded per
        /// opening in the menu items' Tag.
        /// </summary>
        private ContextMenu m_cmTviDevices;
        /// <summary>
        /// Found by name inside m_cmTviDevices in InitControls. It stays null if the resource has
        /// no item with that name.
        /// </summary>
        private MenuItem m_cmiCheckDeviceStatus;
        private MenuItem m_cmiSelectDevicesWithSameType;
        private MenuItem m_cmiRestartDevice;
        private MenuItem m_cmiUnloadDevice;
        private MenuItem m_cmiFactoryResetDevice; // Reset
        #endregion
        #endregion


        #region Events
        /// <summary>
        /// Each request event carries an ICSDevice. The device is null when the clicked item was
        /// already selected, and the event is then raised without a specific device.
        /// </summary>
        public event EventHandler<CheckDeviceStateRequestedEventArgs> CheckDeviceStateRequested;
        public event EventHandler<RestartDeviceRequestedEventArgs> RestartDeviceRequested;
        public event EventHandler<UnloadDeviceRequestedEventArgs> UnloadDeviceRequested;
        /// <summary>
        /// The only event that BeginUpdate/EndUpdate can hold back. Its argument is a tree item, or
        /// null when SelectAllDevices raises it.
        /// </summary>
        public event EventHandler<SelectedTreeViewItemChangedEventArgs> SelectedTreeViewItemChanged;
        public event EventHandler<FactoryResetDeviceRequestedEventArgs> FactoryResetDeviceRequested;
        #endregion


        #region Constructor
        public DevicesView()
        {
            // Runs first because InitControls reads the XAML-named elements (lbHeaderDeviceView,
            // tvDevices, cbPossibleDeviceViews) and the cmTviDevices resource, and these exist
            // only after InitializeComponent.
            InitializeComponent();

            #region Variablen
            m_nUpdateCounter = 0;
            #endregion

            InitControls();
        }
        #endregion


        #region IIsUpdatable-Members
        /// <summary>
        /// Calls nest. For example, two BeginUpdate calls raise the counter to 2, one EndUpdate
        /// lowers it to 1, and IsUpdating still returns true until the second EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            lock (m_lockObject)
            {
                m_nUpdateCounter++;
            }
        }

        /// <summary>
        /// Loads an image from the given relative resource path through CSHelper.CreateBitmapImage,
        /// with the assembly name fixed in the string below.
        /// </summary>
        private BitmapImage CreateBitmapImage(string _sPathImageResource)
        {
            return CSHelper.CreateBitmapImage("Zenvidex.CS.ServiceApp", _sPathImageResource);
        }

        /// <summary>
        /// Reads the counter under the shared lock and reports true for any positive value.
        /// </summary>
        public bool IsUpdating()
        {
            bool fIsUpdating = false;

            lock (m_lockObject)
            {
                fIsUpdating = 0 < m_nUpdateCounter;
            }

            return fIsUpdating;
        }

        /// <summary>
        /// When the counter is already zero, the IsUpdating check makes this call do nothing. An
        /// unmatched EndUpdate therefore leaves the counter at zero instead of making it negative.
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
        #endregion


        #region Initializations
        /// <summary>
        /// Only stores the references and builds no tree. The combo box handler and
        /// ReloadDeviceView rely on these fields, so this must run before the user can change the
        /// layout.
        /// </summary>
        public void Init(ILogger _log, IEtsInfo _etsInfo, IProject _project, IDeviceManager _deviceManager)
        {
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_deviceManager = _deviceManager;
        }

        /// <summary>
        /// Wires the context menu items and the tree events, then fills the layout combo box. The
        /// header label starts hidden.
        /// </summary>
        private void InitControls()
        {
            lbHeaderDeviceView.Visibility = Visibility.Hidden;

            #region ContextMenu für ListView
            // FindResource throws if the key is missing. If the resource exists but is not a
            // ContextMenu, the as-cast yields null and the foreach below fails.
            m_cmTviDevices = FindResource("cmTviDevices") as ContextMenu;

            // Matches menu items by their x:Name. The loop stops at the first item whose name is
            // not recognised, so the five known items must come before any other entry, or the
            // ones after it get no field and no Click handler.
            foreach (MenuItem menuItem in m_cmTviDevices.Items)
            {
                if ("cmiCheckDeviceStatus".Equals(menuItem.Name))
                {
                    m_cmiCheckDeviceStatus = menuItem;
                    m_cmiCheckDeviceStatus.Click += OnMenuItemCheckDeviceStatus_Click;
                }
                else if ("cmiSelectDevicesWithSameType".Equals(menuItem.Name))
                {
                    m_cmiSelectDevicesWithSameType = menuItem;
                    m_cmiSelectDevicesWithSameType.Click += OnMenuItemSelectDevicesWithSameType_Click;
                }
                else if ("cmiRestartDevice".Equals(menuItem.Name))
                {
                    m_cmiRestartDevice = menuItem;
                    m_cmiRestartDevice.Click += OnMenuItemRestartDevice_Click;
                }
                else if ("cmiUnloadDevice".Equals(menuItem.Name))
                {
                    m_cmiUnloadDevice = menuItem;
                    m_cmiUnloadDevice.Click += OnMenuItemUnloadDevice_Click;
                }
                else if ("cmiFactoryResetDevice".Equals(menuItem.Name))
                {
                    m_cmiFactoryResetDevice = menuItem;
                    m_cmiFactoryResetDevice.Click += OnMenuItemFactoryResetDevice_Click;
                }
                else
                {
                    break;
                }
            }
            #endregion

            // SelectedItemChanged writes selection state back to the devices, and SelectionChanged
            // raises SelectedTreeViewItemChanged outward. Both are subscribed once, here.
            tvDevices.SelectedItemChanged += OnTvDevices_SelectedItemChanged;
            tvDevices.SelectionChanged += OnTvDevices_SelectionChanged;

            InitComboBoxPossibleDeviceViews();
        }

        /// <summary>
        /// Builds the three combo box entries in a fixed order. ReloadDeviceView maps SelectedIndex
        /// 0, 1 and 2 to the device, topology and building layouts, so reordering these entries
        /// changes which builder each one runs.
        /// </summary>
        private void InitComboBoxPossibleDeviceViews()
        {
            var liPossibleDeviceViews = new List<ComboBoxImageItemObject>();

            // One check-mark image instance is shared by all three entries as their first image
            // argument.
            BitmapImage bitmapImageProperties = CreateBitmapImage(@"Images/CheckMark.png");

            // Geräteansicht
            ImageSource imageSourceDevicesView = CreateBitmapImage(@"Images/Devices.png");
            var ciboItemDeviceView = new ComboBoxImageItemObject(bitmapImageProperties, imageSourceDevicesView, Properties.Resources.sHeaderDeviceView);
            liPossibleDeviceViews.Add(ciboItemDeviceView);

            // Topologieansicht
            ImageSource imageSourceTopologyView = CreateBitmapImage(@"Images/Topology.png");
            var ciboItemTopologyView = new ComboBoxImageItemObject(bitmapImageProperties, imageSourceTopologyView, Properties.Resources.sHeaderTopologyView);
            liPossibleDeviceViews.Add(ciboItemTopologyView);

            // Gebäudeansicht
            ImageSource imageSourceBuildingsView = CreateBitmapImage(@"Images/Building.png");
            var ciboItemBuildingsView = new ComboBoxImageItemObject(bitmapImageProperties, imageSourceBuildingsView, Properties.Resources.sHeaderBuildingsView);
            liPossibleDeviceViews.Add(ciboItemBuildingsView);

            cbPossibleDeviceViews.ItemsSource = liPossibleDeviceViews;
            // Set before the handler below is attached, so this initial selection does not trigger
            // a reload. A reload here would call m_log.Debug while m_log is still null, because
            // the constructor runs before Init.
            cbPossibleDeviceViews.SelectedIndex = 0; // Geräteansicht
            // From now on, every change of layout clears the tree and rebuilds it through
            // ReloadDeviceView.
            cbPossibleDeviceViews.SelectionChanged += OnCbPossibleDeviceViews_SelectionChanged;
        }
        #endregion


        #region Given methods
        /// <summary>
        /// Returns the outer border so a host can place or hide the whole view.
        /// </summary>
        public Border GetView()
        {
            return bdrDevicesView;
        }

        public void Hide()
        {
            this.GetView().Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Walks the whole tree depth-first and fills the list with every device item whose device
        /// passes IsMatchDevice for the given selection and state filters. The return value equals
        /// the number of devices added. A null list is replaced by a new one, and an existing list
        /// is cleared first, so earlier contents are never kept.
        /// </summary>
        public int GetDevicesFromTreeView(ref List<ICSDevice> _liCSDevices, bool? _fnIsSelected, EnumDeviceState? _enStates)
        {
            int nCountDevices = 0;

            if (null == _liCSDevices)
                _liCSDevices = new List<ICSDevice>();

            _liCSDevices.Clear();
            // Top-level items are handed to the recursive helper, which also inspects their
            // descendants.
            foreach (TreeListViewItem tvi in tvDevices.Items)
            {
                nCountDevices += GetDevicesFromTreeViewItem(tvi, ref _liCSDevices, _fnIsSelected, _enStates);
            }

            return nCountDevices;
        }

        /// <summary>
        /// Tests this item and then recurses into its children, adding up the matches. For example,
        /// an area holding one line with two matching devices returns 0 for the area, 0 for the
        /// line and 2 from the devices, 2 in total.
        /// </summary>
        private int GetDevicesFromTreeViewItem(TreeListViewItem _tvi, ref List<ICSDevice> _liCSDevices, bool? _fnIsSelected, EnumDeviceState? _enStates)
        {
            int nCountDevices = 0;

            // Only device-typed items are tested. Area, line, building and folder nodes are passed
            // through, and only their children are examined.
            if (IsTreeViewItemTypeDevice(_tvi))
            {
                var ttTag = _tvi.Tag as TreeElementTag;
                // IsTreeViewItemTypeDevice has already confirmed a TreeElementTag, so the as-cast
                // cannot be null here.
                ICSDevice csDevice = ttTag.Device;
                if (null != csDevice)
                {
                    if (csDevice.IsMatchDevice(_fnIsSelected, _enStates))
                    {
                        _liCSDevices.Add(csDevice);
                        nCountDevices++;
                    }
                }
            }

            // Recursion runs even for device items, so devices nested below anything are found at
            // any depth.
            foreach (TreeListViewItem tvi in _tvi.Items)
            {
                nCountDevices += GetDevicesFromTreeViewItem(tvi, ref _liCSDevices, _fnIsSelected, _enStates);
            }

            return nCountDevices;
        }

        /// <summary>
        /// Visits only the top-level items of the tree, so device items below area, line or
        /// building nodes are not selected here. Each selection uses the multi-select path, which
        /// adds the item without clearing the others.
        /// </summary>
        public void SelectAllDevices()
        {
            bool fTreeViewItemWasSelected = false;

            foreach (TreeListViewItem tvi in tvDevices.Items)
            {
                if (IsTreeViewItemTypeDevice(tvi)) // Nur bestimmte tvi to Select
                {
                    if (!tvi.IsItemSelected)
                    {
                        SelectTreeViewItem(tvi, true, true);
                        fTreeViewItemWasSelected = true;
                    }
                }
            }

            // Expands every item regardless of selection, because the second argument is false.
            ExpandTreeView(tvDevices, false);

            // The outward event fires once, with a null item, and only if at least one item
            // actually changed from unselected to selected.
            if (fTreeViewItemWasSelected)
            {
                FireEventSelectedTreeViewItemChanged(null);
            }
        }

        /// <summary>
        /// Collects the currently selected devices from the manager's cache and reduces them to one
        /// per hardware type with CSDeviceManager.GetDifferentDevicesFromList. It then selects
        /// every tree device of those types and returns false when nothing is selected in the
        /// cache.
        /// </summary>
        private bool SelectDevicesWithSameType()
        {
            bool fTreeViewItemWasSelected = false;

            var liSelectedCSDevices = new List<ICSDevice>();
            // The manager's return value is used as a count; zero selected devices leaves the tree
            // untouched.
            if (0 < m_deviceManager.GetSelectedDevicesFromCache(ref liSelectedCSDevices))
            {
                var liSelectedDifferentDevices = new List<ICSDevice>();

                // Alle Geräte mit unterschiedlichen Typen finden
                CSDeviceManager.GetDifferentDevicesFromList(liSelectedCSDevices, ref liSelectedDifferentDevices);

                fTreeViewItemWasSelected = SelectDevicesWithSameType(liSelectedDifferentDevices);
            }

            return fTreeViewItemWasSelected;
        }

        // Select the devices with the same type of the selected devices
        // List _liSelectedDifferentDevices should contain only one instance of each type (unique)
        private bool SelectDevicesWithSameType(List<ICSDevice> _liSelectedDifferentDevices)
        {
            // A null or empty list returns false without touching the tree.
            if (null == _liSelectedDifferentDevices)
                return false;

            if (_liSelectedDifferentDevices.Count <= 0)
                return false;

            // The set collapses duplicate hardware types, so a list that still holds two devices
            // of one type produces the same result as a unique list.
            var hsDeviceTypes = new HashSet<ulong>();
            foreach (var csDevice in _liSelectedDifferentDevices)
            {
                ulong nHardwareType = csDevice.Info.HardwareTypeAsLong;
                hsDeviceTypes.Add(nHardwareType);
            }

            return SelectDevicesWithSameType(hsDeviceTypes);
        }

        // Select the devices with the same type of the selected devices
        public bool SelectDevicesWithSameType(HashSet<ulong> _hsDeviceTypes)
        {
            // Returns true if any device item changed state, in either direction. An empty or null
            // set changes nothing and returns false.
            if (null == _hsDeviceTypes)
                return false;

            if (_hsDeviceTypes.Count <= 0)
                return false;

            bool fTreeViewItemWasSelected = false;

            // Each top-level item is handed to the recursive matcher. A change anywhere below it
            // sets the overall flag.
            foreach (TreeListViewItem tvi in tvDevices.Items)
            {
                if (SelectTreeViewItemsWithSameType(tvi, _hsDeviceTypes))
                {
                    fTreeViewItemWasSelected = true;
                }
            }

            // Expands the whole tree afterwards, so newly selected devices inside collapsed
            // branches become visible.
            ExpandTreeView(tvDevices, false);

            return fTreeViewItemWasSelected;
        }

        /// <summary>
        /// Makes the selection of this subtree exactly match the type set. For example, with types
        /// {7, 9}, an unselected type-7 device is selected, a selected type-4 device is deselected,
        /// and a selected type-9 device is left alone, so only the first two count as changes.
        /// </summary>
        private bool SelectTreeViewItemsWithSameType(TreeListViewItem _tvi, HashSet<ulong> _hsDeviceTypes)
        {
            bool fTreeViewItemWasSelected = false;

            if (IsTreeViewItemTypeDevice(_tvi))
            {
                var ttTag = _tvi.Tag as TreeElementTag;
                ICSDevice csDevice = ttTag.Device;
                if (null != csDevice)
                {
                    ulong nHardwareType = csDevice.Info.HardwareTypeAsLong;

                    bool fHardwareTypesMatch = _hsDeviceTypes.Contains(nHardwareType);
                    // Read before any change, so the comparison below reflects the state the item
                    // had on entry.
                    bool fDeviceIsSelected = _tvi.IsItemSelected;

                    if (fHardwareTypesMatch) // ToSelect
                    {
                        if (!fDeviceIsSelected)
                        {
                            // Uses the multi-select path, so previously selected matches stay
                            // selected while more are added.
                            SelectTreeViewItem(_tvi, true, true);
                            fTreeViewItemWasSelected = true;
                        }
                    }
                    else
                    {
                        if (fDeviceIsSelected)
                        {
                            // Non-matching devices are actively deselected. This is what turns the
                            // operation into "select only these types" rather than "add these
                            // types".
                            DeselectTreeViewItem(_tvi, true);
                            fTreeViewItemWasSelected = true;
                        }
                    }
                }
            }

            // Children are visited after the item itself, so every device at any depth is matched.
            foreach (TreeListViewItem tvi in _tvi.Items)
            {
                if (SelectTreeViewItemsWithSameType(tvi, _hsDeviceTypes)) // recursive call
                {
                    fTreeViewItemWasSelected = true;
                }
            }

            return fTreeViewItemWasSelected;
        }

        /// <summary>
        /// Applies the flag to both the user control and the tree.
        /// </summary>
        public void Enabled(bool _fIsEnabled)
        {
            this.IsEnabled = _fIsEnabled;
            EnableTreeView(_fIsEnabled);
        }

        private void EnableTreeView(bool _fIsEnabled)
        {
            tvDevices.IsEnabled = _fIsEnabled;
        }

        /// <summary>
        /// Applies ExpandTreeViewItem to each top-level item. With the default false, every node in
        /// the tree ends up expanded.
        /// </summary>
        private void ExpandTreeView(TreeListView _tv, bool _fOnlyIfSelected = false)
        {
            foreach (TreeListViewItem tvi in _tv.Items)
            {
                ExpandTreeViewItem(tvi, _fOnlyIfSelected);
            }
        }

        /// <summary>
        /// Returns whether this node ended up expanded. When _fOnlyIfSelected is false, every node
        /// is expanded. When it is true, a node is expanded if it is selected or if any descendant
        /// ended up expanded. For example, for an unselected area, an unselected line below it and
        /// a selected device below that, the device returns true, which expands the line, which in
        /// turn expands the area.
        /// </summary>
        private bool ExpandTreeViewItem(TreeListViewItem _tvi, bool _fOnlyIfSelected = false)
        {
            bool fIsExpanded = true;

            #region Handle if TreeViewItem is selected
            if (_fOnlyIfSelected)
            {
                if (!_tvi.IsItemSelected)
                    fIsExpanded = false;
            }
            #endregion

            // recursive call for next child
            foreach (TreeListViewItem tviChild in _tvi.Items)
            {
                // Every child is visited even after one has already forced expansion, so the whole
                // subtree gets its IsExpanded set.
                if (ExpandTreeViewItem(tviChild, _fOnlyIfSelected))
                {
                    if (!fIsExpanded)
                        fIsExpanded = true;
                }
            }

            _tvi.IsExpanded = fIsExpanded;

            return fIsExpanded;
        }

        /// <summary>
        /// Resets each device and refreshes its state icon and version text one by one. The list is
        /// iterated directly and is expected to be non-null.
        /// </summary>
        public void ResetStateAndObjectInfoOfDevicesAndUpdateView(List<ICSDevice> _liDevices)
        {
            foreach (var csDevice in _liDevices)
            {
                ResetStateAndObjectInfoOfDeviceAndUpdateView(csDevice);
            }
        }

        /// <summary>
        /// Resets the device's stored state and interface objects, then reflects the result in the
        /// tree. Both refresh steps search for the item and silently skip a device that has no item
        /// in the current layout.
        /// </summary>
        public void ResetStateAndObjectInfoOfDeviceAndUpdateView(ICSDevice _csDevice)
        {
            _csDevice.ResetDeviceStateAndInterfaceObjectsOfDevice();
            UpdateTreeViewItemStateOfDevice(_csDevice);
            UpdateTreeViewItemFirmwareOfDevice(_csDevice);
        }

        /// <summary>
        /// Looks up the device's item by Id and replaces its state icon from the device's current
        /// Info.State. A device that is not in the tree is ignored.
        /// </summary>
        public void UpdateTreeViewItemStateOfDevice(ICSDevice _csDevice)
        {
            var tvi = GetTreeViewItemFromDevice(tvDevices.Items, _csDevice);
            if (null != tvi)
            {
                UpdateTreeViewItemState(tvi);
            }
        }

        /// <summary>
        /// Looks up the device's item and rewrites its optional text with the device's installed
        /// application version.
        /// </summary>
        public void UpdateTreeViewItemFirmwareOfDevice(ICSDevice _csDevice)
        {
            var tvi = GetTreeViewItemFromDevice(tvDevices.Items, _csDevice);
            if (null != tvi)
            {
                UpdateTreeViewItemFirmware(tvi);
            }
        }

        #region Private methods
        /// <summary>
        /// Depth-first search for the first device item whose device Id equals _dev's Id. It
        /// returns null when no item matches, for example when the device is not present in the
        /// current layout.
        /// </summary>
        private TreeListViewItem GetTreeViewItemFromDevice(ItemCollection _items, ICSDevice _dev)
        {
            TreeListViewItem tviFound = null;

            foreach (TreeListViewItem tvi in _items)
            {
                var ttTag = tvi.Tag as TreeElementTag;
                // The tag is read without a null check, so every item in the tree must carry a
                // TreeElementTag, which all the Create* methods assign.
                if (ttTag.TreeElementType == EnumTreeElementType.tetDevice)
                {
                    // ES HANDELT SICH SICHER UM EIN GERDÄT!!!!
                    // TreeViewItems, welche NICHT OnTvDevices_SelectedItemChanged liefern, erzeugen
                    // sonst auch eine InvalidCastException Exception

                    if (null != ttTag.Device)
                        if (ttTag.Device.Device.Id.Equals(_dev.Device.Id))
                            return tvi;
                }

                // The search descends into every item, devices included, and stops at the first
                // hit found in any subtree.
                tviFound = GetTreeViewItemFromDevice(tvi.Items, _dev);
                if (null != tviFound)
                {
                    break;
                }

            } // foreach (TreeViewItem tvi in _items)

            return tviFound;
        }

        /// <summary>
        /// Returns the device's stored selection flag for this item, and false when the item, its
        /// tag, its device or the device's Info is missing.
        /// </summary>
        private static bool GetIsSelectedFromCorrespondigDevice(TreeListViewItem _tvi)
        {
            bool fIsSelected = false;

            if (null != _tvi)
            {
                var ttTag = _tvi.Tag as TreeElementTag;
                if (null != ttTag)
                {
                    if (null != ttTag.Device)
                    {
                        fIsSelected = GetIsSelectedFromDevice(ttTag.Device);
                    }
                }
            }

            return fIsSelected;
        }

        /// <summary>
        /// Reads Info.IsSelected and treats a device without Info as unselected.
        /// </summary>
        private static bool GetIsSelectedFromDevice(ICSDevice _csDevice)
        {
            bool fIsSelected = false;

            if (null != _csDevice.Info)
            {
                fIsSelected = _csDevice.Info.IsSelected;
            }

            return fIsSelected;
        }

        /// <summary>
        /// Copies the item's current IsItemSelected onto its device's Info.IsSelected. This is the
        /// write direction that matches the read in GetIsSelectedFromCorrespondigDevice, so the
        /// tree and the device cache agree after each selection change.
        /// </summary>
        private static void SetIsSelectedOfCorrespondigDevice(TreeListViewItem _tvi)
        {
            if (null == _tvi)
                return;

            var ttTag = _tvi.Tag as TreeElementTag;
            if (null != ttTag)
            {
                if (null != ttTag.Device)
                {
                    SetIsSelectedOfDevice(ttTag.Device, _tvi.IsItemSelected);
                }
            }
        }

        private static void SetIsSelectedOfDevice(ICSDevice _csDevice, bool _fIsSlected)
        {
            if (null != _csDevice.Info)
            {
                _csDevice.Info.IsSelected = _fIsSlected;
            }
        }

        /// <summary>
        /// True only when this item is a selected device item and the cache reports more than one
        /// selected device in the given states. For example, with two selected devices that are
        /// both in dsNoUpdate and the context menu mask passed in, the count is 2 and the result is
        /// true. An unselected item always gives false.
        /// </summary>
        private bool AreMultipleTreeViewItemsSelected(TreeListViewItem _tvi, EnumDeviceState? _enStates)
        {
            if (!IsTreeViewItemTypeDevice(_tvi))
                return false;

            bool fAreMultipleTreeViewItemsSelected = false;

            if (_tvi.IsItemSelected)
            {
                var liCSDevices = new List<ICSDevice>();
                // The count comes from the device manager's cache, not from the tree, so it relies
                // on the selection having been written back by the tree's SelectedItemChanged
                // handler.
                if (1 < m_deviceManager.GetSelectedDevicesFromCache(ref liCSDevices, _enStates))
                {
                    fAreMultipleTreeViewItemsSelected = true;
                }
            }

            return fAreMultipleTreeViewItemsSelected;
        }

        /// <summary>
        /// True only for items whose tag is a TreeElementTag of type tetDevice. A null item or a
        /// foreign tag gives false instead of an exception.
        /// </summary>
        private static bool IsTreeViewItemTypeDevice(TreeListViewItem _tvi)
        {
            bool fIsTreeViewItemTypeDevice = false;

            if (null != _tvi)
            {
                var ttTag = _tvi.Tag as TreeElementTag;
                if (null != ttTag)
                {
                    fIsTreeViewItemTypeDevice = ttTag.TreeElementType == EnumTreeElementType.tetDevice;
                }
            }

            return fIsTreeViewItemTypeDevice;
        }

        /// <summary>
        /// Gives false unless the item is a selected device item. Otherwise the answer covers every
        /// device selected in the cache, not just this one.
        /// </summary>
        private bool GetHasValidIndividualAddressFromSelectedDevices(TreeListViewItem _tvi)
        {
            if (!IsTreeViewItemTypeDevice(_tvi))
                return false;

            bool fHasValidIndividualAddressFromSelectedDevice = false;

            if (_tvi.IsItemSelected)
            {
                fHasValidIndividualAddressFromSelectedDevice = GetHasValidIndividualAddressFromSelectedDevices();
            }

            return fHasValidIndividualAddressFromSelectedDevice;
        }

        /// <summary>
        /// True as soon as any selected device has an individual address. The loop breaks on the
        /// first such device.
        /// </summary>
        private bool GetHasValidIndividualAddressFromSelectedDevices()
        {
            bool fHasValidIndividualAddressFromSelectedDevices = false;

            var liCSDevices = new List<ICSDevice>();
            if (0 < m_deviceManager.GetSelectedDevicesFromCache(ref liCSDevices))
            {
                foreach (var dev in liCSDevices)
                {
                    if (GetHasValidIndividualAddressFromDevice(dev))
                    {
                        fHasValidIndividualAddressFromSelectedDevices = true;
                        break;
                    }
                }
            }

            return fHasValidIndividualAddressFromSelectedDevices;
        }

        /// <summary>
        /// A device counts as addressed when its IndividualAddress is not null. A null device gives
        /// false.
        /// </summary>
        private static bool GetHasValidIndividualAddressFromDevice(ICSDevice _csDevice)
        {
            bool fHasValidIndividualAddress = false;

            if (null != _csDevice)
            {
                if (_csDevice.Device.IndividualAddress != null)
                {
                    fHasValidIndividualAddress = true;
                }
            }

            return fHasValidIndividualAddress;
        }


        /// <summary>
        /// Clears the tree and rebuilds it for the layout chosen in the combo box. Any index
        /// outside 0 to 2, such as -1 when nothing is selected, falls back to the device layout.
        /// </summary>
        public void ReloadDeviceView()
        {
            // Clears only when there are items. The builders all add into the tree's own Items
            // collection, so leftovers would be duplicated otherwise.
            if (tvDevices.HasItems)
            {
                tvDevices.Items.Clear();
            }

            switch (cbPossibleDeviceViews.SelectedIndex)
            {
                case 0: // Geräteansicht
                    DoReadDevices_DeviceView(tvDevices);
                    break;
                case 1: // Topologieansicht
                    DoReadDevices_TopologyView(tvDevices);
                    break;
                case 2: // Gebäudeansicht
                    DoReadDevices_BuildingView(tvDevices);
                    break;
                default:
                    DoReadDevices_DeviceView(tvDevices);
                    break;
            }

            // Moves keyboard focus to the freshly built tree.
            tvDevices.Focus();
        }

        /// <summary>
        /// Adds one top-level item per cached device, with no grouping, then sorts them and
        /// restores selection and expansion.
        /// </summary>
        private void DoReadDevices_DeviceView(TreeListView _tvDevs)
        {
            // The method name for the log line is read from a new StackFrame at run time.
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            foreach (var csDevice in m_deviceManager.GetDevicesFromCache())
            {
                TreeListViewItem tvi = CreateTreeViewItemDevice(csDevice);

                _tvDevs.Items.Add(tvi);
            }

            // Sortieren
            SortTreeViewItemCollection(_tvDevs.Items);

            // Copies each device's stored selection onto its item and expands every item, because
            // the second argument is false.
            UpdateTreeViewSelectionStateAndExpand(_tvDevs, false);

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Replaces the collection's sort with a single ascending sort on the items' Header
        /// property. Clearing first keeps repeated calls from stacking duplicate descriptions.
        /// Passing null only removes sorting.
        /// </summary>
        private void SortTreeViewItemCollection(ItemCollection _itemCollection, ListSortDirection? _listSortDirection = ListSortDirection.Ascending)
        {
            _itemCollection.SortDescriptions.Clear();

            if (_listSortDirection.HasValue)
            {
                var sortDesc = new SortDescription("Header", _listSortDirection.Value);
                _itemCollection.SortDescriptions.Add(sortDesc);
            }
        }

        /// <summary>
        /// Wraps the item's icon, text, optional version text, state icon, rotation flag and
        /// comparison object into the header object used by every tree item.
        /// </summary>
        private IComparableCustomTreeViewItemObject CreateCustomTreeViewItemObject(ImageSource _imgNodeImage, string _sNodeText, string _sOptionalText = null, Viewbox _vbOptionalViewbox = null, bool _fOptionalViewboxDoRotate = false, IComparable _objectToCompare = null)
        {
            return new ComparableCustomTreeViewItemObject(_imgNodeImage, _sNodeText, _sOptionalText, _vbOptionalViewbox, _fOptionalViewboxDoRotate, _objectToCompare);
        }

        /// <summary>
        /// Picks the state icon from the device's Info.State and falls back to dsUnknown for items
        /// that carry no device. A non-device tag reaches the Device property, so callers pass
        /// device items.
        /// </summary>
        private void UpdateTreeViewItemState(TreeListViewItem _tvi)
        {
            var ttTag = _tvi.Tag as TreeElementTag;
            EnumDeviceState enCurrentState = ttTag.Device != null ? ttTag.Device.Info.State : EnumDeviceState.dsUnknown;

            bool fDoRotate;
            Viewbox vbNewState = GetViewboxFromDeviceState(enCurrentState, out fDoRotate);
            ChangeStateImageOfTreeViewItem(_tvi, vbNewState, fDoRotate);
        }

        private void UpdateTreeViewItemFirmware(TreeListViewItem _tvi)
        {
            var ttTag = _tvi.Tag as TreeElementTag;
            if (null != ttTag)
            {
                // The header is expected to be the ICustomTreeViewItemObject created by
                // CreateCustomTreeViewItemObject. The cast result is used without a null check.
                var cticotFirmware = _tvi.Header as ICustomTreeViewItemObject;

                ICSDevice csDevice = ttTag.Device;
                if (null != csDevice)
                {
                    cticotFirmware.OptionalText = csDevice.GetInstalledApplicationVersion(null);
                }
            }
        }

        /// <summary>
        /// Maps a device state to a Viewbox resource and sets its tooltip text. Only dsInProgress
        /// sets _fDoRotate to true. Any state not listed uses the same icon as dsUnknown.
        /// FindResource throws if a key is missing from the resources.
        /// </summary>
        private Viewbox GetViewboxFromDeviceState(EnumDeviceState _eDeviceState, out bool _fDoRotate)
        {
            Viewbox vbbState = null;
            _fDoRotate = false;

            switch (_eDeviceState)
            {
                case EnumDeviceState.dsError:
                    vbbState = (Viewbox)FindResource("ImgFehler");
                    vbbState.ToolTip = Properties.Resources.sToolTipFehler;
                    break;
                case EnumDeviceState.dsNoUpdate:
                    vbbState = (Viewbox)FindResource("ImgOK");
                    vbbState.ToolTip = Properties.Resources.sToolTipOK;
                    break;
                case EnumDeviceState.dsOpenUpdate:
                    vbbState = (Viewbox)FindResource("ImgDLOkUpdateOffen");
                    vbbState.ToolTip = Properties.Resources.sToolTipDLOkUpdateOffen;
                    break;
                case EnumDeviceState.dsUnknown:
                    vbbState = (Viewbox)FindResource("ImgUnbekannt");
                    vbbState.ToolTip = Properties.Resources.sToolTipUnbekannt;
                    break;
                case EnumDeviceState.dsUpdate:
                    vbbState = (Viewbox)FindResource("ImgKeinUpdateVerfuegbar");
                    vbbState.ToolTip = Properties.Resources.sToolTipUpdateVerfuegbar;
                    break;
                case EnumDeviceState.dsUpdateSecure:
                    vbbState = (Viewbox)FindResource("ImgSecureUpdateVerfuegbar");
                    vbbState.ToolTip = Properties.Resources.sToolTipSecureUpdateVerfuegbar;
                    break;
                case EnumDeviceState.dsUpgrade:
                    vbbState = (Viewbox)FindResource("ImgUpgradeVerfuegbar");
                    vbbState.ToolTip = Properties.Resources.sToolTipUpgradeVerfuegbar;
                    break;
                case EnumDeviceState.dsNewerFirmware:
                    vbbState = (Viewbox)FindResource("ImgCloudNewerFirmware");
                    vbbState.ToolTip = Properties.Resources.sToolTipFwVersionNeuer;
                    break;
                // The progress icon is the only one flagged for rotation, which the header object
                // receives as OptionalViewboxDoRotate.
                case EnumDeviceState.dsInProgress:
                    vbbState = (Viewbox)FindResource("ImgFortschritt");
                    vbbState.ToolTip = Properties.Resources.sToolTipInProgress;
                    _fDoRotate = true;
                    break;
                default:
                    vbbState = (Viewbox)FindResource("ImgUnbekannt");
                    vbbState.ToolTip = Properties.Resources.sToolTipUnbekannt;
                    break;
            }

            return vbbState;
        }

        /// <summary>
        /// Writes the new state icon and rotation flag into the item's header. A null item, or a
        /// header that is not an ICustomTreeViewItemObject, leaves the item unchanged.
        /// </summary>
        private void ChangeStateImageOfTreeViewItem(TreeListViewItem _tvi, Viewbox _vbNewState, bool _fDoRotate = false)
        {
            if (null == _tvi)
                return;

            var ctvioot = _tvi.Header as ICustomTreeViewItemObject;
            if (null != ctvioot)
            {
                ctvioot.OptionalViewbox = _vbNewState;
                ctvioot.OptionalViewboxDoRotate = _fDoRotate;
            }
        }

        /// <summary>
        /// Syncs the selection from the devices but passes null for expansion, so each node keeps
        /// its current IsExpanded and only opens if a child ends up expanded.
        /// </summary>
        private void UpdateTreeViewSelectionState(TreeListView _tv)
        {
            UpdateTreeViewSelectionStateAndSetIsExpanded(_tv, null, false);
        }

        /// <summary>
        /// Syncs the selection and forces expansion. With _fOnlyIfSelected set to true, only
        /// selected devices and their ancestors stay open.
        /// </summary>
        private void UpdateTreeViewSelectionStateAndExpand(TreeListView _tv, bool _fOnlyIfSelected = false)
        {
            UpdateTreeViewSelectionStateAndSetIsExpanded(_tv, true, _fOnlyIfSelected);
        }

        /// <summary>
        /// Applies the recursive sync to each top-level item.
        /// </summary>
        private void UpdateTreeViewSelectionStateAndSetIsExpanded(TreeListView _treeView, bool? _fnIsExpanded, bool _fOnlyIfSelected = false)
        {
            foreach (TreeListViewItem tvi in _treeView.Items)
            {
                UpdateTreeViewItemSelectionStateAndSetIsExpanded(tvi, _fnIsExpanded, _fOnlyIfSelected);
            }
        }

        /// <summary>
        /// For device items, sets IsItemSelected from the device's stored flag first. It then
        /// decides expansion: null keeps the current state, and a value forces it. With true and
        /// _fOnlyIfSelected, an unselected node starts closed. Any expanded child reopens its
        /// parent. For example, with true and only-if-selected, an unselected line holding one
        /// selected device starts closed, the device returns true, and the line ends up expanded.
        /// </summary>
        private bool UpdateTreeViewItemSelectionStateAndSetIsExpanded(TreeListViewItem _tvi, bool? _fnIsExpanded, bool _fOnlyIfSelected = false)
        {
            bool fIsExpanded;

            #region Type
            if (IsTreeViewItemTypeDevice(_tvi))
            {
                bool fIsSelected = GetIsSelectedFromCorrespondigDevice(_tvi);
                // Changing IsItemSelected here may fire the tree's SelectedItemChanged, which
                // writes the same value back to the device, so the round trip leaves the device's
                // flag unchanged.
                _tvi.IsItemSelected = fIsSelected;
            }
            #endregion

            fIsExpanded = _tvi.IsExpanded;

            #region Ingore _fOnlyIfSelected if needed
            // A null expansion argument skips this block and leaves fIsExpanded at the node's
            // current IsExpanded.
            if (_fnIsExpanded.HasValue)
            {
                if (fIsExpanded != _fnIsExpanded.Value)
                {
                    fIsExpanded = _fnIsExpanded.Value;
                }

                // _fOnlyIfSelected is enabled, but we are deselecting the item 
                if (_fnIsExpanded.Value == true && _fOnlyIfSelected && !_tvi.IsItemSelected)
                {
                    fIsExpanded = false;    
                }
            }
            #endregion

            // recursive call for next child
            foreach (TreeListViewItem tviChild in _tvi.Items)
            {
                // Children run with the same arguments. Each returns its own final expansion,
                // which can only widen the parent's state.
                if (UpdateTreeViewItemSelectionStateAndSetIsExpanded(tviChild, _fnIsExpanded, _fOnlyIfSelected))
                {
                    if (!fIsExpanded)
                        fIsExpanded = true;
                }
            }

            // Set after the children so the parent reflects their outcome.
            _tvi.IsExpanded = fIsExpanded;

            return fIsExpanded;
        }

        /// <summary>
        /// Builds an area node whose text is the area address, then a space, then the area name.
        /// For example, address 1 and name "Main" give "1 Main". The node has no device in its tag
        /// and no context menu.
        /// </summary>
        private TreeListViewItem CreateTreeViewItemArea(IArea _area)
        {
            if (null == _area)
                return null;

            // Create an item
            var tvi = new TreeListViewItem();

            // Set Tag
            tvi.Tag = new TreeElementTag(EnumTreeElementType.tetArea);

            // Create item's header
            ImageSource imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Area);
            // Convert.ToString renders the numeric address in the current culture.
            string sNodeText = Convert.ToString(_area.Address);

            // The ComparableArea is handed to the header as its comparison object.
            var csa = new ComparableArea(_area);
            var ctvioot = CreateCustomTreeViewItemObject(imgNode, sNodeText + " " + _area.Name, null, null, false, csa);

            tvi.Header = ctvioot;

            return tvi;
        }

        /// <summary>
        /// Builds a building node whose icon follows the part's BuildingPartType. A type not listed
        /// leaves the icon null. The node carries no device and no context menu.
        /// </summary>
        private TreeListViewItem CreateTreeViewItemBuildingPart(IBuildingPart _buildingPart)
        {
            // Create an item
            var tvi = new TreeListViewItem();

            // Set Tag
            tvi.Tag = new TreeElementTag(EnumTreeElementType.tetBuildingElement);

            // Create item's header
            ImageSource imgNode = null;
            switch (_buildingPart.Type)
            {
                case BuildingPartType.Building:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Building);
                    break;
                case BuildingPartType.BuildingPart:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.BuildingPart);
                    break;
                case BuildingPartType.Corridor:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Corridor);
                    break;
                case BuildingPartType.DistributionBoard:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Cabinet);
                    break;
                case BuildingPartType.Floor:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Floor);
                    break;
                case BuildingPartType.Room:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Room);
                    break;
                case BuildingPartType.Stairway:
                    imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Stairway);
                    break;
                default:
                    break;
            }

            var cbp = new ComparableBuildingPart(_buildingPart);
            var ctvioot = CreateCustomTreeViewItemObject(imgNode, _buildingPart.Name, null, null, false, cbp);

            tvi.Header = ctvioot;

            return tvi;
        }

        /// <summary>
        /// Builds the folder that collects devices not placed in any building part. It gets no
        /// comparison object, unlike the area, line and building nodes.
        /// </summary>
        private TreeListViewItem CreateTreeViewItemDevicesWithNoBuildingPart()
        {
            // Create an item
            var tvi = new TreeListViewItem();

            // Set Tag
            tvi.Tag = new TreeElementTag(EnumTreeElementType.tetFolder);

            // Create item's header
            ImageSource imgNode = CreateBitmapImage(@"Images/Folder.png");

            var ctvioot = CreateCustomTreeViewItemObject(imgNode, Properties.Resources.sNoBuildingPart);

            tvi.Header = ctvioot;

            return tvi;
        }

        /// <summary>
        /// Builds the only kind of node that carries a device, and the only one that gets the
        /// context menu. A null device returns null.
        /// </summary>
        private TreeListViewItem CreateTreeViewItemDevice(ICSDevice _csDevice)
        {
            if (null == _csDevice)
                return null;

            // Create an item
            var tvi = new TreeListViewItem();

            #region Create item's header
            // Tag
            tvi.Tag = new TreeElementTag(EnumTreeElementType.tetDevice, _csDevice);

            // Node
            ImageSource imgNode = null;
            // Devices with a loaded tool key get a separate bundled icon; all others use the
            // standard device image from m_etsInfo.EtsResources.
            if (_csDevice.Device.IsToolKeyLoaded)
            {
                imgNode = CreateBitmapImage(@"Images/DeviceSec.png");
            }
            else
            {
                imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Device);
            }

            string sNodeText = _csDevice.CreateName();
            // The version text is shown as the header's optional text. UpdateTreeViewItemFirmware
            // later rewrites it with the same call.
            string sOptionalText = _csDevice.GetInstalledApplicationVersion(null);

            // Image state
            bool fDoRotate;
            // The initial state icon comes from the device's Info.State, which must be non-null
            // here.
            Viewbox vbState = GetViewboxFromDeviceState(_csDevice.Info.State, out fDoRotate);

            var cd = new ComparableDevice(_csDevice.Device);
            var ctvioot = CreateCustomTreeViewItemObject(imgNode, sNodeText, sOptionalText, vbState, fDoRotate, cd);

            tvi.Header = ctvioot;
            #endregion

            #region register events
            // Every device item shares the same menu instance. The opening handler receives the
            // item as sender and records it in the menu items' Tag.
            tvi.ContextMenu = m_cmTviDevices;
            // The handlers are attached per item. Items removed by a reload keep their handlers,
            // but they are no longer in the tree.
            tvi.ContextMenuOpening += new ContextMenuEventHandler(OnCmTreeViewItem_ContextMenuOpening);
            tvi.ContextMenuClosing += new ContextMenuEventHandler(OnCmTreeViewItem_ContextMenuClosing);
            #endregion

            return tvi;
        }

        /// <summary>
        /// Builds a line node whose text is the line address string, then a space, then the line
        /// name. A null line returns null.
        /// </summary>
        private TreeListViewItem CreateTreeViewItemLine(ILine _line)
        {
            if (null == _line)
                return null;

            // Create an item
            var tvi = new TreeListViewItem();

            // Set Tag
            tvi.Tag = new TreeElementTag(EnumTreeElementType.tetLine);

            // Create item's header
            ImageSource imgNode = null;
            // Compares the line's medium number with the private EnumMediumType values. Any number
            // other than IP, PL or RF gets the standard line icon.
            if (_line.MediumType.Number == (uint)EnumMediumType.IP)
            {
                imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.LineIp);
            }
            else if (_line.MediumType.Number == (uint)EnumMediumType.PL)
            {
                imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.LinePowerline);
            }
            else if (_line.MediumType.Number == (uint)EnumMediumType.RF)
            {
                imgNode = CreateBitmapImage(@"Images/LineRf.png");
            }
            else
            {// TP
                imgNode = m_etsInfo.EtsResources.GetImage(EtsImageResource.Line);
            }
            string sNodeText = _line.AddressString;

            var cl = new ComparableLine(_line);
            var ctvioot = CreateCustomTreeViewItemObject(imgNode, sNodeText + " " + _line.Name, null, null, false, cl);
            tvi.Header = ctvioot;           

            return tvi;
        }

        /// <summary>
        /// Builds the area and line hierarchy from the project's default installation, then syncs
        /// selection and expands every node.
        /// </summary>
        private void DoReadDevices_TopologyView(TreeListView _tvDevs)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            // Writes into tvDevices.Items directly. The only caller passes tvDevices as _tvDevs,
            // so the two refer to the same tree.
            DoReadAreas(m_project.DefaultInstallation.Areas, tvDevices.Items);

            // Selection and expansion are applied only after the whole hierarchy exists, so the
            // parent nodes are opened as well.
            UpdateTreeViewSelectionStateAndExpand(_tvDevs, false);

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Adds one node per area with a positive address and places its lines under it. The lines
        /// of an area with address 0 are placed at the top level of the tree, without an area node.
        /// </summary>
        private void DoReadAreas(IAreaCollection _arCollection, ItemCollection _tviCollection)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            foreach (IArea area in _arCollection)
            {
                // An area with address 0 gets no node of its own.
                if (0 < area.Address)
                {
                    TreeListViewItem tviArea = CreateTreeViewItemArea(area);
                    _tviCollection.Add(tviArea);

                    DoReadLines(area.Lines, tviArea.Items);
                }
                else
                {
                    // Uses the tree's top-level collection, not _tviCollection. In the topology
                    // builder these are the same collection.
                    DoReadLines(area.Lines, tvDevices.Items);
                }
            }

            // Sorts only collections that received items.
            if (0 < _tviCollection.Count)
            {
                SortTreeViewItemCollection(_tviCollection);
            }

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        private void DoReadLines(ILineCollection _lineCollection, ItemCollection _tviCollection)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            foreach (ILine line in _lineCollection)
            {
                ItemCollection tvisubitems = null;

                if (0 < line.Address)
                {
                    TreeListViewItem tviLine = CreateTreeViewItemLine(line);
                    _tviCollection.Add(tviLine);

                    tvisubitems = tviLine.Items;
                }
                else
                {
                    tvisubitems = _tviCollection;
                }

                // Only devices the manager has cached appear. Project devices missing from the
                // cache are skipped without a placeholder.
                foreach (IDevice device in line.Devices)
                {
                    ICSDevice csDevice = m_deviceManager.GetDeviceFromCache(device.Id);
                    if (null != csDevice)
                    {
                        TreeListViewItem tviDevice = CreateTreeViewItemDevice(csDevice);
                        tvisubitems.Add(tviDevice);
                    }
                }

                // Sorts the line's children, or the parent collection when the line had no node of
                // its own.
                if (0 < tvisubitems.Count)
                {
                    SortTreeViewItemCollection(tvisubitems);
                }
            }

            // Sorts the parent collection again once all lines are in, so line nodes and any
            // directly placed devices end up ordered together.
            if (0 < _tviCollection.Count)
            {
                SortTreeViewItemCollection(_tviCollection);
            }

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Builds the building hierarchy, then gathers every cached device that no building part
        /// claimed into a separate folder node, and finally syncs selection and expands every node.
        /// </summary>
        private void DoReadDevices_BuildingView(TreeListView _tvDevs)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            // Keep all ID's of devices from devicesCache
            List<string> liNoBuildingPartDeviceIDs = new List<string>();
            // Starts with the Id of every cached device. DoReadBuildingParts removes each Id it
            // places, so whatever is left has no location. For example, with cached devices A, B
            // and C where only A sits in a room, B and C end up in the folder.
            liNoBuildingPartDeviceIDs.AddRange(m_deviceManager.DevicesCache.Devices.Keys);

            // The list is passed by reference and shrinks as the recursion places devices.
            DoReadBuildingParts(m_project.DefaultInstallation.Buildings, tvDevices.Items, ref liNoBuildingPartDeviceIDs);

            // The folder is created only when at least one device is left over.
            if (0 < liNoBuildingPartDeviceIDs.Count)
            {
                AddTreeViewItemForDevicesWithNoBuildingPart(liNoBuildingPartDeviceIDs, tvDevices.Items);
            }

            UpdateTreeViewSelectionStateAndExpand(_tvDevs, false);

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Adds a node per building part, puts the part's cached devices under it, and then
        /// recurses into the sub-parts below those devices. Each placed device's Id is removed from
        /// the leftover list.
        /// </summary>
        private void DoReadBuildingParts(IBuildingPartCollection _bpCollection, ItemCollection _tviCollection, ref List<string> _liNoBuildingPartDeviceIDs)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            foreach (IBuildingPart buildingpart in _bpCollection)
            {
                TreeListViewItem tviBuildingPart = CreateTreeViewItemBuildingPart(buildingpart);
                _tviCollection.Add(tviBuildingPart);

                // without location devices
                foreach (IDevice dev in buildingpart.Devices)
                {
                    // Devices are looked up by Id, so a project device missing from the cache is
                    // neither shown nor removed from the list.
                    var strDeviceID = dev.Id;
                    ICSDevice csDevice = m_deviceManager.GetDeviceFromCache(strDeviceID);
                    if (null != csDevice)
                    {
                        TreeListViewItem tviDevice = CreateTreeViewItemDevice(csDevice);
                        tviBuildingPart.Items.Add(tviDevice);

                        // List.Remove drops the first matching Id and does nothing if it is
                        // already gone, so a device listed under two parts appears twice without
                        // causing an error.
                        _liNoBuildingPartDeviceIDs.Remove(strDeviceID);
                    }
                }

                // sort
                if (0 < tviBuildingPart.Items.Count)
                {
                    // Sorts the devices before the sub-parts are added. The recursive call below
                    // sorts the same collection again after it has added them.
                    SortTreeViewItemCollection(tviBuildingPart.Items);
                }

                // recursive call
                DoReadBuildingParts(buildingpart.BuildingParts, tviBuildingPart.Items, ref _liNoBuildingPartDeviceIDs);
            }

            // Sorts the sibling parts at this level once all of them are in.
            if (0 < _tviCollection.Count)
            {
                SortTreeViewItemCollection(_tviCollection);
            }

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Adds the folder for unplaced devices and fills it from the leftover Ids. A null or empty
        /// list adds nothing.
        /// </summary>
        private void AddTreeViewItemForDevicesWithNoBuildingPart(List<string> _liNoBuildingPartDeviceIDs, ItemCollection _tviCollection)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            if (null == _liNoBuildingPartDeviceIDs)
                return;

            if (_liNoBuildingPartDeviceIDs.Count == 0 )
                return;

            TreeListViewItem tviBuildingPart = CreateTreeViewItemDevicesWithNoBuildingPart();
            _tviCollection.Add(tviBuildingPart);

            // without location devices
            foreach (var strDeviceID in _liNoBuildingPartDeviceIDs)
            {
                // Ids come from the cache's own keys, but each is still looked up and null-checked
                // before a node is built.
                ICSDevice csDevice = m_deviceManager.GetDeviceFromCache(strDeviceID);
                if (null != csDevice)
                {
                    TreeListViewItem tviDevice = CreateTreeViewItemDevice(csDevice);
                    tviBuildingPart.Items.Add(tviDevice);
                }
            }

            // sort
            if (0 < tviBuildingPart.Items.Count)
            {
                SortTreeViewItemCollection(tviBuildingPart.Items);
            }

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }

        /// <summary>
        /// Null-safe setter for an item's background brush.
        /// </summary>
        private void SetTreeViewItemBackground(TreeListViewItem _tvi, Brush _brush)
        {
            if (null == _tvi)
                return;

            _tvi.Background = _brush;
        }

        /// <summary>
        /// Null-safe setter for an item's foreground brush.
        /// </summary>
        private void SetTreeViewItemForeground(TreeListViewItem _tvi, Brush _brush)
        {
            if (null == _tvi)
                return;

            _tvi.Foreground = _brush;
        }

        /// <summary>
        /// Sets the brush only on TextBlock children of the grid. CheckBox and Image children are
        /// skipped explicitly, and any other type is ignored.
        /// </summary>
        private void SetGridBackground(Grid _grid, Brush _brush)
        {
            if (null == _grid)
                return;

            foreach (var control in _grid.Children)
            {
                // Each child is used without a null check after the as-cast, so every child must
                // be a UIElement.
                UIElement uie = control as UIElement;

                // Exact type comparison, so subclasses of CheckBox, Image or TextBlock fall
                // through unchanged.
                if (uie.GetType().Equals(typeof(CheckBox)) ||
                    uie.GetType().Equals(typeof(Image)) )
                {
                    // no update
                }
                else if (uie.GetType().Equals(typeof(TextBlock)))
                {
                    (uie as TextBlock).Background = _brush;
                }
            }
        }

        /// <summary>
        /// Deselects every item at every depth through the tree's Deselect, with selection-change
        /// events enabled.
        /// </summary>
        private void DeselectAllTreeViewItems()
        {
            foreach (TreeListViewItem tvi in tvDevices.Items)
            {
                DeselectTreeViewItems(tvi);
            }
        }

        /// <summary>
        /// Deselects the item first and then its whole subtree.
        /// </summary>
        private void DeselectTreeViewItems(TreeListViewItem _tvi)
        {
            DeselectTreeViewItem(_tvi);

            foreach (TreeListViewItem tviChild in _tvi.Items)
            {
                DeselectTreeViewItems(tviChild);
            }
        }

        /// <summary>
        /// Returns the item's tri-state check value, or null for a missing item, so null also
        /// covers "no item".
        /// </summary>
        private bool? GetTreeViewItemCheckedState(TreeListViewItem _tvi)
        {
            if (null == _tvi)
                return null;

            return _tvi.IsChecked;
        }
        #endregion


        #region Private (EventHandler)
        /// <summary>
        /// Writes the selection state of both the item that lost focus and the item that gained it
        /// back to their devices. This keeps the devices' Info.IsSelected in step with the tree,
        /// which GetSelectedDevicesFromCache and the rebuild logic rely on.
        /// </summary>
        private void OnTvDevices_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is TreeListView)
            {
                // The old item is written first, so its device is marked unselected before the new
                // one is marked.
                if (null != e.OldValue)
                {
                    var tvi = e.OldValue as TreeListViewItem;
                    if (null != tvi)
                    {
                        SetIsSelectedOfCorrespondigDevice(tvi);
                    }
                }

                if (null != e.NewValue)
                {
                    var tvi = e.NewValue as TreeListViewItem;
                    if (null != tvi)
                    {
                        SetIsSelectedOfCorrespondigDevice(tvi);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards only selection changes that have a tree item as the new value. The outward
        /// event is still subject to the update counter.
        /// </summary>
        private void OnTvDevices_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is TreeListView)
            {
                var tvi = e.NewValue as TreeListViewItem;
                if (null != tvi)
                {
                    FireEventSelectedTreeViewItemChanged(tvi);
                }
            }
        }

        /// <summary>
        /// While any BeginUpdate is outstanding, the outward notification is dropped rather than
        /// queued, so callers that batch changes must raise their own refresh afterwards.
        /// </summary>
        private void FireEventSelectedTreeViewItemChanged(TreeListViewItem _tvi)
        {
            if (IsUpdating())
                return;

            SelectedTreeViewItemChanged?.Invoke(this, new SelectedTreeViewItemChangedEventArgs(_tvi));
        }

        /// <summary>
        /// Rebuilds the tree for the newly chosen layout, clearing whatever the previous layout had
        /// shown.
        /// </summary>
        private void OnCbPossibleDeviceViews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            ReloadDeviceView();

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));
        }


        /// <summary>
        /// With multi-selection the item is only flagged as selected. Otherwise the tree's Select
        /// is used, with the event flag passed through. _fDontFireEventSelectionChanged has no
        /// effect on the multi-select path.
        /// </summary>
        private void SelectTreeViewItem(TreeListViewItem _tvi, bool _fAllowMultiSelection, bool _fDontFireEventSelectionChanged = false)
        {
            if (_fAllowMultiSelection)
            {
                // Adds the item to the selection and keeps the others: the tree's Select clears
                // them unless Ctrl is held, and it is not when a menu item is clicked.
                _tvi.IsItemSelected = true;
            }
            else
            {
                // The multi-select flag passed here is always false, because the true case is
                // handled above.
                tvDevices.Select(_tvi, _fAllowMultiSelection, _fDontFireEventSelectionChanged);
            }
        }

        /// <summary>
        /// Delegates to the tree and passes through whether the selection-change event should be
        /// raised.
        /// </summary>
        private void DeselectTreeViewItem(TreeListViewItem _tvi, bool _fDontFireEventSelectionChanged = false)
        {
            tvDevices.Deselect(_tvi, _fDontFireEventSelectionChanged);
        }

        /// <summary>
        /// Deselects the device's item and lets the tree raise its selection-change event.
        /// </summary>
        public void DeselectTreeViewItemCorrespondingToDevice(ICSDevice _dev)
        {
            DeselectTreeViewItemCorrespondingToDevice(_dev, false);
        }

        /// <summary>
        /// Same lookup and deselect, but the tree is asked not to raise the selection-change event.
        /// </summary>
        public void DeselectTreeViewItemCorrespondingToDeviceWithoutNotification(ICSDevice _dev)
        {
            DeselectTreeViewItemCorrespondingToDevice(_dev, true);
        }

        /// <summary>
        /// The item is looked up by device Id in the current layout and may be null when the device
        /// is not shown.
        /// </summary>
        private void DeselectTreeViewItemCorrespondingToDevice(ICSDevice _dev, bool _fDontFireEventSelectionChanged)
        {
            var tviToDeselect = GetTreeViewItemFromDevice(tvDevices.Items, _dev);
            DeselectTreeViewItem(tviToDeselect, _fDontFireEventSelectionChanged);
        }

        /// <summary>
        /// Clears the item references that were stored at opening, after the clicked item's Click,
        /// which the menu raises only once it has closed.
        /// </summary>
        private void OnCmTreeViewItem_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            #region Tag nach Schlieszen von ContextMenu löschen
            // Queued at Background priority instead of run at once. A synchronous clear would
            // leave the Click handler reading a null Tag, and every command handler would then
            // return early.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                m_cmiCheckDeviceStatus.Tag = null;
                m_cmiSelectDevicesWithSameType.Tag = null;
                m_cmiRestartDevice.Tag = null;
                m_cmiUnloadDevice.Tag = null;
                m_cmiFactoryResetDevice.Tag = null;
            }));
            #endregion
        }


        /// <summary>
        /// Runs before the shared menu opens on a device item. It first hides and disables every
        /// entry, cancels the menu for items that are not devices, selects the item, and then
        /// enables each entry according to the selection and the device's state.
        /// </summary>
        private void OnCmTreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var tvi = sender as TreeListViewItem; // kommt von TreeViewItem, da ContextMenu ein Attribut vom TreeViewItem im Designer ist

            #region Reset MenuItems to default
            // Resetting first means an early return below never leaves entries enabled from a
            // previous opening.
            m_cmiCheckDeviceStatus.IsEnabled = false;
            m_cmiSelectDevicesWithSameType.IsEnabled = false;
            m_cmiRestartDevice.IsEnabled = false;
            m_cmiUnloadDevice.IsEnabled = false;
            m_cmiFactoryResetDevice.IsEnabled = false; // reset

            m_cmiCheckDeviceStatus.Visibility = Visibility.Hidden;
            m_cmiSelectDevicesWithSameType.Visibility = Visibility.Hidden;
            m_cmiRestartDevice.Visibility = Visibility.Hidden;
            m_cmiUnloadDevice.Visibility = Visibility.Hidden;
            m_cmiFactoryResetDevice.Visibility = Visibility.Hidden; // reset
            #endregion

            #region Abort if tvi is not TreeViewItem
            // Setting Handled in ContextMenuOpening stops WPF from opening the menu at all.
            if (null == tvi)
            {
                e.Handled = true;
                return;
            }
            #endregion

            #region Abort if selected TreeViewItem is a no device
            if (!IsTreeViewItemTypeDevice(tvi))
            {
                e.Handled = true;
                return;
            }
            #endregion

            #region Select tvi if not selected
            // Right-clicking an unselected device makes it the sole selection, through the
            // non-multi Select with events enabled. From then on the command handlers see a
            // selected item and raise their requests with a null device.
            if (!tvi.IsItemSelected)
            {
                tvDevices.Select(tvi, false, false);
            }
            #endregion

            #region Variablen für Menüeinträge
            // Flag mask of states in which restart, unload and factory reset are offered. dsError,
            // dsUnknown and dsInProgress are left out of the mask.
            EnumDeviceState enStates = EnumDeviceState.dsNoUpdate |
                                       EnumDeviceState.dsOpenUpdate |
                                       EnumDeviceState.dsUpdate |
                                       EnumDeviceState.dsUpdateSecure |
                                       EnumDeviceState.dsUpgrade |
                                       EnumDeviceState.dsNewerFirmware;
            // The tree item was selected just above, so this counts how many selected devices fall
            // within the mask.
            bool fAreMultipleTreeViewItemsSelected = AreMultipleTreeViewItemsSelected(tvi, enStates);

            bool fIsMatchDevice = false;
            // The item has already passed IsTreeViewItemTypeDevice, so this returns the tag's
            // device.
            ICSDevice csDevice = GetDeviceFromTreeViewItem(tvi, true);
            if (null != csDevice)
            {
                // Asks whether this device is selected and in one of the masked states.
                fIsMatchDevice = csDevice.IsMatchDevice(true, enStates);
            }

            // True when any selected device has an individual address. This enables the status
            // check.
            bool fHasValidIndividualAddressFromSelectedDevices = GetHasValidIndividualAddressFromSelectedDevices(tvi);
            #endregion

            #region Set some variables
            // Every entry stores the same item. The click handlers read it back, and the closing
            // handler clears it after the click has run.
            m_cmiCheckDeviceStatus.Tag = tvi;
            m_cmiSelectDevicesWithSameType.Tag = tvi;
            m_cmiRestartDevice.Tag = tvi;
            m_cmiUnloadDevice.Tag = tvi;
            m_cmiFactoryResetDevice.Tag = tvi; // reset
            #endregion

            #region CheckDeviceStatus ME
            m_cmiCheckDeviceStatus.IsEnabled = fHasValidIndividualAddressFromSelectedDevices;
            m_cmiCheckDeviceStatus.Visibility = Visibility.Visible;
            #endregion

            #region SelectDevicesWithSameType MI
            // Always enabled, because reaching this point already means the item is a device.
            m_cmiSelectDevicesWithSameType.IsEnabled = true; // -> IsTreeViewItemTypeDevice
            m_cmiSelectDevicesWithSameType.Visibility = Visibility.Visible;
            #endregion

            #region RestartDevice ME
            // Restart and unload need exactly one selected device in an allowed state. For
            // example, two selected devices that are both in dsUpdate disable them, while a single
            // dsUpdate device enables them.
            m_cmiRestartDevice.IsEnabled = fIsMatchDevice && !fAreMultipleTreeViewItemsSelected;
            m_cmiRestartDevice.Visibility = Visibility.Visible;
            #endregion

            #region UnloadDevice ME
            m_cmiUnloadDevice.IsEnabled = fIsMatchDevice && !fAreMultipleTreeViewItemsSelected;
            m_cmiUnloadDevice.Visibility = Visibility.Visible;
            #endregion

            #region FactoryReset ME // reset
            // Factory reset uses OR instead: it is enabled for one matching device, and also
            // whenever several devices in allowed states are selected, even if this item's own
            // device is not in an allowed state.
            m_cmiFactoryResetDevice.IsEnabled = fIsMatchDevice || fAreMultipleTreeViewItemsSelected;
            m_cmiFactoryResetDevice.Visibility = Visibility.Visible;
            #endregion
        }

        #region MenuItem Clicks
        /// <summary>
        /// Reads the item stored at opening. A selected item raises the request without a specific
        /// device, and an unselected one raises it with that item's device.
        /// </summary>
        private void OnMenuItemCheckDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            TreeListViewItem tvi = (sender as MenuItem).Tag as TreeListViewItem;
            // A null Tag, for example after the closing handler has cleared it, fails this check
            // and ends the click.
            if (!IsTreeViewItemTypeDevice(tvi))
                return;

            if (tvi.IsItemSelected)
            {
                CheckDeviceState(null);
            }
            else
            {
                CheckDeviceState(tvi);
            }
        }

        /// <summary>
        /// Same pattern as the status check: a selected item sends a null device, and an unselected
        /// item sends its own device.
        /// </summary>
        private void OnMenuItemRestartDevice_Click(object sender, RoutedEventArgs e)
        {
            TreeListViewItem tvi = (sender as MenuItem).Tag as TreeListViewItem;
            if (!IsTreeViewItemTypeDevice(tvi))
                return;

            if (tvi.IsItemSelected)
            {
                RestartDevice(null);
            }
            else
            {
                RestartDevice(tvi);
            }
        }

        /// <summary>
        /// Menu-triggered unloads always pass false for the full-unload flag.
        /// </summary>
        private void OnMenuItemUnloadDevice_Click(object sender, RoutedEventArgs e)
        {
            TreeListViewItem tvi = (sender as MenuItem).Tag as TreeListViewItem;
            if (!IsTreeViewItemTypeDevice(tvi))
                return;

            if (tvi.IsItemSelected)
            {
                UnloadDevice(null, false);
            }
            else
            {
                UnloadDevice(tvi, false);
            }
        }

        /// <summary>
        /// Same selected-or-single pattern for the factory reset request.
        /// </summary>
        private void OnMenuItemFactoryResetDevice_Click(object sender, RoutedEventArgs e) // reset
        {
            TreeListViewItem tvi = (sender as MenuItem).Tag as TreeListViewItem;
            if (!IsTreeViewItemTypeDevice(tvi))
                return;

            if (tvi.IsItemSelected)
            {
                FactoryResetDevice(null);
            }
            else
            {
                FactoryResetDevice(tvi);
            }
        }

        /// <summary>
        /// A selected device item matches against the types of all selected devices, while any
        /// other item matches only against its own device's type. The outward event fires once,
        /// with this item, and only if some item changed.
        /// </summary>
        private void OnMenuItemSelectDevicesWithSameType_Click(object sender, RoutedEventArgs e)
        {
            TreeListViewItem tvi = (sender as MenuItem).Tag as TreeListViewItem;
            if (null == tvi)
                return;

            bool fTreeViewItemWasSelected = false;

            // The type check sits here rather than in an early return, so a selected non-device
            // item falls through to the single-device branch, where it yields no device and
            // nothing changes.
            if (tvi.IsItemSelected && IsTreeViewItemTypeDevice(tvi))
            {
                fTreeViewItemWasSelected = SelectDevicesWithSameType();
            }
            else
            {
                ICSDevice csDevice = GetDeviceFromTreeViewItem(tvi, true);
                if (null != csDevice)
                {
                    var hsDeviceTypes = new HashSet<ulong>();
                    ulong nHardwareType = csDevice.Info.HardwareTypeAsLong;
                    hsDeviceTypes.Add(nHardwareType);

                    fTreeViewItemWasSelected = SelectDevicesWithSameType(hsDeviceTypes);
                }
            }

            if (fTreeViewItemWasSelected)
            {
                FireEventSelectedTreeViewItemChanged(tvi);
            }
        }
        #endregion
        #endregion


        #region Private (Event methods)
        /// <summary>
        /// A null item raises the request with a null device. An item that is not a device is
        /// ignored, and a device item sends its device.
        /// </summary>
        private void CheckDeviceState(TreeListViewItem _tviDevice)
        {
            if (null == _tviDevice)
            {
                FireEventCheckDeviceStateRequested(null);
                return;
            }

            if (!IsTreeViewItemTypeDevice(_tviDevice))
                return;

            ICSDevice csDevice = GetDeviceFromTreeViewItem(_tviDevice, true);
            if (null != csDevice)
            {
                FireEventCheckDeviceStateRequested(csDevice);
            }
        }

        /// <summary>
        /// Same three-way routing as CheckDeviceState, for restart requests.
        /// </summary>
        private void RestartDevice(TreeListViewItem _tviDevice)
        {
            if (null == _tviDevice)
            {
                FireEventRestartDeviceRequested(null);
                return;
            }

            if (!IsTreeViewItemTypeDevice(_tviDevice))
                return;

            ICSDevice csDevice = GetDeviceFromTreeViewItem(_tviDevice, true);
            if (null != csDevice)
            {
                FireEventRestartDeviceRequested(csDevice);
            }
        }

        /// <summary>
        /// Same three-way routing, which also forwards the full-unload flag into the event
        /// arguments.
        /// </summary>
        private void UnloadDevice(TreeListViewItem _tviDevice, bool _fFullUnload)
        {
            if (null == _tviDevice)
            {
                FireEventUnloadDeviceRequested(null, _fFullUnload);
                return;
            }

            if (!IsTreeViewItemTypeDevice(_tviDevice))
                return;

            ICSDevice csDevice = GetDeviceFromTreeViewItem(_tviDevice, true);
            if (null != csDevice)
            {
                FireEventUnloadDeviceRequested(csDevice, _fFullUnload);
            }
        }

        /// <summary>
        /// Same three-way routing, for factory reset requests.
        /// </summary>
        private void FactoryResetDevice(TreeListViewItem _tviDevice)
        {
            if (null == _tviDevice)
            {
                FireEventFactoryResetDeviceRequested(null);
                return;
            }

            if (!IsTreeViewItemTypeDevice(_tviDevice))
                return;

            ICSDevice csDevice = GetDeviceFromTreeViewItem(_tviDevice, true);
            if (null != csDevice)
            {
                FireEventFactoryResetDeviceRequested(csDevice);
            }
        }

        /// <summary>
        /// Builds the argument object even when no one has subscribed. The null-conditional invoke
        /// then skips the call.
        /// </summary>
        private void FireEventCheckDeviceStateRequested(ICSDevice _csDevice)
        {
            var cdsrea = new CheckDeviceStateRequestedEventArgs(_csDevice);
            CheckDeviceStateRequested?.Invoke(this, cdsrea);
        }

        private void FireEventRestartDeviceRequested(ICSDevice _csDevice)
        {
            var rdrea = new RestartDeviceRequestedEventArgs(_csDevice);
            RestartDeviceRequested?.Invoke(this, rdrea);
        }

        private void FireEventUnloadDeviceRequested(ICSDevice _csDevice, bool _fFullUnload)
        {
            var udrea = new UnloadDeviceRequestedEventArgs(_csDevice, _fFullUnload);
            UnloadDeviceRequested?.Invoke(this, udrea);
        }

        private void FireEventFactoryResetDeviceRequested(ICSDevice _csDevice)
        {
            var frdrea = new FactoryResetDeviceRequestedEventArgs(_csDevice);
            FactoryResetDeviceRequested?.Invoke(this, frdrea);
        }

        /// <summary>
        /// Returns the tag's device for device items and null for a null item or any other node
        /// type. The tag is read without a null check, so the item must carry a TreeElementTag.
        /// </summary>
        private ICSDevice GetDeviceFromTreeViewItem(TreeViewItem _tvi, bool _fCheckIndividualAddress)
        {
            m_log.Debug(string.Format("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name));

            ICSDevice csDevice = null;

            #region Selected tvi is device
            if (null != _tvi)
            {
                var ttTag = _tvi.Tag as TreeElementTag;
                if (ttTag.TreeElementType == EnumTreeElementType.tetDevice)
                {
                    csDevice = ttTag.Device;
                }
            }
            #endregion

            m_log.Debug(string.Format("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name));

            return csDevice;
        }

        /// <summary>
        /// Depth-first collection of every selected device item in the subtree, in tree order,
        /// appended to the caller's list.
        /// </summary>
        private static void AddSelectedTreeViewItemToList(TreeListViewItem _tvi, ref List<TreeListViewItem> _liSelectedTreeViewItems)
        {
            if (_tvi.IsItemSelected && IsTreeViewItemTypeDevice(_tvi))
            {
                _liSelectedTreeViewItems.Add(_tvi);
            }

            foreach (TreeListViewItem tvi in _tvi.Items)
            {
                AddSelectedTreeViewItemToList(tvi, ref _liSelectedTreeViewItems);
            }
        }
        #endregion

        /// <summary>
        /// Numbers compared against a line's MediumType.Number to choose its icon. TP is never
        /// tested, because every value not listed falls back to the standard line icon.
        /// </summary>
        private enum EnumMediumType
        {
            TP = 0,
            PL = 1,
            RF = 2,
            IP = 5
        }
        #endregion
    }
}
