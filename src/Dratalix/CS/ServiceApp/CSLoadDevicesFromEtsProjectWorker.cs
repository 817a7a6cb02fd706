/*
 * Runs a background match of devices from an ETS project against a device cache, then adds the
 * matches to that cache. DoLoadDevicesFromEtsProjectAsync wraps the cache, the device sequence and
 * optional filters in an args object and starts the worker. OnDoWork passes them to the cache's
 * matching method and returns the matched devices in a result object. Argument and result
 * containers for a device-check operation are defined here as well. They carry a device manager, a
 * device list, a hardware-type flag and an opaque pass-through object, and the result reports
 * failed devices keyed by string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
  public class CSLoadDevicesFromEtsProjectWorker : BackgroundWorkerBase, ILoadDevicesFromEtsProjectWorker
  {
    private ILogger m_log;
    public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
    public CSLoadDevicesFromEtsProjectWorker(ILogger _log)
    {
      this.m_log = _log;
      InitWorker();
    }
    protected override void Dispose(bool _fDisposing) {
      if (this.Disposed)
         return;
      if (_fDisposing) {
        // Only the disposing path unregisters; the Disposed guard above prevents a second
        // unregister.
        UnregisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
      }
      base.Dispose(_fDisposing);
    }

    private void InitWorker()
    {
      // Attaching OnDoWork at construction means it is in place before the first run.
      RegisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
    }
    /// <summary>
    /// The manufacturer and hardware-type filters default to null and are passed on to the cache
    /// method as null.
    /// </summary>
    public void DoLoadDevicesFromEtsProjectAsync(CSDevicesCache _devicesCache, IEnumerable<IDevice> _liDevices, bool? _fnCheckIndividualAddress, HashSet<ushort> _hsSupportedManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null)
    {
      CSLoadDevicesFromEtsProjectWorkerArgs args = new CSLoadDevicesFromEtsProjectWorkerArgs(_devicesCache, _liDevices, _fnCheckIndividualAddress, _hsSupportedManufacturerIds, _dicSupportedHWTypesForManufacturer);
      // The five inputs are packed into one object because BackgroundWorker passes a single
      // argument to DoWork.
      RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(args);
    }
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      this.m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new System.Diagnostics.StackFrame().GetMethod().Name);
      BackgroundWorker worker = sender as BackgroundWorker;
      // Precondition: e.Argument must be this args type with a cache set, since both are used
      // without null checks.
      CSLoadDevicesFromEtsProjectWorkerArgs args = e.Argument as CSLoadDevicesFromEtsProjectWorkerArgs;
      CSDevicesCache devicesCache = args.DevicesCache;
      IEnumerable<IDevice> liDevices = args.Devices;
      bool? fnCheckIndividualAddress = args.CheckIndividualAddress;
      HashSet<ushort> hsSupportedManufacturerIds = args.SupportedManufacturerIds;
      Dictionary<ushort, HashSet<ulong>> dicSupportedHWTypesForManufacturer = args.SupportedHWTypesForManufacturer;
      // Neither value changes later in this method, so every result built here reports success
      // with an empty error.
      bool fSuccess = true;
      string sLastError = string.Empty;
      // The worker and event args go along with the filters, so the cache method has access to
      // CancellationPending and e.Cancel; the fifth argument is passed as null.
      List<ICSDevice> liNewDevices = devicesCache.GetAllMatchingDevicesFromDevicesList(liDevices, fnCheckIndividualAddress, hsSupportedManufacturerIds, dicSupportedHWTypesForManufacturer, null, worker, e);
      // Filling is skipped when nothing matched, which leaves the cache untouched.
      if (liNewDevices.Count > 0) {
        devicesCache.FillDevicesCacheWithDevicesFromList(liNewDevices);
      }
      // Result is assigned whether or not e.Cancel was set during matching.
      e.Result = new CSLoadDevicesFromEtsProjectWorkerResult(fSuccess, liNewDevices, sLastError);
      this.m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new System.Diagnostics.StackFrame().GetMethod().Name);
    }
    private void FireDebugMessageEvent(DebugMessageEventArgs e) {
      if (this.DebugMessageEvent != null) {
        this.DebugMessageEvent(this, e);
      }
    }
  }
  public class CSLoadDevicesFromEtsProjectWorkerArgs
  {
    private CSDevicesCache m_devicesCache = null;
    private IEnumerable<IDevice> m_liDevices = null;
    /// <summary>
    /// The nullable flag has three states, null, true or false, and all of them are passed
    /// unchanged to the cache method.
    /// </summary>
    private bool? m_fnCheckIndividualAddress = null;
    private HashSet<ushort> m_hsSupportedManufacturerIds = null;
    /// <summary>
    /// Maps a ushort manufacturer ID to the set of ulong hardware types accepted for it.
    /// </summary>
    private Dictionary<ushort, HashSet<ulong>> m_dicSupportedHWTypesForManufacturer = null;
    public CSDevicesCache DevicesCache { get { return this.m_devicesCache; } }
    public IEnumerable<IDevice> Devices { get { return this.m_liDevices; } }
    public bool? CheckIndividualAddress { get { return this.m_fnCheckIndividualAddress; } }
    public HashSet<ushort> SupportedManufacturerIds { get { return this.m_hsSupportedManufacturerIds; } }
    public Dictionary<ushort, HashSet<ulong>> SupportedHWTypesForManufacturer { get { return this.m_dicSupportedHWTypesForManufacturer; } }
    /// <summary>
    /// Every field defaults to null, so OnDoWork cannot run with args built this way.
    /// </summary>
    public CSLoadDevicesFromEtsProjectWorkerArgs()
      : this(null, null, null, null, null) { }
    public CSLoadDevicesFromEtsProjectWorkerArgs(CSDevicesCache _devicesCache, IEnumerable<IDevice> _liDevices, bool? _fnCheckIndividualAddress, HashSet<ushort> _hsSupportedManufacturerIds, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer)
    {
      this.m_devicesCache = _devicesCache;
      this.m_liDevices = _liDevices;
      this.m_fnCheckIndividualAddress = _fnCheckIndividualAddress;
      this.m_hsSupportedManufacturerIds = _hsSupportedManufacturerIds;
      this.m_dicSupportedHWTypesForManufacturer = _dicSupportedHWTypesForManufacturer;
    }
  }
  public class CSLoadDevicesFromEtsProjectWorkerResult
  {
    private bool m_fSuccess = false;
    private List<ICSDevice> m_liDevices = null;
    private string m_sLastError = null;
    public bool Success { get { return this.m_fSuccess; } }
    public List<ICSDevice> Devices { get { return this.m_liDevices; } }
    public string LastError { get { return this.m_sLastError; } }
    public CSLoadDevicesFromEtsProjectWorkerResult()
      : this(false, new List<ICSDevice>(), string.Empty) { }
    public CSLoadDevicesFromEtsProjectWorkerResult(bool _fSuccess, List<ICSDevice> _liDevices, string _sLastError)
    {
      this.m_fSuccess = _fSuccess;
      this.m_liDevices = _liDevices;
      this.m_sLastError = _sLastError;
    }
  }
  public class CSCheckDevicesWorkerArgs
  {
    private IDeviceManager m_deviceManager = null;
    private List<ICSDevice> m_liDevices = null;
    private bool m_fVerifyHardwareType = false;
    /// <summary>
    /// Stored and exposed unchanged; nothing shown here reads it.
    /// </summary>
    private object m_objPassThrough = null;
    public IDeviceManager DeviceManager { get { return this.m_deviceManager; } }
    public List<ICSDevice> Devices { get { return this.m_liDevices; } }
    public bool VerifyHardwareType { get { return this.m_fVerifyHardwareType; } }
    public object ObjectPassThrough { get { return this.m_objPassThrough; } }
    public CSCheckDevicesWorkerArgs()
      : this(null, null, false, null) { }
    public CSCheckDevicesWorkerArgs(IDeviceManager _deviceManager, List<ICSDevice> _liDevices, bool _fVerifyHardwareType, object _objPassThrough)
    {
      this.m_deviceManager = _deviceManager;
      this.m_liDevices = _liDevices;
      this.m_fVerifyHardwareType = _fVerifyHardwareType;
      this.m_objPassThrough = _objPassThrough;
    }
  }

  public class CSCheckDevicesWorkerResult
  {
    /// <summary>
    /// Failed devices are keyed by a string.
    /// </summary>
    private Dictionary<string, ICSDevice> m_dicFailedDevices = null;
    private object m_objPassThrough = null;
    public Dictionary<string, ICSDevice> FailedDevices { get { return this.m_dicFailedDevices; } }
    public object ObjectPassThrough { get { return this.m_objPassThrough; } }
    /// <summary>
    /// No parameterless constructor exists, so both values must be supplied.
    /// </summary>
    public CSCheckDevicesWorkerResult(Dictionary<string, ICSDevice> _dicFailedDevices, object _objPassThrough)
    {
      this.m_dicFailedDevices = _dicFailedDevices;
      this.m_objPassThrough = _objPassThrough;
    }
  }
}
