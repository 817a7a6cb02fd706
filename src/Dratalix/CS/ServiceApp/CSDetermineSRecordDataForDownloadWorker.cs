/*
 * Works out, on a background thread, which firmware version each given device should get and how
 * many S-record data bytes the download will take. DoDetermineSRecordDataForDownload packs its
 * inputs into an args object and starts the worker. OnDoWork then asks the update data manager for
 * a version per device and has the shared download object collect S-record data device by device.
 * It reads the byte total from that same object. Cancellation is polled throughout through one
 * delegate over CancellationPending, and the result object is produced only when the run is not
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
namespace Dratalix.CS.ServiceApp
{
  public class CSDetermineSRecordDataForDownloadWorker : BackgroundWorkerBase, IDetermineSRecordDataForDownloadWorker
  {
    private ILogger m_log;
    /// <summary>
    /// S-record data gathers here across devices; each run clears it first and reads the byte total
    /// from it at the end.
    /// </summary>
    private IDownload m_download;
    public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
    public CSDetermineSRecordDataForDownloadWorker(ILogger _log, IDownload _download)
    {
      this.m_log = _log;
      this.m_download = _download;
      // Registering in the constructor means OnDoWork is attached before any run can start;
      // Dispose unregisters the same handler.
      InitWorker();
    }
    protected override void Dispose(bool _fDisposing) {
      // The Disposed guard keeps a second Dispose call from unregistering the handler again.
      if (this.Disposed)
         return;
      if (_fDisposing) {
        UnregisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
      }
      base.Dispose(_fDisposing);
    }

    private void InitWorker()
    {
      // Progress reporting is off, so callers only learn of completion or cancellation.
      this.WorkerReportsProgress = false;
      RegisterEventHandlerDoWork(new DoWorkEventHandler(OnDoWork));
    }
    public void DoDetermineSRecordDataForDownload(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, IUpdateDataManager _updateDataManager)
    {
      CSDetermineSRecordDataForDownloadWorkerArgs args = new CSDetermineSRecordDataForDownloadWorkerArgs(_liDevices, _wSelectedFirmwareVersion, _fUseLatestVersion, _updateDataManager);
      // BackgroundWorker hands DoWork a single argument, so the four inputs travel together in one
      // object.
      RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(args);
    }
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      this.m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new System.Diagnostics.StackFrame().GetMethod().Name);
      BackgroundWorker worker = sender as BackgroundWorker;
      // Precondition: e.Argument must be this args type with a manager set, since args and its
      // manager are used without null checks.
      CSDetermineSRecordDataForDownloadWorkerArgs args = e.Argument as CSDetermineSRecordDataForDownloadWorkerArgs;
      List<ICSDevice> liDevices = args.Devices;
      ushort wSelectedFirmwareVersion = args.SelectedFirmwareVersion;
      bool fUseLatestVersion = args.UseLatestVersion;
      IUpdateDataManager updateDataManager = args.UpdateDataManager;
      // The lambda reads CancellationPending at each call, so callees polling it see cancel
      // requests made after the run started.
      Func<bool> fncDoCancel = () => { return worker.CancellationPending; };
      // The manager fills this map through ref with one version per device to commission.
      Dictionary<ICSDevice, ushort> dicDevicesAndFirmwareVersion = new Dictionary<ICSDevice, ushort>();

      bool fActivationOnly = false;
      // The flag goes into the activation-only parameter: false, so a download may choose any
      // offered version, not only one waiting for activation. The returned count alone decides
      // whether any update data is gathered.
      int nCountOfDevicesToCommission = updateDataManager.GetAndCheckFirmwareVersionForDevices(liDevices, wSelectedFirmwareVersion, fUseLatestVersion, fActivationOnly, ref dicDevicesAndFirmwareVersion, fncDoCancel);
      // Stays 0 when no device needs commissioning, so that run reports zero bytes and an empty
      // device list.
      ulong nTotalNumberOfSRecordDataBytes = 0;
      List<ICSDevice> liDevicesToBeCommissioned = new List<ICSDevice>();
      if (nCountOfDevicesToCommission > 0) {
        DetermineAndAddSRecordDataForDownload(dicDevicesAndFirmwareVersion, updateDataManager, m_download, ref liDevicesToBeCommissioned, fncDoCancel);
        // The byte total is only computed when collection was not cancelled.
        if (!worker.CancellationPending) {
          nTotalNumberOfSRecordDataBytes = m_download.GetTotalNumberOfSRecordDataBytes(fncDoCancel);
        }
        // Checked again because cancellation can arrive while the byte total is being counted.
        if (worker.CancellationPending) {
          e.Cancel = true;
        }
      }
      // When e.Cancel is set no Result is assigned, and by BackgroundWorker's rules reading Result
      // in the completed handler then throws.
      if (!e.Cancel) {
        e.Result = new CSDetermineSRecordDataForDownloadWorkerResult(nTotalNumberOfSRecordDataBytes, liDevicesToBeCommissioned);
      }
      this.m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new System.Diagnostics.StackFrame().GetMethod().Name);
    }
    private void DetermineAndAddSRecordDataForDownload(Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion, IUpdateDataManager _updateDataManager, IDownload _download, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel)
    {
      // Clearing first keeps a rerun from adding to a previous run's data; the list is cleared in
      // place, so the caller's list object is the one refilled.
      _download.RemoveAllSRecordData();
      _liDevicesToBeCommissioned.Clear();
      foreach (var kvpDeviceAndFirmwareVersion in _dicDevicesAndFirmwareVersion) {
        // Cancellation is checked before each device; on break, data already added for earlier
        // devices stays in the download store.
        if (IsCanceled(_fncDoCancel)) {
          break;
        }
        ICSDevice csDevice = kvpDeviceAndFirmwareVersion.Key;
        ushort wFirmwareVersion = kvpDeviceAndFirmwareVersion.Value;
        // The commission list grows only through this call, which receives it by ref together with
        // the cancel delegate.
        _download.DetermineAndAddSRecordDataForDownload(csDevice, wFirmwareVersion, _updateDataManager, ref _liDevicesToBeCommissioned, _fncDoCancel);
      }
    }
    private void FireDebugMessageEvent(DebugMessageEventArgs e) {
      if (this.DebugMessageEvent != null) {
        this.DebugMessageEvent(this, e);
      }
    }
    public void ShowDebugMsg(string _sFormat, params object[] _obj)
    {
    }
    private bool IsCanceled(Func<bool> _fncDoCancel)
    {
      // A null delegate counts as never cancelled.
      return (_fncDoCancel != null) ? _fncDoCancel() : false;
    }
  }
  public class CSDetermineSRecordDataForDownloadWorkerArgs
  {
    private List<ICSDevice> m_liDevices = null;
    private ushort m_wSelectedFirmwareVersion = ushort.MaxValue;
    private bool m_fUseLatestVersion = false;
    private IUpdateDataManager m_updateDataManager = null;
    public List<ICSDevice> Devices { get { return this.m_liDevices; } }
    public ushort SelectedFirmwareVersion { get { return this.m_wSelectedFirmwareVersion; } }
    public bool UseLatestVersion { get { return this.m_fUseLatestVersion; } }
    public IUpdateDataManager UpdateDataManager { get { return this.m_updateDataManager; } }
    /// <summary>
    /// Defaults are an empty device list, ushort.MaxValue as version, false and no manager;
    /// OnDoWork needs a manager, so this form is not enough to run.
    /// </summary>
    public CSDetermineSRecordDataForDownloadWorkerArgs()
      : this(new List<ICSDevice>(), ushort.MaxValue, false, null) { }
    public CSDetermineSRecordDataForDownloadWorkerArgs(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, IUpdateDataManager _updateDataManager)
    {
      this.m_liDevices = _liDevices;
      this.m_wSelectedFirmwareVersion = _wSelectedFirmwareVersion;
      this.m_fUseLatestVersion = _fUseLatestVersion;
      this.m_updateDataManager = _updateDataManager;
    }
  }
  /// <summary>
  /// Carries the byte total and the same list instance that the download filled through ref.
  /// </summary>
  public class CSDetermineSRecordDataForDownloadWorkerResult
  {
    private ulong m_nTotalNumberOfSRecordDataBytes = 0;
    private List<ICSDevice> m_liDevicesToBeCommissioned = null;
    public ulong TotalNumberOfSRecordDataBytes { get { return this.m_nTotalNumberOfSRecordDataBytes; } }
    public List<ICSDevice> DevicesToBeCommissioned { get { return this.m_liDevicesToBeCommissioned; } }
    public CSDetermineSRecordDataForDownloadWorkerResult()
      : this(0, new List<ICSDevice>()) { }
    public CSDetermineSRecordDataForDownloadWorkerResult(ulong _nTotalNumberOfSRecordDataBytes, List<ICSDevice> _liDevicesToBeCommissioned)
    {
      this.m_nTotalNumberOfSRecordDataBytes = _nTotalNumberOfSRecordDataBytes;
      this.m_liDevicesToBeCommissioned = _liDevicesToBeCommissioned;
    }
  }
}
