using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using Dratalix.CS.ServiceApp.Events;

using DranoTra.Ets.Sdk.Parameter;
using DranoTra.Ets.Sdk.Project;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Common.Types;
using DranoTra.Ets.Sdk.Product;

namespace Dratalix.CS.ServiceApp
{
    public class CSDeviceManager : Base.Pattern.DisposableBase, IDeviceManager, IHasBackgroundWorker, ICanFireDebugMsgEvent
    {
        #region ENUMS

        /// <summary>
        /// All availeble device states
        /// </summary>
        public const EnumDeviceState eSTATES_EXCEPT_UNKNOWN                        = EnumDeviceState.dsNoUpdate
                                                                                   | EnumDeviceState.dsOpenUpdate
                                                                                   | EnumDeviceState.dsUpdate
                                                                                   | EnumDeviceState.dsUpdateSecure
                                                                                   | EnumDeviceState.dsUpgrade
                                                                                   | EnumDeviceState.dsError
                                                                                   | EnumDeviceState.dsNewerFirmware;

        /// <summary>
        /// Availabe device states without dsUnknown and dsError 
        /// </summary>
        public const EnumDeviceState eSTATES_EXCEPT_UNKNOWN_AND_ERROR              = EnumDeviceState.dsNoUpdate
                                                                                   | EnumDeviceState.dsOpenUpdate
                                                                                   | EnumDeviceState.dsUpdate
                                                                                   | EnumDeviceState.dsUpdateSecure
                                                                                   | EnumDeviceState.dsUpgrade
                                                                                   | EnumDeviceState.dsNewerFirmware;

        /// <summary>
        /// Available device states withouit lower states
        /// </summary>
        public const EnumDeviceState eSTATES_EXCEPT_UNKNOWN_ERROR_AND_NEWER_FIRMWARE = EnumDeviceState.dsNoUpdate
                                                                                   | EnumDeviceState.dsOpenUpdate
                                                                                   | EnumDeviceState.dsUpdate
                                                                                   | EnumDeviceState.dsUpdateSecure
                                                                                   | EnumDeviceState.dsUpgrade;

        /// <summary>
        /// Availabe device states without dsUnknown and dsError and dsNoUpdate 
        /// </summary>
        public const EnumDeviceState eSTATES_EXCEPT_UNKNOWN_AND_ERROR_AND_NO_UPDATE = EnumDeviceState.dsOpenUpdate
                                                                                   | EnumDeviceState.dsUpdate
                                                                                   | EnumDeviceState.dsUpdateSecure
                                                                                   | EnumDeviceState.dsUpgrade
                                                                                   | EnumDeviceState.dsNewerFirmware;

        /// <summary>
        /// Every state except dsNewerFirmware, including dsUnknown.
        /// </summary>
        public const EnumDeviceState eSTATES_EXCEPT_NEWER_FIRMWARE                 = EnumDeviceState.dsUnknown
                                                                                   | EnumDeviceState.dsNoUpdate
                                                                                   | EnumDeviceState.dsOpenUpdate
                                                                                   | EnumDeviceState.dsUpdate
                                                                                   | EnumDeviceState.dsUpdateSecure
                                                                                   | EnumDeviceState.dsUpgrade
                                                                                   | EnumDeviceState.dsError;

        #endregion // ENUMS

        #region FIELDS

        private ILogger m_log = null;

        private readonly IProject                      m_project;
        private Data.IUpdateDataManager                m_updateDataManager = null;
        private IEnumerable<IDevice>                   m_liDevices = null;

        private IDevicesCache m_devicesCache = null;
        #endregion // FIELDS

        #region PROPERTIES

        /// <summary>
        /// Property to access the DevicesCache
        /// </summary>
        public IDevicesCache DevicesCache { get { return this.m_devicesCache; } }

        /// <summary>
        /// Property to set all devices
        /// </summary>
        public IEnumerable<IDevice> Devices
        {
            // Setting null makes GetAllDevicesFromEts read from the project again.
            set { this.m_liDevices = value; }
        }

        /// <summary>
        /// Property to check if background worker is busy or not
        /// </summary>
        public bool IsWorkerBusy { get => this.DevicesCache.IsLoadDevicesFromEtsProjectBusy(); }

        #endregion // PROPERTIES

        #region EVENTS
        /// <summary>
        /// Event for device collection event forwarding
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> DeviceCollectionChanged;

        /// <summary>
        /// Event for DevicesCache event forwarding
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> DevicesCacheChanged;

        /// <summary>
        /// ProgressUpdateService event forwarding 
        /// </summary>
        public event System.EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs> DeviceCacheLoadDevicesCompleteEvent;

        /// <summary>
        /// ProgressUpdateService event forwarding 
        /// </summary>
        public event System.EventHandler<System.ComponentModel.ProgressChangedEventArgs> DeviceCacheLoadDevicesProgressChangedEvent;

        /// <summary>
        /// Event for debug message event forwarding from backgroundworker
        /// </summary>
        public event EventHandler<Events.DebugMessageEventArgs> DebugMessageEvent;
        #endregion //EVENTS

        #region CTOR/DTOR

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="_log"></param>
        /// <param name="_project"></param>
        /// <param name="_liDevices"></param>
        public CSDeviceManager(ILogger _log, IProject _project, Data.IUpdateDataManager _updateDataManager, IEnumerable<IDevice> _liDevices = null)
        {
            this.m_log              = _log;
            this.m_project          = _project;
            this.m_updateDataManager = _updateDataManager;
            this.m_liDevices        = _liDevices;

            InitDevicesCache(_log);
        }

        /// <summary>
        /// Dtor
        /// </summary>
        /// <param name="_fDisposing"></param>
        protected override void Dispose(bool _fDisposing)
        {
            // Disposing a second time does nothing.
            if(this.Disposed)
            {
                return;
            }
            if(_fDisposing)
            {
                // Handlers are removed before the cache is disposed, so it cannot raise events
                // into this manager afterwards.
                UnregisterEventHandlerOfDeviceCollection();

                if(this.m_devicesCache != null)
                {
                    UnregisterEventHandlerOfDevicesCache(this.m_devicesCache);
                    this.m_devicesCache.Dispose();
                    this.m_devicesCache = null;
                }
            }
            base.Dispose(_fDisposing);
        }

        /// <summary>
        /// Function to initialize all needed devices and devices in cache
        /// </summary>
        /// <param name="_hsSupportedManufacturerIds"></param>
        /// <param name="_dicSupportedHWTypesForManufacturer"></param>
        public void Init(HashSet<ushort> _hsSupportedManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null)
        {
            RegisterEventHandlerOfDeviceCollection();
                
            this.m_devicesCache.Init(true, _hsSupportedManufacturerIds, _dicSupportedHWTypesForManufacturer);
        }

