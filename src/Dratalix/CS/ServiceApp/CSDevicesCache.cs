/*
 * Keeps a dictionary of ICSDevice objects keyed by the Id of their underlying device. It fills the
 * dictionary from a list of project devices, filtered by an individual-address check, manufacturer
 * ids and supported hardware types per manufacturer. Init stores those filters for later loads. A
 * synchronous load clears the cache, filters the list in GetAllMatchingDevicesFromDevicesList with
 * progress reporting and a cancel callback, then fills the cache and marks it Loaded. An
 * asynchronous load clears the cache, resets State to Unknown and hands the list, the filters and
 * this cache to a worker created in the constructor; that worker's completion, progress and debug
 * events are re-raised here with this cache as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Dratalix.CS.Base.Pattern;
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;



namespace Dratalix.CS.ServiceApp
{
  public class CSDevicesCache : DisposableBase, IDevicesCache
  {
    #region Delegates
    public delegate void DevicesCacheChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
    #endregion



    #region Events
    /// <summary>
    /// Raised when the worker's CompleteEvent fires; the worker's event arguments are passed on
    /// unchanged.
    /// </summary>
    public event EventHandler<RunWorkerCompletedEventArgs> LoadDevicesCompleteEvent;
    /// <summary>
    /// Forwards the worker's progress reports, passing the same arguments object on.
    /// </summary>
    public event EventHandler<ProgressChangedEventArgs>  LoadDevicesProgressChangedEvent;
    #endregion



    #region Static Constants
    /// <summary>
    /// Logged once, when GetAllMatchingDevicesFromDevicesList finds a pending cancel before
    /// processing a device.
    /// </summary>
    private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Loading devices from ETS project was canceled by user";
    /// <summary>
    /// Formats an enum as its name followed by its numeric value in parentheses.
    /// </summary>
    private const string sFORMAT_ENUM_VALUES = "{0} ({1})";
    #endregion



    #region Private Member
    private ILogger                                       m_log;
    /// <summary>
    /// Individual-address check handed to CSDeviceManager.IsSupportedDevice; it is null until Init
    /// sets it.
    /// </summary>
    private bool?                                         m_fnCheckIndividualAddress;
    /// <summary>
    /// Manufacturer filter handed to IsSupportedDevice; it is null until Init sets it.
    /// </summary>
    private HashSet<ushort>                               m_hsSupportedManufacturerIds;
    /// <summary>
    /// Supported hardware types per manufacturer id. In the matching loop, null disables this
    /// filter and an empty dictionary yields no devices at all. A device whose manufacturer is not
    /// a key is skipped.
    /// </summary>
    private Dictionary<ushort, HashSet<ulong>>            m_dicSupportedHWTypesForManufacturer;
    /// <summary>
    /// Keyed by ICSDevice.Device.Id. Dictionary.Add throws on a duplicate Id, so each Id appears at
    /// most once.
    /// </summary>
    private Dictionary<string, ICSDevice>                 m_dicDevicesCache;
    /// <summary>
    /// Unknown from construction and from the start of every load. It becomes Loaded only after
    /// FillDevicesCacheWithDevicesFromList has added all devices.
    /// </summary>
    private EnumDevicesCacheState                         m_eDevicesCacheState;
    private ILoadDevicesFromEtsProjectWorker              m_loadDevicesFromEtsProjectWorker;
    #endregion



    #region Public Member
    /// <summary>
    /// Returns the live dictionary, so callers can change the cache without going through AddDevice
    /// or RemoveDevice.
    /// </summary>
    public Dictionary<string, ICSDevice> Devices 
    {
      get { return m_dicDevicesCache; }
    }
    #endregion



    #region Properties
    /// <summary>
    /// Reads the worker directly, so it must not be used after Dispose has set the worker to null.
    /// </summary>
    public bool IsWorkerBusy
    {
      get { return IsLoadDevicesFromEtsProjectBusy(); }
    }


    public EnumDevicesCacheState State
    {
      get { return m_eDevicesCacheState; }
    }
    #endregion



    #region Constructor
    public CSDevicesCache(ILogger _log)
    {
      m_log                                 = _log;
      m_fnCheckIndividualAddress            = null;
      m_hsSupportedManufacturerIds          = null;
      m_dicSupportedHWTypesForManufacturer  = null;
      m_eDevicesCacheState                  = EnumDevicesCacheState.Unknown;
      m_dicDevicesCache                     = new Dictionary<string, ICSDevice>();
      InitLoadDevicesFromEtsProjectWorker();
    }
    #endregion



    #region Init
    /// <summary>
    /// The Disposed guard makes a second call do nothing. The worker is released only when
    /// disposing explicitly, not on the finalizer path.
    /// </summary>
    protected override void Dispose(bool _fDisposing)
    {
      if (Disposed)
      {
        return;
      }

      if (_fDisposing)
      {
        DisposeWorker();
      }

      base.Dispose(_fDisposing);
    }


    /// <summary>
    /// Handlers are removed before disposing so the worker can no longer call back into this cache.
    /// Resetting the field to null makes repeated calls do nothing.
    /// </summary>
    private void DisposeWorker()
    {
      if (m_loadDevicesFromEtsProjectWorker != null)
      {
        UnregisterEventHandlerOfLoadDevicesFromEtsProjectWorker(m_loadDevicesFromEtsProjectWorker);
        m_loadDevicesFromEtsProjectWorker.Dispose();
        m_loadDevicesFromEtsProjectWorker = null;
      }
    }
    #endregion



    #region IHasBackgroundWorker implementation
    public void DoCancelWorker()
    {
      DoCancelLoadDevicesFromEtsProject();
    }


    /// <summary>
    /// Skips DoCancel entirely when no load is running.
    /// </summary>
    public void DoCancelWorkerIfIsBusy()
    {
      if (IsWorkerBusy)
      {
        DoCancelWorker();
      }
    }
    #endregion



    #region Init
    /// <summary>
    /// Replaces all three filters at once: an omitted argument resets that filter to null rather
    /// than keeping the old value. Nothing is reloaded here; the filters only affect the next load.
    /// </summary>
    public void Init(bool? _fnCheckIndividualAddress          = null, 
                     HashSet<ushort> _hsSupportedManufacturerIds = null, 
                     Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null )
    {
      m_fnCheckIndividualAddress              = _fnCheckIndividualAddress;
      m_hsSupportedManufacturerIds            = _hsSupportedManufacturerIds;
      m_dicSupportedHWTypesForManufacturer    = _dicSupportedHWTypesForManufacturer;
    }
    #endregion



    #region Device loading
    public bool IsLoadDevicesFromEtsProjectBusy()
    {
      return m_loadDevicesFromEtsProjectWorker.IsBusy;
    }


    /// <summary>
    /// Uses the null-conditional operator, so once Dispose has cleared the worker this does nothing
    /// instead of throwing.
    /// </summary>
    public void DoCancelLoadDevicesFromEtsProject()
    {
      m_loadDevicesFromEtsProjectWorker?.DoCancel();
    }
    #endregion



    #region Dictionary management
    public void Clear()
    {
      m_dicDevicesCache.Clear();
    }


    /// <summary>
    /// Throws ArgumentNullException for a null device and InvalidOperationException when its Device
    /// is not set. A device whose Id is already cached makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public void AddDevice(ICSDevice _csDevice)
    {
      if (_csDevice == null)
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_csDevice)));
      }

      if (_csDevice.Device == null)
      {
        throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "_csDevice.Device"));
      }

      AddDevice(_csDevice.Device.Id, _csDevice);
    }


    private void AddDevice(string _sId, ICSDevice _csDevice)
    {
      m_dicDevicesCache.Add(_sId, _csDevice);
    }


    /// <summary>
    /// Same checks as AddDevice. Removing an Id that is not cached does nothing.
    /// </summary>
    public void RemoveDevice(ICSDevice _csDevice)
    {
      if (_csDevice == null)
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_csDevice)));
      }

      if (_csDevice.Device == null)
      {
        throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "_csDevice.Device"));
      }

      RemoveDevice(_csDevice.Device.Id);
    }


    private void RemoveDevice(string _sId)
    {
      m_dicDevicesCache.Remove(_sId);
    }


    /// <summary>
    /// Null and empty Ids are rejected with exceptions. An Id that is not cached yields null
    /// instead of throwing.
    /// </summary>
    public ICSDevice GetDevice(string _sId)
    {
      if (_sId == null)
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_sId)));
      }

      if (_sId.Length == 0)
      {
        throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be empty]", nameof(_sId)));
      }

      ICSDevice csDeviceFound = null;
      bool      fNotFound        = false;

      // Any exception from the lookup is treated as not found.
      try
      {
        fNotFound = !m_dicDevicesCache.TryGetValue(_sId, out csDeviceFound);
      }
      catch
      {
        fNotFound = true;
      }

      if (fNotFound)
      {
        csDeviceFound = null;
      }

      return csDeviceFound;
    }


    /// <summary>
    /// A live view of the cache: it reflects later additions and removals, and changing the cache
    /// while enumerating the view throws InvalidOperationException.
    /// </summary>
    public Dictionary<string, ICSDevice>.ValueCollection GetDevices()
    {
      return m_dicDevicesCache.Values;
    }


    /// <summary>
    /// A snapshot copy, so callers may change the cache while iterating the returned list.
    /// </summary>
    public List<ICSDevice> GetListOfDevices()
    {
      return new List<ICSDevice>(m_dicDevicesCache.Values);
    }


    public bool HasDevice()
    {
      return m_dicDevicesCache.Count > 0;
    }
    #endregion



    #region Synchronous Devices loading
    /// <summary>
    /// Filters the project devices and wraps each match with CSDevice.CreateCSDeviceFromDevice; the
    /// cache itself is not touched. Progress goes to the callback, the worker or both. The cancel
    /// flag is checked only at the top of each iteration, so the current device is always finished
    /// first, and a cancel reported after the last device is never acted on. On cancel, the message
    /// is logged, _eventArgs.Cancel is set, and the devices matched so far are returned.
    /// </summary>
    public List<ICSDevice> GetAllMatchingDevicesFromDevicesList(IEnumerable<IDevice> _liDevices, bool? _fnCheckIndividualAddress, HashSet<ushort> _hsManufacturerIds, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer, Func<int, object, bool> _fncReportProgress, BackgroundWorker _worker = null, DoWorkEventArgs _eventArgs = null)
    {
      if ((_liDevices == null))
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_liDevices)));
      }

      List<ICSDevice> liMatchingDevices = new List<ICSDevice>();

      // Is there no supported hardware type for any manufacturer -> leave the function
      if (_dicSupportedHWTypesForManufacturer != null && _dicSupportedHWTypesForManufacturer.Count == 0)
      {
        return liMatchingDevices;
      }

      // The enumerable is walked once here for the total and again by the loop, so it should yield
      // the same items both times.
      int nNumberOfTotalDevices       = CSHelper.GetNumberOfElementsFromEnumerable(_liDevices);
      int nNumberOfProcessedDevices   = 0;
      int nNumberOfSkippedDevices     = 0;
      int nNumberOfDevices            = 0;
      
      // Report progress before the foreach starts, in order to reset progress!
      bool fCancelPending = ReportProgress(_fncReportProgress, _worker, nNumberOfTotalDevices, nNumberOfProcessedDevices, nNumberOfSkippedDevices, nNumberOfDevices);

      // Each device triggers exactly one progress report: either the one before continue when its
      // manufacturer is missing, or the one at the bottom of the loop.
      foreach (var device in _liDevices)
      {
        if (!fCancelPending)
        {
          // Example: with three devices, where one has a manufacturer missing from the dictionary,
          // one passes IsSupportedDevice and one fails it, the final report carries 3 processed, 2
          // skipped and 1 device.
          nNumberOfProcessedDevices++;

          HashSet<ulong> hsSupportedHardwareTypes = null;
          // A null dictionary skips this check and leaves hsSupportedHardwareTypes null for
          // IsSupportedDevice.
          if (_dicSupportedHWTypesForManufacturer != null)
          {
            hsSupportedHardwareTypes = GetSupportedHardwareTypesForDevice(device, _dicSupportedHWTypesForManufacturer);

            // Skip the device if there is no supported hardware type for its manufacturer
            if (hsSupportedHardwareTypes == null)
            {
              nNumberOfSkippedDevices++;
              fCancelPending = ReportProgress(_fncReportProgress, _worker, nNumberOfTotalDevices, nNumberOfProcessedDevices, nNumberOfSkippedDevices, nNumberOfDevices);
              continue;
            }
          }

          if (CSDeviceManager.IsSupportedDevice( device, _fnCheckIndividualAddress,
                                                         _hsManufacturerIds, hsSupportedHardwareTypes ))
          {
            ICSDevice csDevice = CSDevice.CreateCSDeviceFromDevice(device);
            liMatchingDevices.Add(csDevice);
            nNumberOfDevices++;
          }
          else
          {
            nNumberOfSkippedDevices++;
          }
        }
        else
        {
          // Load devices was canceled!
          string sLogMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
          m_log.Info(sLogMessage);
          ShowDebugMsg(sLogMessage);

          if (_eventArgs != null)
          {
            _eventArgs.Cancel = true;
          }

          break;
        }

        // Update progress backgroundworker
        fCancelPending = ReportProgress(_fncReportProgress, _worker, nNumberOfTotalDevices, nNumberOfProcessedDevices, nNumberOfSkippedDevices, nNumberOfDevices);
      }

      return liMatchingDevices;
    }

    /// <summary>
    /// Returns null when the device yields no manufacturer id or the id is not a key; the caller
    /// treats null as a reason to skip the device. A key mapped to a null set also returns null and
    /// is skipped the same way.
    /// </summary>
    private HashSet<ulong> GetSupportedHardwareTypesForDevice(IDevice _device, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer)
    {
      HashSet<ulong>  hsSupportedHardwareTypes  = null;
      ushort? nManufacturerId = CSDevice.GetManufacturerIdFromProductDataBaseOfDevice(_device);
      
      // Does a supported hardware type exist for the manufacturer of the device?
      if (nManufacturerId.HasValue && _dicSupportedHWTypesForManufacturer.ContainsKey(nManufacturerId.Value))
      {
        // Assign supported hardware types for the manufacturer of the device
        _dicSupportedHWTypesForManufacturer.TryGetValue(nManufacturerId.Value, out hsSupportedHardwareTypes);
      }

      return hsSupportedHardwareTypes;
    }


    /// <summary>
    /// Clears the cache first, then adds each device through AddDevice. A null item, a missing
    /// Device or a duplicate Id throws midway, leaving the cache partly filled and State unchanged.
    /// </summary>
    public void FillDevicesCacheWithDevicesFromList(List<ICSDevice> _liDevices)
    {
      Clear();
      foreach (var item in _liDevices)
      {
        AddDevice(item);
      }
      m_eDevicesCacheState = EnumDevicesCacheState.Loaded;
    }
    #endregion



    #region Asynchronous Devices loading event handling
    /// <summary>
    /// These handlers pass the worker's events on with this cache as sender.
    /// </summary>
    protected void OnLoadDevicesFromEtsProjectCompleteEvent(object sender, RunWorkerCompletedEventArgs e)
    {
      FireLoadDevicesCompleteEvent(e);
    }


    protected void OnLoadDevicesFromEtsProjectProgressChangedEvent(object sender, ProgressChangedEventArgs e)
    {
      FireLoadDevicesProgressChangedEvent(e);
    }


    protected void OnDebugMessageEvent(object sender, DebugMessageEventArgs e)
    {
      FireDebugMessageEvent(e);
    }
    #endregion



    #region LoadDevicesFromEtsProjectWorker
    /// <summary>
    /// The guard keeps a single worker per cache.
    /// </summary>
    private void InitLoadDevicesFromEtsProjectWorker()
    {
      if (m_loadDevicesFromEtsProjectWorker != null)
      {
        return;
      }

      m_loadDevicesFromEtsProjectWorker = new CSLoadDevicesFromEtsProjectWorker(m_log);
      RegisterEventHandlerOfLoadDevicesFromEtsProjectWorker(m_loadDevicesFromEtsProjectWorker);
    }


    private void RegisterEventHandlerOfLoadDevicesFromEtsProjectWorker(ILoadDevicesFromEtsProjectWorker _loadDevicesFromEtsProjectWorker)
    {
      if (_loadDevicesFromEtsProjectWorker == null)
      {
        return;
      }

      // Removing the handlers first keeps them from being attached twice if this runs again for
      // the same worker; removing a handler that is not attached does nothing.
      UnregisterEventHandlerOfLoadDevicesFromEtsProjectWorker(_loadDevicesFromEtsProjectWorker);

      _loadDevicesFromEtsProjectWorker.CompleteEvent        += OnLoadDevicesFromEtsProjectCompleteEvent;
      _loadDevicesFromEtsProjectWorker.ProgressChangedEvent += OnLoadDevicesFromEtsProjectProgressChangedEvent;
      _loadDevicesFromEtsProjectWorker.DebugMessageEvent    += OnDebugMessageEvent;
    }


    private void UnregisterEventHandlerOfLoadDevicesFromEtsProjectWorker(ILoadDevicesFromEtsProjectWorker _loadDevicesFromEtsProjectWorker)
    {
      if (_loadDevicesFromEtsProjectWorker == null)
      {
        return;
      }

      _loadDevicesFromEtsProjectWorker.CompleteEvent        -= OnLoadDevicesFromEtsProjectCompleteEvent;
      _loadDevicesFromEtsProjectWorker.ProgressChangedEvent -= OnLoadDevicesFromEtsProjectProgressChangedEvent;
      _loadDevicesFromEtsProjectWorker.DebugMessageEvent    -= OnDebugMessageEvent;
    }
    #endregion



    #region FireEvent 'LoadDevicesComplete'
    protected void FireLoadDevicesCompleteEvent( RunWorkerCompletedEventArgs e )
    {
      LoadDevicesCompleteEvent?.Invoke( this, e );
    }
    #endregion



    #region FireEvent 'LoadDevicesProgressChanged'
    protected void FireLoadDevicesProgressChangedEvent( ProgressChangedEventArgs e )
    {
      LoadDevicesProgressChangedEvent?.Invoke(this, e);
    }
    #endregion



    #region Asynchronous Devices loading
    /// <summary>
    /// The cache is cleared and State reset before the worker starts, so readers see an empty cache
    /// in state Unknown while the load runs.
    /// </summary>
    private void ReloadCachedDevicesFromDevicesList(IEnumerable<IDevice> _liDevices, bool? _fnCheckIndividualAddress, HashSet<ushort> _hsManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null)
    {
      Clear();
      m_eDevicesCacheState = EnumDevicesCacheState.Unknown;
      m_loadDevicesFromEtsProjectWorker.DoLoadDevicesFromEtsProjectAsync(this, _liDevices, _fnCheckIndividualAddress, _hsManufacturerIds, _dicSupportedHWTypesForManufacturer);
    }

    /// <summary>
    /// Asynchronous loading of devices from the ETS project.
    /// On successfull completion of loading all devices will be moved from _the background handler_ 
    /// newly created array to member m_dicDevicesCache !
    /// </summary>
    /// <param name="_liDevices">List of all devices from the ETS project</param>
    public void DoLoadDevicesFromDevicesList( IEnumerable<IDevice> _liDevices )
    {
      ReloadCachedDevicesFromDevicesList(_liDevices, m_fnCheckIndividualAddress, m_hsSupportedManufacturerIds, m_dicSupportedHWTypesForManufacturer);
    }

    /// <summary>
    /// Stores the dictionary so later calls to the single-argument overload keep using it.
    /// </summary>
    public void DoLoadDevicesFromDevicesList(IEnumerable<IDevice> _liDevices, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer)
    {
      m_dicSupportedHWTypesForManufacturer = _dicSupportedHWTypesForManufacturer;
      ReloadCachedDevicesFromDevicesList(_liDevices, m_fnCheckIndividualAddress, m_hsSupportedManufacturerIds, _dicSupportedHWTypesForManufacturer);
    }

    /// <summary>
    /// Synchronous loading of devices from the ETS project.
    /// </summary>
    public bool DoLoadDevicesFromDevicesListSync(IEnumerable<IDevice> _liDevices, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer, Func<int, object, bool> _fncReportProgress)
    {
      if ((_liDevices == null))
      {
        throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_liDevices)));
      }

      bool fDevicesLoaded = false;

      Clear();
      m_eDevicesCacheState = EnumDevicesCacheState.Unknown;

      List<ICSDevice> liMatchingDevices = GetAllMatchingDevicesFromDevicesList(_liDevices, m_fnCheckIndividualAddress, m_hsSupportedManufacturerIds, _dicSupportedHWTypesForManufacturer, _fncReportProgress);
      if (liMatchingDevices.Count > 0)
      {
        FillDevicesCacheWithDevicesFromList(liMatchingDevices);
        fDevicesLoaded = true;
      }

      return fDevicesLoaded;
    }


    /// <summary>
    /// When both the callback and the worker are given, both receive the report, and the worker's
    /// cancel flag overwrites the callback's result.
    /// </summary>
    private static bool ReportProgress(Func<int, object, bool> _fncReportProgress, BackgroundWorker _worker, int _nNumberOfTotalDevices, int _nNumberOfProcessedDevices, int _nNumberOfSkippedDevices, int _nNumberOfDevices)
    {
      bool fCancelPending = false;
      if (_fncReportProgress != null)
      {
        fCancelPending = ReportProgress(_fncReportProgress, _nNumberOfTotalDevices, _nNumberOfProcessedDevices, _nNumberOfSkippedDevices, _nNumberOfDevices);
      }

      if (_worker != null)
      {
        fCancelPending = ReportProgress(_worker, _nNumberOfTotalDevices, _nNumberOfProcessedDevices, _nNumberOfSkippedDevices, _nNumberOfDevices);
      }

      return fCancelPending;
    }


    /// <summary>
    /// CancellationPending is read before reporting. BackgroundWorker.ReportProgress throws
    /// InvalidOperationException unless WorkerReportsProgress is enabled.
    /// </summary>
    private static bool ReportProgress(BackgroundWorker _worker, int _nNumberOfTotalDevices, int _nNumberOfProcessedDevices, int _nNumberOfSkippedDevices, int _nNumberOfDevices)
    {
      bool fCancelPending = false;
      if (_worker != null)
      {
        fCancelPending = _worker.CancellationPending;

        int nCurrentPercentage = CSHelper.CalculateProgressPercentage(_nNumberOfTotalDevices, _nNumberOfProcessedDevices);
        _worker.ReportProgress(nCurrentPercentage, new LoadDevicesFromEtsProjectProgressEventArgs(_nNumberOfTotalDevices, _nNumberOfProcessedDevices, _nNumberOfSkippedDevices, _nNumberOfDevices));
      }

      return fCancelPending;
    }

    /// <summary>
    /// The callback's return value is the cancel request: true stops the matching loop at its next
    /// iteration.
    /// </summary>
    private static bool ReportProgress(Func<int, object, bool> _fncReportProgress, int _nNumberOfTotalDevices, int _nNumberOfProcessedDevices, int _nNumberOfSkippedDevices, int _nNumberOfDevices)
    {
      bool fCancelPending = false;

      if (_fncReportProgress != null)
      {
        int nProgressPercentage = CSHelper.CalculateProgressPercentage(_nNumberOfTotalDevices, _nNumberOfProcessedDevices);

        fCancelPending = _fncReportProgress( nProgressPercentage, new LoadDevicesFromEtsProjectProgressEventArgs(_nNumberOfTotalDevices, _nNumberOfProcessedDevices, _nNumberOfSkippedDevices, _nNumberOfDevices) );
      }

      return fCancelPending;
    }
    #endregion



    #region IDebugMessageEvent implementation
    public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;


    protected void FireDebugMessageEvent(DebugMessageEventArgs e)
    {
      DebugMessageEvent?.Invoke(this, e);
    }


    private void ShowDebugMsg(string _sFormat, params object[] _obj)
    {
      // because of security reasons, log messages are not to be shown in debug messages dialog
    }


    private void ShowDebugMsgDevicesCacheState(string _sFormat, EnumDevicesCacheState _eDevicesCacheState)
    {
      ShowDebugMsg(_sFormat, GetDevicesCacheStateString(_eDevicesCacheState));
    }


    private static string GetDevicesCacheStateString(EnumDevicesCacheState _eDevicesCacheState)
    {
      string sState = _eDevicesCacheState.ToString();
      return string.Format(sFORMAT_ENUM_VALUES, sState, (int)_eDevicesCacheState);
    }
    #endregion
  }
}