        /// <summary>
        /// Function to cancel background worker
        /// </summary>
        public void DoCancelWorker()
        {
            this.DevicesCache.DoCancelLoadDevicesFromEtsProject();
        }

        /// <summary>
        /// Function to cancel background worker if is busy
        /// </summary>
        public void DoCancelWorkerIfIsBusy()
        {
            if(this.IsWorkerBusy)
            {
                this.DoCancelWorker();
            }
        }

        #endregion // CTOR/DTOR

        #region INIT DEVICECACHE

        /// <summary>
        /// Function to initialize DevicesCache and Register event handler
        /// </summary>
        /// <param name="_log"></param>
        public void InitDevicesCache(ILogger _log)
        {
            // The cache is created once. Later calls keep the existing cache and logger.
            if (this.m_devicesCache != null)
            {
                return;
            }
            this.m_devicesCache = new CSDevicesCache(_log);
            RegisterEventHandlerOfDevicesCache(this.m_devicesCache);
        }

        #endregion // INIT DEVICECACHE

        #region EVENT HANDLING

        /// <summary>
        /// Function to register all needed event handlers of DevicesCache
        /// </summary>
        /// <param name="_devicesCache"></param>
        private void RegisterEventHandlerOfDevicesCache(IDevicesCache _devicesCache)
        {
            // Unsubscribing first ensures each handler is attached at most once, even if
            // registration runs again.
            UnregisterEventHandlerOfDevicesCache(_devicesCache);

            _devicesCache.LoadDevicesCompleteEvent += OnDeviceCacheLoadDevicesCompleteEvent;
            _devicesCache.LoadDevicesProgressChangedEvent += OnDeviceCacheLoadDevicesProgressChangedEvent;
            _devicesCache.DebugMessageEvent += OnDebugMessageEvent;
        }

        /// <summary>
        /// Function to unregister all needed event handlers of DevicesCache
        /// </summary>
        /// <param name="_devicesCache"></param>
        private void UnregisterEventHandlerOfDevicesCache(IDevicesCache _devicesCache)
        {
            _devicesCache.LoadDevicesCompleteEvent -= OnDeviceCacheLoadDevicesCompleteEvent;
            _devicesCache.LoadDevicesProgressChangedEvent -= OnDeviceCacheLoadDevicesProgressChangedEvent;
            _devicesCache.DebugMessageEvent -= OnDebugMessageEvent;
        }

        /// <summary>
        /// Function to register EventHandler of device collection of project
        /// </summary>
        private void RegisterEventHandlerOfDeviceCollection()
        {
            // The existing handler is removed first, so repeated Init calls do not subscribe
            // twice.
            UnregisterEventHandlerOfDeviceCollection();
            
            // Existing devices, may have changed
            IDeviceCollection deviceCollection = GetAllDevicesFromEtsProject(this.m_project);
            if (deviceCollection != null)
            {
                deviceCollection.CollectionChanged += OnDeviceCollectionChanged;
            }
        }

        /// <summary>
        /// Function to unregister EventHandler of device collection of project
        /// </summary>
        private void UnregisterEventHandlerOfDeviceCollection()
        {
            IDeviceCollection deviceCollection = GetAllDevicesFromEtsProject(this.m_project);
            if (deviceCollection != null)
            {
                deviceCollection.CollectionChanged -= OnDeviceCollectionChanged;
            }
        }

        /// <summary>
        /// Event handler to forward data of event of load devices
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDeviceCacheLoadDevicesCompleteEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            FireDeviceCacheLoadDevicesCompleteEvent(e);
            // After a completed load, the cache contents may have changed in any way, so a Reset
            // is raised rather than individual changes.
            FireDevicesCacheChangedEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Event handler to forward data of event of load devices progress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDeviceCacheLoadDevicesProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            FireDeviceCacheLoadDevicesProgressChangedEvent(e);
        }

        /// <summary>
        /// Event handler to forward data of event of debug messages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDebugMessageEvent(object sender, DebugMessageEventArgs e)
        {
            FireDebugMessageEvent(e);
        }

        /// <summary>
        /// Function to forward event if load devices progress has changed 
        /// </summary>
        /// <param name="e"></param>
        protected void FireDeviceCacheLoadDevicesCompleteEvent(RunWorkerCompletedEventArgs e)
        {
            this.DeviceCacheLoadDevicesCompleteEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Function to forward event if load devices progress has changed 
        /// </summary>
        /// <param name="e"></param>
        protected void FireDeviceCacheLoadDevicesProgressChangedEvent(ProgressChangedEventArgs e)
        {
            this.DeviceCacheLoadDevicesProgressChangedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Function to forward event if a debug message accured
        /// </summary>
        /// <param name="e"></param>
        protected void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            this.DebugMessageEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Function to forward event if devices in the devices cache changed
        /// </summary>
        /// <param name="e"></param>
        protected void FireDevicesCacheChangedEvent(NotifyCollectionChangedEventArgs e)
        {
            this.DevicesCacheChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Function to forward event if device collection in project changed
        /// </summary>
        /// <param name="e"></param>
        protected void FireDeviceCollectionChangedEvent(NotifyCollectionChangedEventArgs e)
        {
            this.DeviceCollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Event handler to forward event when DeviceCollection in project was changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FireDeviceCollectionChangedEvent(e);
        }
        #endregion // EVENT HANDLING

        #region DEVICES

        /// <summary>
        /// Function to get all needed devices from all available sources
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IDevice> GetAllDevicesFromEts()
        {
            IEnumerable<IDevice> enDevices = null;

            // If All IDevices are given as parameter of the constructor use these values
            if (this.m_liDevices != null)
            {
                enDevices = this.m_liDevices;
            }
            // Else get all devices from etsAdress
            else
            {
                enDevices = GetAllDevicesFromEtsProject(this.m_project);
            }
            return enDevices;
        }

        /// <summary>
        /// Return cached devices as list to make them show in a list
        /// </summary>
        /// <returns></returns>
        public List<ICSDevice> GetListOfCachedDevices()
        {
            return this.m_devicesCache.GetListOfDevices();
        }

        /// <summary>
        /// Function to get all devices from ets project
        /// </summary>
        /// <param name="_project"></param>
        /// <returns>IDeviceCollection object or null, if input parameters are not valid</returns>
        public static IDeviceCollection GetAllDevicesFromEtsProject(IProject _project)
        {
            if (_project == null)
            {
                return null;
            }

            if (_project.DefaultInstallation == null)
            {
                return null;
            }

            // Get all devices from project
            return _project.DefaultInstallation.AllDevices;
        }

        /// <summary>
        /// Function to load devices from ets project
        /// </summary>
        /// <param name="_dicSupportedHWTypesForManufacturer"></param>
        public void DoLoadDevicesFromEtsProject(Dictionary<ushort,HashSet<ulong>> _dicSupportedHWTypesForManufacturer)
        {
            // Get all devices
            IEnumerable<IDevice> enDevices = this.GetAllDevicesFromEts();

            // Cache devices
            this.m_devicesCache.DoLoadDevicesFromDevicesList(enDevices, _dicSupportedHWTypesForManufacturer);
        }

        /// <summary>
        /// Function to sync load devices from ets project
        /// </summary>
        /// <param name="_dicSupportedHWTypesForManufacturer"></param>
        /// <param name="_fncReportProgress"></param>
        /// <returns></returns>
        public bool DoLoadDevicesFromEtsProjectSync(Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer, Func<int,object,bool> _fncReportProgress)
        {
            // Get all devices
            IEnumerable<IDevice> enDevices = this.GetAllDevicesFromEts();

            // Cache devices
            return this.m_devicesCache.DoLoadDevicesFromDevicesListSync(enDevices, _dicSupportedHWTypesForManufacturer, _fncReportProgress);
        }

        /// <summary>
        /// Function to get device from device list
        /// </summary>
        /// <param name="_sId"></param>
        /// <returns></returns>
        public ICSDevice GetDeviceFromCache(string _sId)
        {
            return this.m_devicesCache.GetDevice(_sId);
        }

        /// <summary>
        /// Function to get devices from device list
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ICSDevice>.ValueCollection GetDevicesFromCache()
        {
            return this.m_devicesCache.GetDevices();
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liSelectedDevices"></param>
        /// <returns></returns>
        public int GetSelectedDevicesFromCache(ref List<ICSDevice> _liSelectedDevices)
        {
            List<IDevice> liSelectedDevices = new List<IDevice>();
            return GetSelectedDevicesFromCache(ref liSelectedDevices, ref _liSelectedDevices, true, null);
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liSelectedDevices"></param>
        /// <returns></returns>
        public int GetSelectedDevicesFromCache(ref List<ICSDevice> _liSelectedDevices, EnumDeviceState? _enStates)
        {
            List<IDevice> liSelectedDevices = new List<IDevice>();
            return GetSelectedDevicesFromCache(ref liSelectedDevices, ref _liSelectedDevices, true, _enStates);
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liSelectedDevices"></param>
        /// <returns></returns>
        public int GetSelectedDevicesFromCache(ref List<IDevice> _liSelectedDevices)
        {
            List<ICSDevice> liSelectedCSDevices = new List<ICSDevice>();
            return GetSelectedDevicesFromCache(ref _liSelectedDevices, ref liSelectedCSDevices, true, null);
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liSelectedDevices"></param>
        /// <returns></returns>
        public int GetSelectedDevicesFromCache(ref List<IDevice> _liSelectedDevices, EnumDeviceState? _enStates)
        {
            List<ICSDevice> liSelectedCSDevices = new List<ICSDevice>();
            return GetSelectedDevicesFromCache(ref _liSelectedDevices, ref liSelectedCSDevices, true, _enStates);
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liSelectedDevices"></param>
        /// <param name="_liSelectedCSDevices"></param>
        /// <param name="_fCheckIndividualAddress"></param>
        /// <returns></returns>
        public int GetSelectedDevicesFromCache(ref List<IDevice> _liSelectedDevices, ref List<ICSDevice> _liSelectedCSDevices, bool _fCheckIndividualAddress, EnumDeviceState? _enStates)
        {
            return this.GetDevicesFromCache(ref _liSelectedDevices, ref _liSelectedCSDevices, _fCheckIndividualAddress, true, _enStates);
        }

        /// <summary>
        /// Function to get selected devices from cache with state
        /// </summary>
        /// <param name="_liSelectedDevicesWithState"></param>
        public int GetSelectedDevicesWithStateFromCache(ref List<ICSDevice> _liSelectedDevicesWithState)
        {
            List<IDevice> liSelectedDevices = new List<IDevice>();
            return GetDevicesFromCache(ref liSelectedDevices, ref _liSelectedDevicesWithState, true, true, eSTATES_EXCEPT_UNKNOWN);
        }

        /// <summary>
        /// Function to get devices from cache with state
        /// </summary>
        /// <param name="_liDevicesWithState"></param>
        public int GetDevicesWithStateFromCache(ref List<ICSDevice> _liDevicesWithState)
        {
            List<IDevice> liDevices = new List<IDevice>();
            // A null selection filter matches devices whether or not they are selected.
            return this.GetDevicesFromCache(ref liDevices, ref _liDevicesWithState, true, null, eSTATES_EXCEPT_UNKNOWN);
        }

        /// <summary>
        /// Function to get selected devices from device list
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_liCSDevices"></param>
        /// <param name="_fCheckIndividualAddress"></param>
        /// <param name="_fnIsSelected"></param>
        /// <param name="_enStates"></param>
        /// <returns></returns>
        public int GetDevicesFromCache(ref List<IDevice> _liDevices, ref List<ICSDevice> _liCSDevices, bool _fCheckIndividualAddress, bool? _fnIsSelected, EnumDeviceState? _enStates)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            int iCount = 0;

            // Both output lists are always recreated or cleared, and filled in step. Entry i of
            // _liDevices belongs to entry i of _liCSDevices.
            if (_liDevices == null)
            {
                _liDevices = new List<IDevice>();
            }
            _liDevices.Clear();

            if (_liCSDevices == null)
            {
                _liCSDevices = new List<ICSDevice>();
            }
            _liCSDevices.Clear();

            foreach (ICSDevice cSDevice in this.GetDevicesFromCache())
            {
                // _fCheckIndividualAddress is not used in the filter. Only selection and state are
                // passed to IsMatchDevice.
                if (cSDevice.IsMatchDevice(_fnIsSelected, _enStates))
                {
                    _liDevices.Add(cSDevice.Device);
                    _liCSDevices.Add(cSDevice);
                    iCount++;
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
            return iCount;
        }

        /// <summary>
        /// Function to get different devices from list
        /// </summary>
        /// <param name="_liDevicesToCheck"></param>
        /// <param name="_liFoundDevices"></param>
        /// <param name="_fDifferentDevicesOnly"></param>
        /// <returns></returns>
        public static int GetDevicesFromList(List<ICSDevice> _liDevicesToCheck, ref List<ICSDevice> _liFoundDevices, bool? _fnIsSelected = null, EnumDeviceState? _enStates = null, bool _fDifferentDevicesOnly = false)
        {
            int iCount = 0;

            // A null output list is replaced by a new one, and an existing list is cleared, so the
            // list holds only this call's results.
            if (_liFoundDevices == null)
            {
                _liFoundDevices = new List<ICSDevice>();
            }
            // Clear list
            _liFoundDevices.Clear();

            // A null input list gives an empty result and a count of 0.
            if (_liDevicesToCheck != null)
            {
                List<ulong> liHardwareTypes = null;

                // Variable to get only devices that are different, e.g. 10 in list but only 2 of them are different => return only 2
                if (_fDifferentDevicesOnly)
                {
                    liHardwareTypes = new List<ulong>();
                }

                foreach (ICSDevice cSDevice in _liDevicesToCheck)
                {
                    if (cSDevice.IsMatchDevice(_fnIsSelected, _enStates))
                    {
                        // Default: Device can be added
                        bool fCanBeAdded = true;

                        if (_fDifferentDevicesOnly && liHardwareTypes != null)
                        {
                            ulong lHW = cSDevice.Info.HardwareTypeAsLong;

                            if (!liHardwareTypes.Contains(lHW))
                            {
                                // Adding hardware type to list to get a different device
                                liHardwareTypes.Add(lHW);
                            }
                            else
                            {
                                // Different device only and device found in list => device can not be added
                                fCanBeAdded = false;
                            }
                        }

                        if (fCanBeAdded)
                        {
                            _liFoundDevices.Add(cSDevice);
                        }

                        // The count includes every matching device, even ones skipped as
                        // duplicates. Example: 10 matches with 2 hardware types returns 10, while
                        // the list holds 2.
                        iCount++;
                    }
                }
            }
            return iCount;
        }

        /// <summary>
        /// Function to get different devices from list wrapper
        /// </summary>
        /// <param name="_liDevicesToCheck"></param>
        /// <param name="_liFoundDevices"></param>
        /// <returns></returns>
        public static int GetDifferentDevicesFromList(List<ICSDevice> _liDevicesToCheck, ref List<ICSDevice> _liFoundDevices, bool? _fnIsSelected = null, EnumDeviceState? _enStates = null)
        {
            return GetDevicesFromList(_liDevicesToCheck, ref _liFoundDevices, _fnIsSelected, _enStates, true);
        }

        /// <summary>
        /// Function to check if device is supported
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fnCheckIndividualAddress"></param>
        /// <returns></returns>
        public static bool IsSupportedDevice(IDevice _device, bool? _fnCheckIndividualAddress = null, HashSet<ushort> _hsManufacturerIds = null, HashSet<ulong> _hsHWTypes = null)
        {
            if(_device == null)
            {
                return false;
            }
            bool fRetval = true;

            // Determine flag for individual address available
            bool fIndividualAddress = _device.IndividualAddress != null
                                      || IsIndividualAddressParked(_device);

            // Check individual address if necessary
            if (_fnCheckIndividualAddress.HasValue)
            {
                if (!fIndividualAddress)
                {
                    fRetval = false;
                }
            }

            if (_hsManufacturerIds != null)
            {
                ushort? wManufacturerId = CSDevice.GetManufacturerIdFromProductDataBaseOfDevice(_device);

                // If the manufacturer cannot be read from the product database, the manufacturer
                // check passes.
                if (wManufacturerId.HasValue)
                {
                    if (!_hsManufacturerIds.Contains(wManufacturerId.Value))
                    {
                        fRetval = false; // Is not valid
                    }
                }
            }

            if (_hsHWTypes != null)
            {
                ulong lHW = CSDeviceManager.GetHardwareType(_device);
                if (!_hsHWTypes.Contains(lHW))
                {
                    fRetval = false; // Is not valid
                }
            }

            return fRetval;
        }

        /// <summary>
        /// Function to check if device has parked individual address
        /// </summary>
        /// <param name="_device"></param>
        /// <returns></returns>
        public static bool IsIndividualAddressParked(IDevice _device)
        {
            if(_device == null)
            {
                return false;
            }
            bool fResult = false;
            // Device has no individual address => ep check if parked
            if (_device.IndividualAddress == null)
            {
                if (_device.Line != null)
                {
                    fResult = true;
                }
            }
            return fResult;
        }

        public int CountSelectedDevicesInCache()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            int iCount = 0;

            foreach (ICSDevice cSDevice in this.GetDevicesFromCache())
            {
                if (cSDevice.IsMatchDevice(true, null))
                {
                    iCount++;
                }
            }
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
            return iCount;
        }

        /// <summary>
        /// Function to check if has selected device in cache
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <returns></returns>
        public bool HasSelectedDevice()
        {
            return this.HasDevice(true, null);
        }

        /// <summary>
        /// Function to check if has selected device in cache with device state open-update or update
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <returns></returns>
        public bool HasSelectedDeviceWithStateExceptUnknown()
        {
            return this.HasSelectedDeviceWithState(eSTATES_EXCEPT_UNKNOWN);
        }

        /// <summary>
        /// Function to check if has selected device in cache with device state open-update or update
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <returns></returns>
        public bool HasSelectedDeviceWithStateExceptUnknownAndError()
        {
            return this.HasSelectedDeviceWithState(eSTATES_EXCEPT_UNKNOWN_AND_ERROR);
        }

        /// <summary>
        /// Function to check if has selected device in cache with device state open-update or update
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <returns></returns>
        public bool HasSelectedDeviceWithStateUpdate()
        {
            EnumDeviceState enDeviceState = EnumDeviceState.dsUpdateSecure
                                    | EnumDeviceState.dsUpgrade
                                    | EnumDeviceState.dsUpdate;

            return this.HasSelectedDeviceWithState(enDeviceState);
        }

        /// <summary>
        /// Function to check if has selected device in cache with device state open-update or update
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <returns></returns>
        public bool HasSelectedDeviceWithStateUpdateOrOpenUpdate()
        {
            EnumDeviceState enDeviceState = EnumDeviceState.dsUpdateSecure
                                    | EnumDeviceState.dsUpgrade
                                    | EnumDeviceState.dsUpdate 
                                    | EnumDeviceState.dsOpenUpdate;

            return this.HasSelectedDeviceWithState(enDeviceState);
        }

        /// <summary>
        /// Function to check if has selected device in cache with device state
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fOnlySelectedDevices"></param>
        /// <param name="_fStateUpdate"></param>
        /// <returns></returns>
        public bool HasSelectedDeviceWithState(EnumDeviceState? _enStates)
        {
            return this.HasDevice(true, _enStates);
        }

        /// <summary>
        /// Function to check if has device
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <returns></returns>
        public bool HasDevice()
        {
            m_log.Debug("Function '{0}.{1}(...)' called", GetType().Name, new StackFrame().GetMethod().Name);

            return HasCachedDevice();
        }

        /// <summary>
        /// Function to check if has device with state
        /// </summary>
        /// <returns></returns>
        public bool HasDeviceWithStateExceptUnknown()
        {
            return this.HasDevice(null, eSTATES_EXCEPT_UNKNOWN);
        }

        public bool HasDeviceWithUpdateFile(Func<bool> _fncDoCancel)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fRetval = false;

            foreach (ICSDevice cSDevice in GetDevicesFromCache())
            {
                // Ready/Cancel?
                if (IsCanceled(_fncDoCancel)) break;

                if (this.m_updateDataManager.FirmwareUpdateDataExistsForDevice(cSDevice, _fncDoCancel))
                {
                    fRetval = true;
                    break;
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);

            return fRetval;
        }
        #endregion // DEVICES

        #region Device Functions

        /// <summary>
        /// Function to check if has cached a device
        /// </summary>
        /// <returns></returns>
        private bool HasCachedDevice()
        {
            return m_devicesCache.HasDevice();
        }

        /// <summary>
        /// Function to check if has device with device state or contains IDevice
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fnIsSelected"></param>
        /// <param name="_enStates"></param>
        /// <returns></returns>
        private bool HasDevice(bool? _fnIsSelected, EnumDeviceState? _enStates)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fRetval = false;

            foreach (ICSDevice cSDevice in GetDevicesFromCache())
            {
                if (cSDevice.IsMatchDevice(_fnIsSelected, _enStates))
                {
                    fRetval = true;
                    break;
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);

            return fRetval;
        }

        /// <summary>
        /// Function to check if has device with given state
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <param name="_fnIsSelected"></param>
        /// <param name="_enState"></param>
        /// <returns></returns>
        public static bool HasDevice(List<ICSDevice> _liDevices, bool? _fnIsSelected, EnumDeviceState? _enState)
        {
            bool fRetval = false;

            if (_liDevices != null)
            {
                foreach (ICSDevice cSDevice in _liDevices)
                {
                    if (cSDevice.IsMatchDevice(_fnIsSelected, _enState))
                    {
                        fRetval = true;
                        break;
                    }
                }
            }
            return fRetval;
        }

        /// <summary>
        /// Function to get hardware type of device
        /// </summary>
        /// <param name="_device"></param>
        /// <returns></returns>
        public static ulong GetHardwareType(IDevice _device)
        {
            // Converts the byte array from GetHardwareTypeArray into a ulong, so hardware types
            // can be compared and hashed.
            return CSHelper.GetLongFromSmallerByteArray(GetHardwareTypeArray(_device));
        }

        /// <summary>
        /// Function to get hardware type of device
        /// </summary>
        /// <param name="_device"></param>
        /// <returns></returns>
        public static byte[] GetHardwareTypeArray(IDevice _device)
        {
            // If no matching active parameter is found, the result is six zero bytes.
            byte[] abyDeviceHWType = new byte[6];
            bool flagComplet = false;

            // Search for parameter RefId of HardwareType
            foreach (IParameterInstanceRef paraInstRef in _device.ParameterInstanceRefs)
            {
                if (paraInstRef.ParameterRef.Parameter is IPropertyParameter)
                {
                    IPropertyParameter propPara = paraInstRef.ParameterRef.Parameter as IPropertyParameter;

                    // Get data of device system parameter - HardwareType
                    if (propPara.ObjectIndex == ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE && propPara.PropertyId == ConstsIntObj.bPID_HARDWARE_TYPE)
                    {
                        // Ignore other parameter
                        if (paraInstRef.IsActive)
                        {
                            if (paraInstRef.ParameterRef.Parameter.ParameterType is IParameterTypeRestriction)
                            {
                                IParameterTypeRestriction parameterTypeRestriction = paraInstRef.ParameterRef.Parameter.ParameterType as IParameterTypeRestriction;

                                if (parameterTypeRestriction.BaseType == Enumerations.BaseTypes.BinaryValue)
                                {
                                    foreach (ITypeRestrictionEnumeration enumeration in parameterTypeRestriction.Enumerations)
                                    {
                                        // The instance value selects the enumeration entry, and
                                        // that entry's binary value is returned as the hardware
                                        // type.
                                        if (enumeration.Value == (uint)paraInstRef.Value)
                                        {
                                            abyDeviceHWType = enumeration.BinaryValue;
                                            flagComplet = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (flagComplet)
                        {
                            break;
                        }
                    }
                }
            }

            return abyDeviceHWType;
        }

        /// <summary>
        /// Function to get update firmware type of device
        /// </summary>
        /// <param name="_csDevice"></param>
        /// <returns></returns>
        private EnumLoadedFirmwareType GetLoadedFirmwareTypeFromDevice(ICSDevice _csDevice, Func<bool> _fncDoCancel)
        {
            if (_csDevice == null)
            {
                return EnumLoadedFirmwareType.None;
            }
            return GetLoadedFirmwareTypeFromDevice(_csDevice, this.m_updateDataManager, _fncDoCancel);
        }

        /// <summary>
        /// Function to get update firmware type of device 
        /// </summary>
        /// <param name="_csDevice"></param>
        /// <param name="_updateDataManager"></param>
        /// <returns></returns>
        private EnumLoadedFirmwareType GetLoadedFirmwareTypeFromDevice(ICSDevice _csDevice, Data.IUpdateDataManager _updateDataManager, Func<bool> _fncDoCancel)
        {
            EnumLoadedFirmwareType enLoadedFirmareType = EnumLoadedFirmwareType.None;

            // Get loaded fw version from device
            ushort? wLoadedFirmwareVersion = _csDevice.GetLoadedFirmwareVersion(_fncDoCancel);
            // If no loaded version can be read, the result is None. Otherwise it is Downdate or
            // Update, depending on what the update data manager says about that version.
            if (wLoadedFirmwareVersion != null)
            {
                if (_updateDataManager.IsFirmwareForDowndate(wLoadedFirmwareVersion.Value))
                {
                    enLoadedFirmareType = EnumLoadedFirmwareType.Downdate;
                }
                else
                {
                    enLoadedFirmareType = EnumLoadedFirmwareType.Update;
                }
            }

            return enLoadedFirmareType;
        }

        /// <summary>
        /// Function to check / update device state of the given ICSDevice
        /// </summary>
        /// <param name="_csDevice"></param>
        /// <param name="_fOpenUpdateOverridesUpdate"></param>
        public void CheckAndUpdateDeviceState(ICSDevice _csDevice, bool _fOpenUpdateOverridesUpdate, Func<bool> _fncDoCancel)
        {
            if (_csDevice == null)
            {
                return;
            }

            if (_csDevice.Info == null)
            {
                return;
            }

            // Only check state if is not an error
            if (_csDevice.GetDeviceState() == EnumDeviceState.dsError)
            {
                return;
            }

            // Set unknown
            EnumDeviceState enDeviceState = EnumDeviceState.dsUnknown;
            _csDevice.SetDeviceState(enDeviceState);

            IInterfaceObjectDevice device = _csDevice.GetInterfaceObjectDevice(_fncDoCancel);
            IInterfaceObjectUpdate firmwareApp = _csDevice.GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
            IInterfaceObjectUpdate updater = _csDevice.GetInterfaceObjectUpdateUpdater(_fncDoCancel);

            // If any interface object cannot be read (for example after a cancel), the device
            // keeps dsUnknown.
            if ((device == null) || (firmwareApp == null) || (updater == null))
            {
                return;
            }

            // Get latest firmware version
            ushort? wLatestFirmwareAppVersion = this.m_updateDataManager.GetLatestFirmwareAppVersionForDevice(_csDevice, _fncDoCancel);

            // Without a valid latest version from the update data, the device is treated as
            // running firmware newer than any known update (dsNewerFirmware). The interface object
            // check below can still override this.
            if ((wLatestFirmwareAppVersion != null)
                && CSInterfaceObject.IsValidVersion(wLatestFirmwareAppVersion.Value))
            {
                // Get device state only from version
                EnumDeviceState enDeviceStateOfDevice = CSDevice.GetDeviceStateFromInterfaceObjectDevice(device, wLatestFirmwareAppVersion.Value);

                // Is there a device state slightly lower than open-update or update?
                if (enDeviceStateOfDevice == EnumDeviceState.dsUpdate)
                {
                    // Device state for category function, category security or bugfix
                    EnumDeviceState enDeviceStateOfFile = GetDeviceStateFromLatestFirmwareAppVersionForDevice(_csDevice, wLatestFirmwareAppVersion.Value, _fncDoCancel);

                    if (enDeviceStateOfFile != EnumDeviceState.dsNoUpdate)
                    {
                        // Override
                        enDeviceStateOfDevice = enDeviceStateOfFile;
                    }
                }
                    

                // Set device state
                enDeviceState = enDeviceStateOfDevice;
            }
            else
            {
                enDeviceState = EnumDeviceState.dsNewerFirmware;
            }

            // Get device state from interface objects
            EnumDeviceState enDeviceStateFromIO = CSDevice.GetDeviceStateFromInterfaceObjects(device, firmwareApp, updater);

            // device state has priority before version information
            if (enDeviceStateFromIO != EnumDeviceState.dsUnknown)
            {
                // Protect loaded firmware against update to a newer firmware version
                if (_fOpenUpdateOverridesUpdate)
                {
                    enDeviceState = enDeviceStateFromIO;
                }
                else if ((wLatestFirmwareAppVersion != null)
                    && (wLatestFirmwareAppVersion.Value == firmwareApp.Version))
                {
                    enDeviceState = enDeviceStateFromIO;
                }
            }

            // set device state
            _csDevice.SetDeviceState(enDeviceState);
        }

        #region Updates do not use category

        /// <summary>
        /// Function to get device state from different types of firmwares for different hw to device
        /// </summary>
        /// <param name="_csDevice"></param>
        /// <param name="_wLatestFirmwareAppVersion"></param>
        /// <returns></returns>
        private EnumDeviceState GetDeviceStateFromLatestFirmwareAppVersionForDevice(ICSDevice _csDevice, ushort _wLatestFirmwareAppVersion, Func<bool> _fncDoCancel)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }
            if (!CSInterfaceObject.IsValidVersion(_wLatestFirmwareAppVersion))
            {
                throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be '0x{1:X4}']", "_wLatestFirmwareAppVersion", _wLatestFirmwareAppVersion));
            }

            EnumDeviceState enDeviceState = EnumDeviceState.dsNoUpdate;

            IUpdateDataEntrySoftwareApp updataDataEntry = this.m_updateDataManager.GetUpdateDataWithFirmwareAppForDeviceAndFWVersion(_csDevice, _wLatestFirmwareAppVersion, _fncDoCancel);

            if (updataDataEntry != null)
            {
                switch (updataDataEntry.Category)
                {
                    case EnumCategory.Function:
                        enDeviceState = EnumDeviceState.dsUpgrade;
                        break;
                    case EnumCategory.Security:
                        enDeviceState = EnumDeviceState.dsUpdateSecure;
                        break;
                    case EnumCategory.Bugfix:
                    default:
                        enDeviceState = EnumDeviceState.dsUpdate;
                        break;
                }
            }
            else
            {
                string sInfoStr = string.Format
                    (
                        "No update data found for device '{0} {1}' and latest firmware app version '{2}'",
                        _csDevice.Device.IndividualAddressString,
                        _csDevice.Device.Name,
                        _wLatestFirmwareAppVersion
                    );
                this.m_log.Info(sInfoStr);
            }

            return enDeviceState;
        }
        #endregion // Device States
        #endregion

        #region Used Ets Project Functions
        // --------------------------------------

        /// <summary>
        /// Function to get the line address of a device address
        /// </summary>
        /// <param name="_wIndividualAddress"></param>
        /// <returns></returns>
        public static ushort GetAreaAddress(ushort _wIndividualAddress)
        {
            // Area address: the top 4 bits. Example: 0x1203 (1.2.3) gives 0x1000.
            return (ushort)(_wIndividualAddress & CSDLConst.wMASK_AREA_ADDRESS);
        }

        /// <summary>
        /// Function to get the line address of a device address
        /// </summary>
        /// <param name="_wIndividualAddress"></param>
        /// <returns></returns>
        public static ushort GetLineAddress(ushort _wIndividualAddress)
        {
            // Line address: bits 8 to 11. Example: 0x1203 gives 0x0200.
            return (ushort)(_wIndividualAddress & CSDLConst.wMASK_LINE_ADDRESS);
        }

        /// <summary>
        /// Function to get the device address in a line
        /// </summary>
        /// <param name="_wIndividualAddress"></param>
        /// <returns></returns>
        public static ushort GetDeviceAddress(ushort _wIndividualAddress)
        {
            // Device number within the line: the low byte. Example: 0x1203 gives 0x03.
            return (ushort)(_wIndividualAddress & CSDLConst.wMASK_DEVICE_ADDRESS);
        }

        /// <summary>
        /// Function to determine the APDU length for a specific device
        /// </summary>
        /// <param name="_device"></param>
        /// <returns></returns>
        public int DetermineMaxUsableApduLengthToDevice(IDevice _device)
        {
            return DetermineMaxUsableApduLengthToDevice(this.m_project, _device);
        }

        /// <summary>
        /// Function to determine the APDU length for a specific device
        /// </summary>
        /// <param name="_etsProject"></param>
        /// <param name="_device"></param>
        /// <returns></returns>
        private static int DetermineMaxUsableApduLengthToDevice(IProject _project, IDevice _device)
        {
            // default values
            int nLocalIndividualAddress = 0x0000;

            // These defaults assume the local address 0x0000 (area 0, line 0); the network
            // management block below always replaces them with the local gateway's address and
            // APDU length.
            int nLocalLine = GetLineAddress((ushort)nLocalIndividualAddress);
            int nLocalArea = GetAreaAddress((ushort)nLocalIndividualAddress);

            // int.MaxValue means "no limit found". A coupler that is never matched in the loop
            // below never lowers the minimum.
            int nLocalApduLength = int.MaxValue;

            int nLocalLineCouplerMaxApduLength = int.MaxValue;
            int nBackboneLineCouplerMaxApduLength = int.MaxValue;

            int nBackboneAreaCouplerMaxApduLength = int.MaxValue;
            int nBackboneAreaCouplerOtherMaxApduLength = int.MaxValue;

            int nOtherAreaBackboneAreaCouplerMaxApduLength = int.MaxValue;
            int nOtherAreaBackboneAreaCouplerOtherMaxApduLength = int.MaxValue;

            int nOtherAreaOtherLineCouplerMaxApduLength = int.MaxValue;
            int nOtherAreaOtherLineOtherMaxApduLength = int.MaxValue;

            int nReserveMaxApduLength = int.MaxValue;

            // Create new enumETSNetworkManagement
            using (var enetsNM = _project.Root.CreateNetworkManagement(null))
            {
                ILocalGatewayConfiguration lgc = enetsNM.LocalGatewayConfiguration;
                ushort wLocalIndividualAddress = lgc.IndividualAddress;
                nLocalLine = GetLineAddress(wLocalIndividualAddress);
                nLocalArea = GetAreaAddress(wLocalIndividualAddress);
                nLocalApduLength = lgc.ApduLength;
            }

            // A device without an individual address is treated as area 0, line 0. Couplers are
            // then matched against that address.
            int nOtherLine = 0x0000;
            int nOtherArea = 0x0000;

            if (_device.IndividualAddress != null)
            {
                // found device
                int nIndividualAddress = (_device.IndividualAddress ?? 0);
                nOtherLine = GetLineAddress((ushort)nIndividualAddress);
                nOtherArea = GetAreaAddress((ushort)nIndividualAddress);
            }

            // Only couplers with an address take part. The result is the smallest
            // MaxRoutingApduLength along the assumed route from the local gateway to the device.
            foreach (IDevice device in GetAllDevicesFromEtsProject(_project))
            {
                // Couplers without an individual address are skipped, so they cannot lower any
                // limit.
                if (device.IsCoupler)
                {
                    // set default value to lowest value for uninitialized coupler
                    if (device.IndividualAddress == null)
                    {
                        continue;
                    }

                    #region Determine nLocalLineCouplerMaxApduLength and nBackboneLineCouplerMaxApduLength
                    // Couplers in the local gateway's own line. Device number 0 is the line
                    // coupler itself, and any other coupler in that line is folded into a running
                    // minimum.
                    if (GetAreaAddress((ushort)device.IndividualAddress) == nLocalArea &&
                        GetLineAddress((ushort)device.IndividualAddress) == nLocalLine)
                    {
                        if (GetDeviceAddress((ushort)device.IndividualAddress) == 0x00)
                        {
                            // backbone line coupler
                            nLocalLineCouplerMaxApduLength = device.MaxRoutingApduLength;
                        }
                        else
                        {
                            nBackboneLineCouplerMaxApduLength = Math.Min(nBackboneLineCouplerMaxApduLength, device.MaxRoutingApduLength);
                        }
                    }
                    #endregion

                    #region Determine nBackboneAreaCouplerMaxApduLength and nBackboneAreaCouplerOtherMaxApduLength
                    // Couplers in line 0 of the local area, the backbone line. Device number 0
                    // there is the area coupler, and the others are folded into a running minimum.
                    if (GetAreaAddress((ushort)device.IndividualAddress) == nLocalArea &&
                        GetLineAddress((ushort)device.IndividualAddress) == 0x00)
                    {
                        if (GetDeviceAddress((ushort)device.IndividualAddress) == 0x00)
                        {
                            // our backbone line area coupler (e.g. ABB TS/S 1.1         =12
                            //                                   or Jung (Ovation) 681OC = 1)
                            nBackboneAreaCouplerMaxApduLength = device.MaxRoutingApduLength;
                        }
                        else
                        {
                            // other device in our backbone line
                            // (e.g. ABB routing coupler: line coupler 0.0.255
                            //                            line 0.0
                            //                            ABB backbone line coupler 0.0.0
                            //                            ABB backbone area coupler 1.0.0)
                            nBackboneAreaCouplerOtherMaxApduLength = Math.Min(nBackboneAreaCouplerOtherMaxApduLength, device.MaxRoutingApduLength);
                        }
                    }
                    #endregion

                    #region Determine nOtherAreaBackboneAreaCouplerMaxApduLength and nOtherAreaBackboneAreaCouplerOtherMaxApduLength
                    // The same split for the backbone line (line 0) of the target device's area.
                    if (GetAreaAddress((ushort)device.IndividualAddress) == nOtherArea &&
                        GetLineAddress((ushort)device.IndividualAddress) == 0x00)
                    {
                        if (GetDeviceAddress((ushort)device.IndividualAddress) == 0x00)
                        {
                            // other backbone line area coupler
                            nOtherAreaBackboneAreaCouplerMaxApduLength = device.MaxRoutingApduLength;
                        }
                        else
                        {
                            // other backbone line other device
                            nOtherAreaBackboneAreaCouplerOtherMaxApduLength = Math.Min(
                              nOtherAreaBackboneAreaCouplerOtherMaxApduLength,
                              device.MaxRoutingApduLength);
                        }
                    }
                    #endregion

                    #region Determine nOtherAreaOtherLineCouplerMaxApduLength and nOtherAreaOtherLineOtherMaxApduLength
                    // The same split for the target device's own line. Device number 0 is that
                    // line's coupler.
                    if (GetAreaAddress((ushort)device.IndividualAddress) == nOtherArea &&
                        GetLineAddress((ushort)device.IndividualAddress) == nOtherLine)
                    {
                        if (GetDeviceAddress((ushort)device.IndividualAddress) == 0x00)
                        {
                            // other line coupler
                            nOtherAreaOtherLineCouplerMaxApduLength = device.MaxRoutingApduLength;
                        }
                        else
                        {
                            // other device
                            // (we have no information about a communication target)
                            nOtherAreaOtherLineOtherMaxApduLength = Math.Min(nOtherAreaOtherLineOtherMaxApduLength, device.MaxRoutingApduLength);
                        }
                    }
                    #endregion
                }
            }

            // Every candidate is collected into one list, and the result is its minimum. Which
            // groups are added depends on how far apart the local and target addresses are.
            List<int> allMaxApduLengths = new List<int>();

            // Will always be possible to transmit this APDU length
            int[] aAlwaysPossibleMaxApduLengths = new[] { 
                                                        nLocalApduLength,
                                                        nBackboneLineCouplerMaxApduLength,
                                                        nOtherAreaOtherLineOtherMaxApduLength,
                                                        nReserveMaxApduLength
                                                        };
            // Line coupler in both of line is mandatory
            int[] aUsablePossibleMaxApduLengths = new[] {
                                                        nLocalLineCouplerMaxApduLength,
                                                        nBackboneAreaCouplerOtherMaxApduLength,
                                                        nOtherAreaBackboneAreaCouplerOtherMaxApduLength,
                                                        nOtherAreaOtherLineCouplerMaxApduLength
                                                        };
            // Area coupler in both of backbone line is mandatory
            int[] aMaxApduLengthsWhenUsingAreaCouplers = new[] {
                                                        nBackboneAreaCouplerMaxApduLength,
                                                        nOtherAreaBackboneAreaCouplerMaxApduLength
                                                        };
            // These lengths limit every route, including a device in the local line: the gateway's
            // own APDU length, other couplers in the local line, and other couplers in the target
            // line. The reserve value stays int.MaxValue and never lowers the result.
            allMaxApduLengths.AddRange(aAlwaysPossibleMaxApduLengths);

            // If tested device nIndividualAddress is not local device and local NA
            // is not equal to test device NA, we need at least two areacoupler!
            if ((nLocalArea == nOtherArea) &&
                (nLocalLine != nOtherLine))
            {
                allMaxApduLengths.AddRange(aUsablePossibleMaxApduLengths);
            }

            // A different area also passes the two area couplers (device 0 in line 0 of each
            // area), so both the line coupler group and the area coupler group are added.
            if (nLocalArea != nOtherArea)
            {
                allMaxApduLengths.AddRange(aUsablePossibleMaxApduLengths);
                allMaxApduLengths.AddRange(aMaxApduLengthsWhenUsingAreaCouplers);
            }


            // With no couplers and the same line, the result is the local gateway's APDU length
            // alone.
            int nMaxUsableApduLength = CSHelper.Min(allMaxApduLengths);

            // Special case: devices with too small native RoutingAPDULengths
            if (nMaxUsableApduLength < CSDLConst.nMIN_APDU_LENGTH)
                nMaxUsableApduLength = CSDLConst.nMIN_APDU_LENGTH;

            return nMaxUsableApduLength;
        }

        #endregion // Used Ets Project Functions

        #region PROGRAMMING FLAGS

        /// <summary>
        /// Function to set all programming flags to given State
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetAllEtsProgFlags(IDevice _device, bool? _fNewState)
        {
            SetProgFlagApplicationProgramLoaded(_device, _fNewState);
            SetProgFlagCommunicationPartLoaded(_device, _fNewState);
            SetProgFlagIndividualAddressLoaded(_device, _fNewState);
            SetProgFlagMediumConfigLoaded(_device, _fNewState);
            SetProgFlagParametersLoaded(_device, _fNewState);
        }

        /// <summary>
        /// Function to set programming flags to given State (only application program, communication part and parameters)
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetEtsProgFlagsPrgParGrp(IDevice _device, bool? _fNewState)
        {
            SetProgFlagApplicationProgramLoaded(_device, _fNewState);
            SetProgFlagCommunicationPartLoaded(_device, _fNewState);
            SetProgFlagParametersLoaded(_device, _fNewState);
        }

        /// <summary>
        /// Function to set ApplicationProgramLoaded flag to given state
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetProgFlagApplicationProgramLoaded(IDevice _device, bool? _fNewState)
        {
            // A null state toggles the flag instead of setting it. The same holds for all the
            // programming flag setters.
            if (_fNewState != null)
            {
                _device.ApplicationProgramLoaded = _fNewState.Value;
            }
            else
            {
                _device.ApplicationProgramLoaded = !_device.ApplicationProgramLoaded;
            }
        }

        /// <summary>
        /// Function to set CommunicationPartLoaded flag to given state
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetProgFlagCommunicationPartLoaded(IDevice _device, bool? _fNewState)
        {
            if (_fNewState != null)
            {
                _device.CommunicationPartLoaded = _fNewState.Value;
            }
            else
            {
                _device.CommunicationPartLoaded = !_device.CommunicationPartLoaded;
            }
        }

        /// <summary>
        /// Function to set IndividualAddressLoaded flag to given state
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetProgFlagIndividualAddressLoaded(IDevice _device, bool? _fNewState)
        {
            if (_fNewState != null)
            {
                _device.IndividualAddressLoaded = _fNewState.Value;
            }
            else
            {
                _device.IndividualAddressLoaded = !_device.IndividualAddressLoaded;
            }
        }

        /// <summary>
        /// Function to set MediumConfigLoaded flag to given state
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetProgFlagMediumConfigLoaded(IDevice _device, bool? _fNewState)
        {
            if (_fNewState != null)
            {
                _device.MediumConfigLoaded = _fNewState.Value;
            }
            else
            {
                _device.MediumConfigLoaded = !_device.MediumConfigLoaded;
            }
        }

        /// <summary>
        /// Function to set ParameterLoaded flag to given state
        /// </summary>
        /// <param name="_device"></param>
        /// <param name="_fNewState"></param>
        public static void SetProgFlagParametersLoaded(IDevice _device, bool? _fNewState)
        {
            if (_fNewState != null)
            {
                _device.ParametersLoaded = _fNewState.Value;
            }
            else
            {
                _device.ParametersLoaded = !_device.ParametersLoaded;
            }
        }
        #endregion // PROGRAMMING FLAGS

        #region PREDICATES

        /// <summary>
        /// Function to check if a device has loaded downdate
        /// </summary>
        /// <param name="_liDevices"></param>
        /// <returns></returns>
        public static bool ListContainsOneDeviceWithLoadedDowndate(List<ICSDevice> _liDevices)
        {
            bool fRetval = false;

            // Throws if the list is null. Each device must have Info set.
            foreach (ICSDevice cSDevice in _liDevices)
            {
                if (cSDevice.Info.LoadedFirmwareType == EnumLoadedFirmwareType.Downdate)
                {
                    fRetval = true;
                    break;
                }
            }

            return fRetval;
        }
        #endregion // PREDICATES

        #region OTHERS
        private bool IsCanceled(Func<bool> _fncDoCancel)
        {
            // A null callback means the operation is never cancelled.
            return _fncDoCancel != null && _fncDoCancel.Invoke();
        }
        #endregion // OTHERS
    }
}
