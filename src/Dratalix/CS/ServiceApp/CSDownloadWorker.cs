/*
 * Runs firmware downloads for a list of devices on a background worker thread. For each device it
 * writes S-record data blocks into device memory and drives the device's load state machine
 * through a series of load events. Callers first fill the S-record container through the
 * forwarding methods and then call DoDownload. That hands the args to the worker, and OnDoWork
 * runs on the worker thread. OnDoWork connects to each device through its own IDeviceManagement,
 * allocates memory and writes each block, either whole or in chunks through WriteMemorySplitted
 * and WriteMemoryMonitored, and then polls until the device reports Loaded. One CSProgressInfoDuo
 * carries per-device and total byte counts back through ReportProgress. m_dLastTransmissionSpeed
 * is read from the project config at construction, seeds the progress estimates, and is recomputed
 * and written back to the config after a run with no error and no cancellation.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using DranoTra.Ets.Sdk.Network;
using Knx.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;

#endregion

namespace Dratalix.CS.ServiceApp
{
  /// <summary>
  /// Provides the background worker for firmware downloads utilizing a BackgroundWorker.
  /// </summary>
  public class CSDownloadWorker : BackgroundWorkerBase, IDownloadWorker, ISRecordDataContainerMinimal
  {
    #region constants
    /// <summary>
    /// Logged when OnDoWork sees cancellation at the start of a device, before any connection is
    /// made.
    /// </summary>
    private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Download was canceled by user";
    /// <summary>
    /// Logged when WriteMemorySplitted sees cancellation between two chunks of a block.
    /// </summary>
    private const string sLOG_MESSAGE_WRITE_MEMORY_CANCELED_BY_USER = "Write memory was canceled by user";

    /// <summary>
    /// Load events passed to WritePropertyLoadStateControl. AllocateMemory sends UNLOAD,
    /// START_LOADING and then ADDITIONAL_LOAD_CONTROLS in that order. OnDoWork sends START_LOADING
    /// again before writing and LOAD_COMPLETED after the last block.
    /// </summary>
    private const byte bLOAD_EVENT_START_LOADING = 1;
    private const byte bLOAD_EVENT_LOAD_COMPLETED = 2;
    private const byte bLOAD_EVENT_ADDITIONAL_LOAD_CONTROLS = 3;
    private const byte bLOAD_EVENT_UNLOAD = 4;
    /// <summary>
    /// Segment type sent together with ADDITIONAL_LOAD_CONTROLS in AllocateMemory. The byte-swapped
    /// requested size goes with it as additional data.
    /// </summary>
    private const byte bADDITIONAL_LOAD_CONTROL_ALLOCATION = 11;

    /// <summary>
    /// Upper bound on load-state reads after LOAD_COMPLETED. The longest wait per device is this
    /// count times CSDLConst.nWAIT_TIME_BETWEEN_LOADSTATE_POLLS.
    /// </summary>
    private const int nLOAD_STATE_MAX_POLLS = 60;
    #endregion constants

    #region class variables
    /// <summary>
    /// Shared tail of the timing messages. With sTOTAL and a timestamp, sFORMAT_TIME_WRITE_START
    /// yields "Start time - Write Total: &lt;timestamp&gt;". With a device address it yields the
    /// same line for that device.
    /// </summary>
    private const string sFORMAT_TIME_WRITE_BASE = " time - Write {0}: {1}";
    private const string sFORMAT_TIME_WRITE_START = "Start" + sFORMAT_TIME_WRITE_BASE;
    private const string sFORMAT_TIME_WRITE_END = "End" + sFORMAT_TIME_WRITE_BASE;
    private const string sFORMAT_TIME_WRITE = "Time - Write {0}: {1}";
    private const string sTOTAL = "Total";
    private const string sFORMAT_TIME_WRITE_TOTAL = "Total" + sFORMAT_TIME_WRITE_BASE;

    /// <summary>
    /// Timestamp format with milliseconds and a trailing space, used for the start and end lines.
    /// </summary>
    private const string sFORMAT_DATE_TIME = "dd.MM.yyyy, HH:mm:ss.fff ";
    /// <summary>
    /// TimeSpan custom format with escaped colons. It shows hours, minutes, seconds and
    /// milliseconds, and the days component is not part of the output.
    /// </summary>
    private const string sFORMAT_TIME = @"hh\:mm\:ss\:fff";
    #endregion class variables

    #region fields
    /// <summary>
    /// Receives every Info, Error, Report and Debug line written by this worker.
    /// </summary>
    private ILogger m_log;
    /// <summary>
    /// Read in WriteMemorySplitted to decide, per call, whether chunks go through
    /// WriteMemoryMonitored.
    /// </summary>
    private IEtsInfo m_etsInfo;
    /// <summary>
    /// Creates a new IDeviceManagement for each device in OnDoWork.
    /// </summary>
    private readonly IProject m_project;
    /// <summary>
    /// Holds KnxTransmissionSpeed. It is read once in the constructor and written by
    /// CalcAndPersistLastTransmissionSpeed.
    /// </summary>
    private IProjectConfigParameters m_projectConfigParameters;
    /// <summary>
    /// Handles APDU length setup, device property checks, load-state property access, object info
    /// updates and all debug output for this worker.
    /// </summary>
    private IDownload m_download;
    /// <summary>
    /// Used only to find out the largest APDU length a device can take, before the length is set on
    /// the connection.
    /// </summary>
    private IDeviceManager m_deviceManager;

    /// <summary>
    /// Holds the S-record entries per device. It is created once per worker, so data added before
    /// one DoDownload stays until RemoveAllSRecordData is called.
    /// </summary>
    private ISRecordDataContainer m_srecDataContainer;

    /// <summary>
    /// Passed into the container and into every progress environment. HandleTransmissionSpeed
    /// updates it by ref at the end of OnDoWork, so the next run estimates with the new value.
    /// </summary>
    private double m_dLastTransmissionSpeed;
    #endregion fields

    #region properties (public)
    /// <inheritdoc/>
    public ISRecordDataContainer SRecordDataContainer
    {
      // Returns the single container created in the constructor. Entries added through it are the
      // same entries OnDoWork reads.
      get { return m_srecDataContainer; }
    }
    #endregion properties (public)

    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="CSDownloadWorker"/> class.
    /// </summary>
    /// <param name="_log">The <see cref="ILogger"/>.</param>
    /// <param name="_etsInfo">The <see cref="IEtsInfo"/>.</param>
    /// <param name="_project">The <see cref="IProject"/>.</param>
    /// <param name="_projectConfigParameters">The <see cref="IProjectConfigParameters"/>.</param>
    /// <param name="_download">A <see cref="IDownload"/>.</param>
    /// <param name="_deviceManager">A <see cref="IDeviceManager"/>.</param>
    public CSDownloadWorker(ILogger _log, IEtsInfo _etsInfo, IProject _project, IProjectConfigParameters _projectConfigParameters, IDownload _download, IDeviceManager _deviceManager)
    {
      m_log = _log;
      m_etsInfo = _etsInfo;
      m_project = _project;

      m_projectConfigParameters = _projectConfigParameters;
      m_download = _download;
      m_deviceManager = _deviceManager;

      // The speed must be read before the container is built, because the container's constructor
      // takes it.
      m_dLastTransmissionSpeed = m_projectConfigParameters.KnxTransmissionSpeed.Value;

      // The container logs through the same logger. Its debug messages are routed to m_download's
      // handler so that they share the worker's debug output.
      m_srecDataContainer = new CSSRecordDataContainer(m_log, m_dLastTransmissionSpeed);
      m_srecDataContainer.DebugMessageEvent += m_download.OnDebugMessageEvent;

      // Attaches OnDoWork to the base worker's DoWork event. This runs last, so all fields are set
      // before any work can start.
      InitWorker();
    }
    #endregion constructors

    #region methods (protected)
    /// <summary>
    /// Releases unmanaged and managed resources.
    /// </summary>
    /// <param name="_fDisposing">If true: dispose managed and unmanaged resources.</param>
    protected override void Dispose(bool _fDisposing)
    {
      // A second Dispose call returns here and does not unregister or call the base again.
      if (Disposed)
      {
        return;
      }

      if (_fDisposing)
      {
        // Detaches the handler added in InitWorker, but only on the managed dispose path.
        UnregisterEventHandlerDoWork(OnDoWork);
      }

      base.Dispose(_fDisposing);
    }
    #endregion methods (protected)

    #region methods (private)
    private void InitWorker()
    {
      // Paired with UnregisterEventHandlerDoWork in Dispose.
      RegisterEventHandlerDoWork(OnDoWork);
    }
    #endregion methods (private)

    #region methods (public)
    /// <inheritdoc/>
    public bool AddSRecordData(byte[] _abData, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder, bool _fEtsCommissioning, bool _fIsDowndate)
    {
      // Forwards unchanged to the container. OnDoWork later looks these entries up by device and
      // writes them in the order the container returns them.
      return m_srecDataContainer.AddSRecordData(_abData, _sDeviceId, _eUsage, _bUpdateInterfaceObjectIndex, _nProcessingOrder, _fEtsCommissioning, _fIsDowndate);
    }

    /// <inheritdoc/>
    public ulong GetTotalNumberOfSRecordDataBytes(Func<bool> _fncDoCancel)
    {
      // The cancel function is passed through so the container can stop counting early. OnDoWork
      // passes a function that reads the worker's CancellationPending.
      return m_srecDataContainer.GetTotalNumberOfSRecordDataBytes(_fncDoCancel);
    }

    /// <inheritdoc/>
    public void RemoveAllSRecordData()
    {
      // Clears the entries of all devices, so a later DoDownload finds no firmware data and
      // reports each device as failed.
      m_srecDataContainer.RemoveAllSRecordData();
    }

    /// <inheritdoc/>
    public void DoDownload(CSDownloadWorkerArgs _args)
    {
      // The args object reaches OnDoWork as e.Argument, where it is cast back to
      // CSDownloadWorkerArgs.
      RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(_args);
    }
    #endregion methods (public)

    #region method (OnDoWork)
    /// <summary>
    /// Runs on the worker thread and processes args.Devices in order. A failed device is recorded,
    /// and the loop moves on to the next device unless cancellation is pending. e.Cancel is set
    /// when cancellation is seen, and e.Result receives the lists of succeeded and failed devices.
    /// </summary>
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      // The stack frame is only used to put this method's name into the start and end debug lines.
      StackFrame oCurrentStackFrame = new StackFrame();
      m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, oCurrentStackFrame.GetMethod().Name);

      // Set when any device fails. HandleTransmissionSpeed then keeps the old speed.
      bool fError = false;
      // Set once any written entry of any device is a downdate. It is passed into the result and
      // never reset during the run.
      bool fDowndate = false;

      List<ICSDevice> arrDevicesFailed = new List<ICSDevice>();
      List<ICSDevice> arrDevicesSuccess = new List<ICSDevice>();

      // Get the BackgroundWorker that raised this event.
      var worker = sender as BackgroundWorker;

      // DoDownload is the path that supplies this argument, and every later line dereferences
      // args.
      CSDownloadWorkerArgs args = e.Argument as CSDownloadWorkerArgs;

      // The device manager from args checks the final device state. m_deviceManager is only used
      // to find out the APDU length.
      IDeviceManager devMgr = args.DeviceManager;

      // A single progress object for the whole run. It is passed by reference in every
      // DLProgressEventArgs, so receivers see its current state.
      CSProgressInfoDuo piDuo = new CSProgressInfoDuo(m_dLastTransmissionSpeed);

      // Lets long-running container and device calls stop when the user cancels, without taking a
      // reference to the worker itself.
      Func<bool> fncDoCancel = () =>
      {
        return worker.CancellationPending;
      };

      worker.ReportProgress(0);

      // Convert.ToUInt32 throws OverflowException if the container reports more than uint.MaxValue
      // bytes.
      uint dwDataSizeOverall = Convert.ToUInt32(GetTotalNumberOfSRecordDataBytes(fncDoCancel));
      ShowDebugMsg("Datenmenge gesamt: " + dwDataSizeOverall.ToString());

      TimeSpan tsDurationOverall;
      // Collects write durations per block. After the loop it is reassigned to the wall-clock span
      // since dtClockStart, and that span is what goes into the speed calculation.
      TimeSpan tsDurationOverallDevices = new TimeSpan(0);
      string sMessageTotal, sMessageTotalOverallTime;
      string sMessageTotalEnd;

      // Counts bytes of blocks that finished writing and feeds the speed calculation.
      // dwBytesTransmittedOverall counts every chunk sent and feeds the progress display through
      // WriteMemorySplitted's ref parameter.
      int nBytesTransmittedOverall = 0;
      uint dwBytesTransmittedOverall = 0;

      DateTime dtClockStartDownload = DateTime.Now;
      DateTime dtClockStart = DateTime.Now;
      DateTime dtClockEnd;

      // The start line is built once, logged now and logged again after the loop, next to the end
      // line.
      sMessageTotal = string.Format(sFORMAT_TIME_WRITE_START, sTOTAL, dtClockStart.ToString(sFORMAT_DATE_TIME));
      m_log.Info(sMessageTotal);
      ShowDebugMsg(sMessageTotal);

      // The total environment uses the summed size of all devices and the device count, so the
      // total bar covers every device in args.
      piDuo.InfoTotal.SetEnvironment(dwDataSizeOverall, (uint)args.Devices.Count, dtClockStartDownload, m_dLastTransmissionSpeed);
      piDuo.InfoTotal.CalculateState(0);

      foreach (ICSDevice dev in args.Devices)
      {
        bool fDeviceError = false;
        bool fDeviceSuccess = false;
        bool fEtsCommissioning = false;

        // Both labels only appear in the report line below.
        string sDownloadType = args.DoDownloadAndAutoUpdate ? "auto" : "manual";
        string sPriority = args.Delay == CSDLConst.nHIGH_PRIORITY ? "high" : "low";

        IDevice iDev = dev.Device;
        string sDeviceName = dev.CreateName();

        ShowDebugMsg("Beginne FW-Download für Gerät: " + sDeviceName);

        m_log.Report("Download start - device {0} - properties: update type \"{1}\"; priority \"{2}\"", sDeviceName, sDownloadType, sPriority);

        // Cancellation is checked once per device, before connecting. The break skips the
        // bookkeeping at the end of the loop, so this device and all later ones end up in neither
        // result list.
        if (worker.CancellationPending)
        {
          // report and log
          string sMessage = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
          m_log.Info(sMessage);
          ShowDebugMsg(sMessage);
          m_log.Report("Download finish - device {0} - error - {1}", sDeviceName, "Canceled by user");

          fDeviceError = true;
          e.Cancel = true;
          break;
        }

        // A device without an individual address fails at once, without a connection attempt.
        if (iDev.IndividualAddress != null)
        {
          if (m_srecDataContainer.DeviceHasSRecordEntries(iDev))
          {
            // The per-device byte count sets up the device progress environment with a device
            // count of 1.
            uint dwDataSize = m_srecDataContainer.GetTotalNumberOfBytesForDevice(iDev);

            DateTime dtClockStartDevice = DateTime.Now;

            piDuo.InfoDevice.SetEnvironment(dwDataSize, 1, dtClockStartDevice, m_dLastTransmissionSpeed);
            piDuo.InfoDevice.CalculateState(0);

            dev.SetDeviceState(EnumDeviceState.dsInProgress);
            // A percentage of -1 is reported with a CSDevice built from dev, together with the
            // in-progress state set just before.
            worker.ReportProgress(-1, new DLProgressEventArgs(piDuo, new CSDevice(dev), false));

            try
            {
              // A new device management object is created for each device and disposed by the
              // using block. The outer catch below handles exceptions from creation and from
              // dispose.
              using (IDeviceManagement devMgmnt = m_project.Root.CreateDeviceManagement(iDev, false))
              {
                // The inner catch turns any exception during connect or writing into a device
                // error. The finally block then disconnects, including after such an exception.
                try
                {
                  try
                  {
                    ShowDebugMsg("Starte Kommunikation");
                    ShowDebugMsg("Verbinde mit {0}", sDeviceName);

                    devMgmnt.Connect();
                    ShowDebugMsg("MaxUsedApduLength for {0}: {1}", sDeviceName, devMgmnt.MaxUsedApduLength);

                    int nMaxUsedApduLength = 0;
                    string sSetMaxUsableApduLengthToDeviceResult = string.Empty;
                    // The length actually requested is the smaller of the device's usable length
                    // and args.APDULength. For example, a device that can take 200 with args set
                    // to 55 gets 55.
                    int nMaxUsableApduLength = m_deviceManager.DetermineMaxUsableApduLengthToDevice(iDev);
                    int nApduLength = Math.Min(nMaxUsableApduLength, args.APDULength);
                    uint dwMaxUsableFreeApdu;
                    uint dwMaxBlockSize;

                    // A failure here is only logged. The download continues with whatever
                    // MaxUsedApduLength devMgmnt reports afterwards.
                    if (!m_download.SetMaxUsableApduLengthToDevice(devMgmnt, nApduLength, ref sSetMaxUsableApduLengthToDeviceResult))
                    {
                      string sMessage;

                      sMessage = string.Format("Error while setting MaxUsedApduLength to {0}: {1}", nMaxUsableApduLength, sSetMaxUsableApduLengthToDeviceResult);
                      m_log.Error(sMessage);
                      ShowDebugMsg(sMessage);

                      sMessage = string.Format("Setting MaxUsedApduLength to MaxApduLength ({0})", devMgmnt.MaxApduLength);
                      m_log.Error(sMessage);
                      ShowDebugMsg(sMessage);
                    }

                    // Read back after the set attempt, because the reported value, not the
                    // requested one, sets the payload size below.
                    nMaxUsedApduLength = devMgmnt.MaxUsedApduLength;
                    m_log.Report("MaxApduLength for {0}: {1}", sDeviceName, devMgmnt.MaxApduLength);
                    m_log.Report("MaxUsedApduLength for {0}: {1}", sDeviceName, devMgmnt.MaxUsedApduLength);
                    ShowDebugMsg("MaxApduLength for {0}: {1}", sDeviceName, devMgmnt.MaxApduLength);
                    ShowDebugMsg("MaxUsedApduLength for {0}: {1}", sDeviceName, devMgmnt.MaxUsedApduLength);

                    // The usable payload per write is the used APDU length minus a fixed
                    // reduction. The reduction is CSDLConst.nMAX_APDU_LENGTH_REDUCTION_SEC when
                    // the device has its tool key loaded, and the _UNSEC constant otherwise.
                    if (!iDev.IsToolKeyLoaded)
                    {
                      dwMaxUsableFreeApdu = (uint)(nMaxUsedApduLength - CSDLConst.nMAX_APDU_LENGTH_REDUCTION_UNSEC);
                    }
                    else
                    {
                      dwMaxUsableFreeApdu = (uint)(nMaxUsedApduLength - CSDLConst.nMAX_APDU_LENGTH_REDUCTION_SEC);
                    }

                    // The chunk size is the smaller of args.BlockSize and the free payload. With
                    // BlockSize 12 and a payload of 40 it is 12. With BlockSize 0 it is 0, which
                    // selects the single-write path below.
                    dwMaxBlockSize = Math.Min(args.BlockSize, dwMaxUsableFreeApdu);

                    // If the device properties don't match, the device is marked as failed without
                    // writing anything.
                    if (m_download.CheckDeviceProperties(iDev, devMgmnt))
                    {
                      ShowDebugMsg("Passendes Gerät");
                      ISRecord oSRecord = null;
                      byte bUpdInterfaceObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID;
                      EnumUpdateFileUsage usageUpdFile = EnumUpdateFileUsage.Unknown;

                      List<CSSRecordEntry> arrSRecordEntries = m_srecDataContainer.GetSRecordEntriesFromDevice(iDev, true);

                      ShowDebugMsg("Number of S-record entries   : {0}", arrSRecordEntries.Count);

                      // Entries are written in list order, and the loop stops at the first entry
                      // that sets a device error.
                      foreach (CSSRecordEntry oSRecordEntry in arrSRecordEntries)
                      {
                        oSRecord = oSRecordEntry.SRecord;

                        if (oSRecord != null)
                        {
                          ShowDebugMsg("Download S-record data (size): {0}", oSRecord.DataSize);

                          bUpdInterfaceObjectIndex = oSRecordEntry.UpdateInterfaceObjectIndex;
                          usageUpdFile = oSRecordEntry.Usage;

                          // Both flags only ever change from false to true, so one commissioning
                          // or downdate entry is enough to mark the device or the run.
                          if (oSRecordEntry.EtsCommissioning)
                          {
                            fEtsCommissioning = true;
                          }

                          if (oSRecordEntry.IsDowndate)
                          {
                            fDowndate = true;
                          }

                          m_log.Report("Download update file - device {0} - Update interface object (idx): {1}; Update file usage: {2}; Ets commissioning: {3}; Is downdate: {4}", sDeviceName, bUpdInterfaceObjectIndex, usageUpdFile, oSRecordEntry.EtsCommissioning, oSRecordEntry.IsDowndate);
                          ShowDebugMsg("Update interface object (idx): {0}", bUpdInterfaceObjectIndex);
                          ShowDebugMsgUpdateFileUsage("Update file usage            : {0}", usageUpdFile);
                          ShowDebugMsg("Ets commissioning            : {0}", oSRecordEntry.EtsCommissioning);
                          ShowDebugMsg("Is downdate                  : {0}", oSRecordEntry.IsDowndate);

                          // An invalid update interface object index makes the whole device fail,
                          // and any remaining entries are skipped.
                          if (ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID != bUpdInterfaceObjectIndex)
                          {
                            byte[] baDataWrite = new byte[] { };
                            byte[] baDataMask = new byte[] { };

                            DateTime dtClockStartWriteFirmwareData;
                            DateTime dtClockEndWriteFirmwareData;
                            TimeSpan tsDurationWriteFirmwareData;
                            string sMessageClockStartWriteFirmwareData;
                            string sMessageClockEndWriteFirmwareData;
                            string sMessageDurationWriteFirmwareData;
                            TimeSpan tsDurationWriteFirmwareDataDevice = new TimeSpan(0);
                            string sMessageConnectDurationWriteFirmwareDataDevice;

                            uint dwBytesWrittenDevice = 0;
                            uint dwBytesTransmittedDevice = 0;

                            double dByteTransmissionSpeed;

                            // Reports the counters before any memory is touched, so receivers see
                            // the state just before writing starts.
                            piDuo.InfoDevice.CalculateState(dwBytesTransmittedDevice);
                            piDuo.InfoTotal.CalculateState(dwBytesTransmittedOverall);
                            worker.ReportProgress(0, new DLProgressEventArgs(piDuo));

                            // The local interface object is marked Loading with an invalid version
                            // until UpdateObjectInfoOfDevice refreshes it after success. A null
                            // object is skipped.
                            IInterfaceObjectUpdate objIfcUpdate = dev.GetInterfaceObjectUpdate(bUpdInterfaceObjectIndex, fncDoCancel);
                            if (objIfcUpdate != null)
                            {
                              objIfcUpdate.LoadState = EnumbLoadState.Loading;
                              objIfcUpdate.Version = CSInterfaceObject.wVERSION_INVALID;
                              ShowDebugMsg("Update-Objekt-Info initialisiert");
                            }

                            // The memory size includes both end addresses, so an image from 0x1000
                            // to 0x1FFF requests 0x1000 bytes.
                            uint dwRequestedMemorySize = oSRecord.MaxAddress - oSRecord.MinAddress + 1;
                            if (dwRequestedMemorySize > 0)
                            {
                              AllocateMemory(devMgmnt, bUpdInterfaceObjectIndex, dwRequestedMemorySize);
                            }

                            byte[] baTableReference = CSPropertyAccess.ReadPropertyTableReference(devMgmnt, bUpdInterfaceObjectIndex);
                            ShowDebugMsgData("TableReference (data): ", baTableReference);

                            // The property bytes go through CSHelper.Swap before
                            // BitConverter.ToUInt32, which reads them in host byte order. The
                            // result is the device address where the image's lowest address is
                            // placed.
                            uint dwBaseAddress = BitConverter.ToUInt32(CSHelper.Swap(baTableReference), 0);
                            ShowDebugMsg("TableReference       : {0}", dwBaseAddress);

                            // Load State Machine Control
                            WritePropertyLoadStateControl(devMgmnt, bUpdInterfaceObjectIndex, bLOAD_EVENT_START_LOADING);

                            uint dwProgressStart = 0;
                            bool fWriteFirmwareDataSuccess = true;
                            foreach (BinaryDataBlock oBinaryDataBlock in oSRecord.BinaryDataBlocks)
                            {
                              baDataWrite = oBinaryDataBlock.BinaryData;
                              // The mask has the same length as the data and is filled with 0xFF.
                              baDataMask = CSHelper.CreateAndInitByteArrayWith0xFF(baDataWrite.Length);

                              // Maps the block from image addresses to device addresses. With
                              // image MinAddress 0x8000, block MinAddress 0x8100 and base 0x2000,
                              // the write goes to 0x2100.
                              uint dwAddr = oBinaryDataBlock.MinAddress - oSRecord.MinAddress + dwBaseAddress;

                              dtClockStartWriteFirmwareData = DateTime.Now;
                              sMessageClockStartWriteFirmwareData = string.Format(sFORMAT_TIME_WRITE_START, iDev.IndividualAddressString, dtClockStartWriteFirmwareData.ToString(sFORMAT_DATE_TIME));
                              m_log.Info(sMessageClockStartWriteFirmwareData);
                              ShowDebugMsg(sMessageClockStartWriteFirmwareData);

                              // With no chunk size the whole block is written in one WriteMemory
                              // call, with no delay and no retries. Any exception goes to the
                              // inner catch.
                              if (dwMaxBlockSize == 0)
                              {
                                devMgmnt.WriteMemory(args.ResAddrSpaceActive, dwAddr, baDataWrite, baDataMask, args.WriteOptionsActive);
                                dwBytesTransmittedDevice += (uint)baDataWrite.Length;
                                dwBytesTransmittedOverall += (uint)baDataWrite.Length;
                              }
                              else
                              {
                                // This block's share of 100 percent, based on the address spans
                                // without the +1. A block spanning 0x8000..0x80FF in an image
                                // spanning 0x8000..0x83FF gets round(255/1023*100) = 25.
                                uint dwProgessRange = (uint)Math.Round((double)(oBinaryDataBlock.MaxAddress - oBinaryDataBlock.MinAddress) / (double)(oSRecord.MaxAddress - oSRecord.MinAddress) * 100);

                                // e is passed by ref so the chunk loop can set e.Cancel itself
                                // when the user cancels.
                                fWriteFirmwareDataSuccess = WriteMemorySplitted(devMgmnt, args.ResAddrSpaceActive, dwAddr, baDataWrite, baDataMask, args.WriteOptionsActive,
                                  dwMaxBlockSize, args.Delay, dwProgressStart, dwProgessRange,
                                  ref dwBytesTransmittedDevice, ref dwBytesTransmittedOverall, piDuo, worker, ref e);

                                // A false result only comes from cancellation. The flag stays
                                // false, so LOAD_COMPLETED is not sent below.
                                if (fWriteFirmwareDataSuccess == false)
                                {
                                  break;
                                }

                                // The next block's progress starts where this one ends. On the
                                // single-write path it stays 0.
                                dwProgressStart += dwProgessRange;
                              }

                              piDuo.InfoDevice.CalculateState(dwBytesTransmittedDevice);
                              piDuo.InfoTotal.CalculateState(dwBytesTransmittedOverall);
                              worker.ReportProgress((int)dwProgressStart, new DLProgressEventArgs(piDuo));

                              dtClockEndWriteFirmwareData = DateTime.Now;
                              sMessageClockEndWriteFirmwareData = string.Format(sFORMAT_TIME_WRITE_END, iDev.IndividualAddressString, dtClockEndWriteFirmwareData.ToString(sFORMAT_DATE_TIME));
                              // Gesamtzeit
                              tsDurationWriteFirmwareData = dtClockEndWriteFirmwareData - dtClockStartWriteFirmwareData;
                              sMessageDurationWriteFirmwareData = string.Format(sFORMAT_TIME_WRITE, iDev.IndividualAddressString, tsDurationWriteFirmwareData.ToString(sFORMAT_TIME));

                              // These overall strings are computed per block but reassigned after
                              // the device loop before they are logged.
                              dtClockEnd = dtClockEndWriteFirmwareData;
                              sMessageTotalEnd = string.Format(sFORMAT_TIME_WRITE_END, iDev.IndividualAddressString, dtClockEnd.ToString(sFORMAT_DATE_TIME));
                              tsDurationOverall = dtClockEnd - dtClockStart;
                              sMessageTotalOverallTime = string.Format(sFORMAT_TIME_WRITE, iDev.IndividualAddressString, tsDurationOverall.ToString(sFORMAT_TIME));

                              // The per-device and overall accumulators only count blocks that
                              // reached this point.
                              tsDurationWriteFirmwareDataDevice += tsDurationWriteFirmwareData;
                              dwBytesWrittenDevice += (uint)baDataWrite.Length;
                              tsDurationOverallDevices += tsDurationWriteFirmwareData;
                              nBytesTransmittedOverall += baDataWrite.Length;

                              // X2 formats the uint address with at least two hex digits, for
                              // example 0x2100.
                              string sMessageAddr = string.Format("Addr: 0x{0:X2}, Size {1} geschrieben", dwAddr, baDataWrite.Length);

                              ShowDebugMsg(sMessageAddr);
                              m_log.Info(sMessageDurationWriteFirmwareData);
                              ShowDebugMsg(sMessageDurationWriteFirmwareData);
                              m_log.Info(sMessageClockEndWriteFirmwareData);
                              ShowDebugMsg(sMessageClockEndWriteFirmwareData);
                            }

                            sMessageConnectDurationWriteFirmwareDataDevice = string.Format(sFORMAT_TIME_WRITE_TOTAL, iDev.IndividualAddressString, tsDurationWriteFirmwareDataDevice.ToString(sFORMAT_TIME));
                            m_log.Info(sMessageConnectDurationWriteFirmwareDataDevice);
                            ShowDebugMsg(sMessageConnectDurationWriteFirmwareDataDevice);

                            // This is a per-device rate for debug output only. If no block was
                            // written, 0 divided by zero seconds gives NaN under double
                            // arithmetic.
                            dByteTransmissionSpeed = (double)(dwBytesWrittenDevice) / tsDurationWriteFirmwareDataDevice.TotalSeconds;
                            string sMessageTransmittedDataCountPerTime = string.Format("{0}: {1} Bytes mit {2:F2} Bytes/s übertragen", iDev.IndividualAddressString, dwBytesWrittenDevice, dByteTransmissionSpeed);
                            ShowDebugMsg(sMessageTransmittedDataCountPerTime);

                            // bLoadstateRet stays 0 when writing was cancelled. That is not
                            // Loaded, so the polling loop below is entered and leaves at once on
                            // the pending cancellation.
                            byte bLoadstateRet = 0;
                            if (fWriteFirmwareDataSuccess == true)
                            {
                              bLoadstateRet = WritePropertyLoadStateControl(devMgmnt, bUpdInterfaceObjectIndex, bLOAD_EVENT_LOAD_COMPLETED);
                            }

                            // Polling only happens when LOAD_COMPLETED did not answer Loaded
                            // directly.
                            if (bLoadstateRet != (byte)EnumbLoadState.Loaded)
                            {
                              bool fLeave = false;

                              // Each pass sleeps before it reads the state, up to
                              // nLOAD_STATE_MAX_POLLS times.
                              for (int i = 0; i < nLOAD_STATE_MAX_POLLS; ++i)
                              {
                                // On cancellation the loop ends with a non-Loaded state, so the
                                // check after the loop marks the device as failed.
                                if (worker.CancellationPending)
                                {
                                  fLeave = false;

                                  // report and log
                                  m_log.Report("Download finish - device {0} - error - {1}", sDeviceName, "Canceled by user");
                                  ShowDebugMsg("Download was cancelled by user, polls: {0}", i);

                                  break;
                                }

                                Thread.Sleep(CSDLConst.nWAIT_TIME_BETWEEN_LOADSTATE_POLLS);
                                bLoadstateRet = ReadPropertyLoadStateControl(devMgmnt, bUpdInterfaceObjectIndex);

                                // Loaded ends the polling with success, and LoadCompleting keeps
                                // it going. Every other known or unknown state ends it with a
                                // device error.
                                switch (bLoadstateRet)
                                {
                                  case (byte)EnumbLoadState.Unloaded:
                                  case (byte)EnumbLoadState.Loading:
                                  case (byte)EnumbLoadState.Error:
                                  case (byte)EnumbLoadState.Unloading:
                                    fDeviceError = true;
                                    fLeave = true;
                                    m_log.Report("Download finish - device {0} - error invalid loadstate - {1}", sDeviceName, CSDownload.GetLoadStateString(bLoadstateRet));
                                    break;
                                  case (byte)EnumbLoadState.Loaded:
                                    fLeave = true;
                                    m_log.Report("Download loadstate changed to 'loaded'- device {0}", sDeviceName);
                                    ShowDebugMsg("Device loadstate is Loaded, polls: {0}", i);
                                    break;
                                  case (byte)EnumbLoadState.LoadCompleting:
                                    fLeave = false;
                                    ShowDebugMsg("Device loadstate is still LoadCompleting, polls: {0}", i);
                                    break;
                                  default:
                                    fDeviceError = true;
                                    fLeave = true;
                                    m_log.Report("Download finish - device {0} - error unknown loadstate - {1}", sDeviceName, bLoadstateRet);
                                    break;
                                }

                                if (fLeave)
                                {
                                  break;
                                }
                              }

                              // Any state other than Loaded is a failure here, including 60 reads
                              // in a row of LoadCompleting.
                              if (bLoadstateRet != (byte)EnumbLoadState.Loaded)
                              {
                                fDeviceError = true;
                                // report and log
                                m_log.Report("Download finish - device {0} - error invalid loadstate - {1}", sDeviceName, CSDownload.GetLoadStateString(bLoadstateRet));
                              }
                            }
                          }
                          else
                          {
                            string sMessage = "Es wurde kein bzw. ein ungültiges Update-Interface-Objekt angegeben, es ist kein Download möglich!";
                            ShowDebugMsg(sMessage);
                            fDeviceError = true;
                            break;
                          }
                        }
                        else
                        {
                          // An entry without S-record data is logged and skipped. It does not
                          // count as a device error.
                          string sMessage = "No data to download";
                          ShowDebugMsg(sMessage);
                          m_log.Error(sMessage);
                        }

                        if (fDeviceError)
                        {
                          break;
                        }
                      }

                      if (!fDeviceError)
                      {
                        // Only after all entries succeed are the device's object info refreshed
                        // and its state rechecked through the args device manager.
                        m_download.UpdateObjectInfoOfDevice(dev, devMgmnt);
                        devMgr.CheckAndUpdateDeviceState(dev, true, fncDoCancel);

                        // Reports 100 percent with the device but with the success flag false. The
                        // final report for the device follows after the bookkeeping below.
                        worker.ReportProgress(100, new DLProgressEventArgs(piDuo, new CSDevice(dev), false));
                      }
                    }
                    else
                    {
                      fDeviceError = true;
                    }
                  }
                  catch (Exception ex)
                  {
                    // The exception message goes into the per-device finish report. The device is
                    // then marked as failed and the finally block disconnects.
                    m_log.Report("Download finish - device {0} - error - {1}", sDeviceName, ex.Message);
                    string sErrorPosition = new StackFrame().GetMethod().Name;
                    ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", sErrorPosition, ex.Message);
                    fDeviceError = true;
                  }
                }
                finally
                {
                  if (devMgmnt != null)
                  {
                    // Disconnect runs on every path through the inner try, including after a
                    // caught exception.
                    devMgmnt.Disconnect();
                    ShowDebugMsg(CSDLConst.sDEV_MGMNT_DISCONNECT);
                  }
                }
              }
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
              // Catches exceptions from creating or disposing the device management object and
              // from Disconnect in the finally block.
              m_log.Report("Download finish - device {0} - error devicemanagement - {1}", sDeviceName, ex.Message);
              string sErrorPosition = "IDeviceManagement";
              ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", sErrorPosition, ex.Message);
              fDeviceError = true;
            }
#pragma warning restore CA1031
          }
          else
          {
            m_log.Report("Download finish - device {0} - error - {1}", sDeviceName, "There are no firmware data for the device");
            fDeviceError = true;
          }
        }
        else
        {
          m_log.Report("Download finish - device {0} - error - {1}", sDeviceName, "No individual address assigned");
          fDeviceError = true;
        }

        // A failed device gets the state dsUnknown when cancellation is pending, and dsError
        // otherwise.
        if (fDeviceError)
        {
          // report and log
          if (worker.CancellationPending)
          {
            dev.SetDeviceState(EnumDeviceState.dsUnknown);
          }
          else
          {
            dev.SetDeviceState(EnumDeviceState.dsError);
          }

          // correct prg bar if necessary
          if (piDuo.InfoDevice.BytesLeft > 0)
          {
            uint dwBytesLeft = piDuo.InfoDevice.BytesLeft;
            uint dwBytesLeftTotal = 0;

            if (piDuo.InfoTotal.TotalBytes >= dwBytesLeft)
            {
              dwBytesLeftTotal = piDuo.InfoTotal.TotalBytes - dwBytesLeft;
            }

            piDuo.InfoTotal.SetEnvironment(dwBytesLeftTotal);
            piDuo.InfoTotal.CalculateState(dwBytesTransmittedOverall);
          }

          // report/log
          arrDevicesFailed.Add(dev);
          fError = true;
        }
        else
        {
          // report/log
          arrDevicesSuccess.Add(dev);
          // The success flag in the report below is only true when a written entry had
          // EtsCommissioning set.
          fDeviceSuccess = fEtsCommissioning;
          m_log.Report("Download finish - device {0} - success", sDeviceName);
        }

        // This is the final report for the device. TransmittedDevices is increased only after this
        // report is sent.
        worker.ReportProgress(100, new DLProgressEventArgs(piDuo, new CSDevice(dev), fDeviceSuccess));
        piDuo.InfoTotal.TransmittedDevices++;

        ShowDebugMsg(string.Empty);

        // check if downloading will continue with next device
        if (fDeviceError && worker.CancellationPending)
        {
          break;
        }
      }

      DateTime dtClockEndDownload = DateTime.Now;
      sMessageTotalEnd = string.Format(sFORMAT_TIME_WRITE_END, sTOTAL, dtClockEndDownload.ToString(sFORMAT_DATE_TIME));
      // Replaces the summed write time with the wall-clock span of the whole run. That span
      // includes connects, allocation and load-state polling, and it is used for the speed.
      tsDurationOverallDevices = dtClockEndDownload - dtClockStart;
      sMessageTotalOverallTime = string.Format(sFORMAT_TIME_WRITE, sTOTAL, tsDurationOverallDevices.ToString(sFORMAT_TIME));

      m_log.Info(sMessageTotal);
      ShowDebugMsg(sMessageTotal);
      m_log.Info(sMessageTotalEnd);
      ShowDebugMsg(sMessageTotalEnd);
      m_log.Info(sMessageTotalOverallTime);
      ShowDebugMsg(sMessageTotalOverallTime);

      ShowDebugMsg("-------------------------------------------------");

      // Every priority other than nHIGH_PRIORITY counts as delayed, and the speed is then scaled
      // in CalcTransmissionSpeed.
      bool fIsDelayedDownload = args.Delay != CSDLConst.nHIGH_PRIORITY;
      // The field is passed by ref, so a new speed becomes the starting estimate for the next run
      // on this worker.
      HandleTransmissionSpeed(nBytesTransmittedOverall, tsDurationOverallDevices.TotalSeconds, fIsDelayedDownload, worker.CancellationPending, fError, ref m_dLastTransmissionSpeed);

      // Devices skipped by a cancellation break are in neither list.
      e.Result = new CSDownloadWorkerResult(arrDevicesSuccess, arrDevicesFailed, args.DoDownloadAndAutoUpdate, fDowndate);

      m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, oCurrentStackFrame.GetMethod().Name);
    }

    /// <summary>
    /// Writes SRec binary data in multi datagram if block size is > 0.
    /// </summary>
    /// <param name="_devMgmnt">The <see cref="IDeviceManagement"/> of the device.</param>
    /// <param name="_resAddrSpc">The <see cref="ResourceAddressSpace"/> of the to write data.</param>
    /// <param name="_dwAddr">The address to write to.</param>
    /// <param name="_baDataWrite">The data to write.</param>
    /// <param name="_baDataMask">The mask data belong to data to write.</param>
    /// <param name="_eWriteOptionsActive">The active <see cref="WriteOptions"/> for to write.</param>
    /// <param name="_nBlockSize">The block size for split data.</param>
    /// <param name="_nDelay">The selected countdown timer value in milliseconds for to wait between splitted data.</param>
    /// <param name="_nProgressStart">The progress value for to start further processing.</param>
    /// <param name="_nProgressRange">The progress range, which has to be added to <paramref name="_nProgressStart"/>.</param>
    /// <param name="_nBytesWrittenDev">The bytes written for current device.</param>
    /// <param name="_nBytesWrittenGesamt">The bytes written fro total.</param>
    /// <param name="_pi">The <see cref="CSProgressInfoDuo"/> containing info about the current device and total.</param>
    /// <param name="_worker">The <see cref="BackgroundWorker"/> invoking this function.</param>
    /// <param name="_e">The <see cref="DoWorkEventArgs"/> containing information about the worker event ( i.e. result of the work).</param>
    /// <returns>True if writing was successful, otherwise false.</returns>
    private bool WriteMemorySplitted(IDeviceManagement _devMgmnt, ResourceAddressSpace _resAddrSpc, uint _dwAddr, byte[] _baDataWrite, byte[] _baDataMask, WriteOptions _eWriteOptionsActive,
                                      uint _nBlockSize, uint _nDelay, uint _nProgressStart, uint _nProgressRange, 
                                      ref uint _nBytesWrittenDev, ref uint _nBytesWrittenGesamt, CSProgressInfoDuo _pi, BackgroundWorker _worker, ref DoWorkEventArgs _e)
    {
      // The stack frame only supplies the method name for the start and end debug lines.
      StackFrame oCurrentStackFrame = new StackFrame();
      m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, oCurrentStackFrame.GetMethod().Name);
      ShowDebugMsg("Function '{0}.{1}(...)' Start", GetType().Name, oCurrentStackFrame.GetMethod().Name);

      bool fWriteMemorySplitSuccess = true;

      byte[] baDataBlockWrite, baDataBlockMask;

      uint dwAddrStart = _dwAddr;
      uint dwBlockSize = 0;
      uint dwNumberOfWrites = 0;
      uint dwNumberOfBytesLeft = 0;

      string sMessage;
      // The tolerant setting is read on each call, so a change takes effect from the next block
      // onward.
      bool fTolerantDeviceDownload = m_etsInfo.ConfigParameters.TolerantDeviceDownload.Value;
      if (fTolerantDeviceDownload == true)
      {
        sMessage = "Tolerant device download is active";
        m_log.Info(sMessage);
        ShowDebugMsg(sMessage);
      }
      else
      {
        sMessage = "Tolerant device download is NOT active";
        m_log.Info(sMessage);
        ShowDebugMsg(sMessage);
      }

      uint dwDataSize = (uint)_baDataWrite.Length;

      // Splitten
      if (_nBlockSize == 0)
      {
        dwBlockSize = dwDataSize;
      }
      else
      {
        // For example, 100 bytes with a chunk size of 12 give 8 full writes and a remainder of 4.
        // An empty block makes dwBlockSize 0, and the integer division that follows then throws
        // DivideByZeroException.
        dwBlockSize = Math.Min(_nBlockSize, dwDataSize);
      }

      // Die komplette Anzahl der benötigten Teilschritte
      dwNumberOfWrites = Convert.ToUInt32(dwDataSize / dwBlockSize);

      // Rest der Daten, welcher auch noch geschrieben werden muss
      dwNumberOfBytesLeft = dwDataSize - dwNumberOfWrites * dwBlockSize;

      ulong dwProgressCurr = 0;
      ulong dwProgressLast = 0;
      uint dwBytesSent = 0;

      // The same two arrays are refilled for every full chunk, so each WriteMemory call in the
      // loop gets the same array instances.
      baDataBlockWrite = new byte[(int)dwBlockSize];
      baDataBlockMask = new byte[(int)dwBlockSize];

      for (uint i = 0; i < dwNumberOfWrites; i++)
      {
        // Cancellation is checked before each chunk, so at most one chunk is written after the
        // request.
        if (!_worker.CancellationPending)
        {
          // Chunk i starts at i times the chunk size, both in the device address and in the source
          // arrays.
          dwAddrStart = _dwAddr + i * dwBlockSize;
          Array.ConstrainedCopy(_baDataWrite, (int)(i * dwBlockSize), baDataBlockWrite, 0, (int)dwBlockSize);
          Array.ConstrainedCopy(_baDataMask, (int)(i * dwBlockSize), baDataBlockMask, 0, (int)dwBlockSize);

          if (fTolerantDeviceDownload == false)
          {
            _devMgmnt.WriteMemory(_resAddrSpc, dwAddrStart, baDataBlockWrite, baDataBlockMask, _eWriteOptionsActive);
          }
          else
          {
            WriteMemoryMonitored(_devMgmnt, _resAddrSpc, dwAddrStart, baDataBlockWrite, baDataBlockMask, _eWriteOptionsActive);
          }

          // The ref counters are shared with OnDoWork, so bytes sent before a cancellation stay
          // counted in the progress display.
          dwBytesSent += dwBlockSize;
          _nBytesWrittenDev += dwBlockSize;
          _nBytesWrittenGesamt += dwBlockSize;

          // Progressbar
          if (_worker != null)
          {
            // The progress value is the block's start plus its share of the range. With start 25,
            // range 50 and 48 of 100 bytes sent, it is 25 + round(24) = 49.
            dwProgressCurr = _nProgressStart + (ulong)Math.Round((double)dwBytesSent / _baDataWrite.Length * _nProgressRange);
            _pi.InfoDevice.CalculateState(_nBytesWrittenDev);
            _pi.InfoTotal.CalculateState(_nBytesWrittenGesamt);
            // Progress is only reported when the percentage rises and is above 4. Chunks that
            // don't move the bar cause no event.
            if ((dwProgressCurr > dwProgressLast) && (dwProgressCurr > 4))
            {
              _worker.ReportProgress((int)dwProgressCurr, new DLProgressEventArgs(_pi));
              dwProgressLast = dwProgressCurr;
            }
          }
        }
        else
        {
          // report and log
          sMessage = sLOG_MESSAGE_WRITE_MEMORY_CANCELED_BY_USER;
          m_log.Info(sMessage);
          ShowDebugMsg(sMessage);

          // The caller sees false and stops writing blocks. e.Cancel marks the whole run as
          // cancelled.
          _e.Cancel = true;
          fWriteMemorySplitSuccess = false;

          return fWriteMemorySplitSuccess;
        }

        // Delay für die Teilschritte
        if (_nDelay > 0)
        {
          // The delay follows each full chunk, including the last one. It does not follow the
          // remainder write.
          Thread.Sleep((int)_nDelay);
        }
      }

      // The remainder is written with new arrays of the exact size. Its progress is reported
      // without the increase check used in the loop.
      if (dwNumberOfBytesLeft > 0)
      {
        baDataBlockWrite = new byte[(int)dwNumberOfBytesLeft];
        baDataBlockMask = new byte[(int)dwNumberOfBytesLeft];
        dwAddrStart = _dwAddr + dwNumberOfWrites * dwBlockSize;

        Array.ConstrainedCopy(_baDataWrite, (int)(dwNumberOfWrites * dwBlockSize), baDataBlockWrite, 0, (int)dwNumberOfBytesLeft);
        Array.ConstrainedCopy(_baDataMask, (int)(dwNumberOfWrites * dwBlockSize), baDataBlockMask, 0, (int)dwNumberOfBytesLeft);

        if (fTolerantDeviceDownload == false)
        {
          _devMgmnt.WriteMemory(_resAddrSpc, dwAddrStart, baDataBlockWrite, baDataBlockMask, _eWriteOptionsActive);
        }
        else
        {
          WriteMemoryMonitored(_devMgmnt, _resAddrSpc, dwAddrStart, baDataBlockWrite, baDataBlockMask, _eWriteOptionsActive);
        }

        dwBytesSent += dwNumberOfBytesLeft;
        _nBytesWrittenDev += dwNumberOfBytesLeft;
        _nBytesWrittenGesamt += dwNumberOfBytesLeft;

        dwProgressCurr = _nProgressStart + (ulong)Math.Round((double)dwBytesSent / _baDataWrite.Length * _nProgressRange);
        _pi.InfoDevice.CalculateState(_nBytesWrittenDev);
        _pi.InfoTotal.CalculateState(_nBytesWrittenGesamt);
        _worker.ReportProgress((int)dwProgressCurr, new DLProgressEventArgs(_pi));
      }

      m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, oCurrentStackFrame.GetMethod().Name);
      return fWriteMemorySplitSuccess;
    }

    /// <summary>
    /// Writes memory monitored, means if not write is successful after the specified number of max. write retrys, 
    /// the memory write block size will be adapted.
    /// </summary>
    /// <param name="_devMgmnt">The device management object.</param>
    /// <param name="_resAddrSpc">The <see cref="ResourceAddressSpace"/> for memory write.</param>
    /// <param name="_dwAktAddr">The address to write data.</param>
    /// <param name="_baDataBlockWrite">The block of data to write.</param>
    /// <param name="_baDataBlockMask">The data mask of the block.</param>
    /// <param name="_eWriteOptionsActive">The <see cref="WriteOptions"/> to use.</param>
    private void WriteMemoryMonitored(IDeviceManagement _devMgmnt, ResourceAddressSpace _resAddrSpc, uint _dwAktAddr, byte[] _baDataBlockWrite, byte[] _baDataBlockMask, WriteOptions _eWriteOptionsActive)
    {
      // Allows up to nMaxWriteRetrys + 1 attempts in total: the first write plus one retry per
      // allowed failure.
      int nMaxWriteRetrys = CSDLConst.nMAX_TRYS_WRITING;
      // Saved so the length can be restored if all retries fail.
      int nBackupOfCurrentApduLength = _devMgmnt.MaxUsedApduLength;

      bool fContinue = false;
      int nWriteRetryCount = 0;

      while ((fContinue == false) && (nWriteRetryCount <= nMaxWriteRetrys))
      {
        try
        {
          _devMgmnt.WriteMemory(_resAddrSpc, _dwAktAddr, _baDataBlockWrite, _baDataBlockMask, _eWriteOptionsActive);
          fContinue = true;
        }
        catch (Exception ex)
        {
          nWriteRetryCount++;

          if (nWriteRetryCount <= nMaxWriteRetrys)
          {
            int nMaxUsableApduLength;
            // Halves the APDU length, rounding up, but never goes below
            // CSDLConst.nMIN_APDU_LENGTH. For example 55 becomes 28, then 14. A reduced length
            // stays set on the connection after a later success, so the following chunks use it
            // too.
            nMaxUsableApduLength = (int)Math.Max(Math.Ceiling(_devMgmnt.MaxUsedApduLength / 2d), CSDLConst.nMIN_APDU_LENGTH);
            _devMgmnt.MaxUsedApduLength = nMaxUsableApduLength;
            string sMessage = string.Format("Download - WriteMemory failed. Retry: {0}, Exception: {1}", nWriteRetryCount, ex.Message);
            m_log.Report(sMessage);
            ShowDebugMsg(sMessage);
          }
          else
          {
            // reset max usable apdu length
            _devMgmnt.MaxUsedApduLength = nBackupOfCurrentApduLength;

            // rethrow exception
            string sMessage = string.Format("Download - All MemoryWrite retrys failed. Rethrow Exception '{0}'", ex.Message);
            m_log.Report(sMessage);
            ShowDebugMsg(sMessage);

            // The bare throw keeps the original stack trace. OnDoWork's inner catch then marks the
            // device as failed.
            throw;
          }
        }
      }
    }

    private void HandleTransmissionSpeed(int _nNumberOfTransmittedBytes, double _dDurationInSeconds, bool _fIsDelayed, bool _fCancellationPending, bool _fError, ref double _dLastTransmissionSpeed)
    {
      // A new speed is only taken from a run that moved bytes over a positive duration, with no
      // cancellation and no device error. Otherwise the old value stays.
      if ((_nNumberOfTransmittedBytes > 0) &&
          (_dDurationInSeconds > 0) &&
          (!_fCancellationPending) &&
          (!_fError))
      {
        // Writes the new speed into the caller's variable, which is the worker's field.
        _dLastTransmissionSpeed = CalcAndPersistLastTransmissionSpeed(_nNumberOfTransmittedBytes, _dDurationInSeconds, _fIsDelayed);
      }
    }

    private double CalcAndPersistLastTransmissionSpeed(int _nNumberOfTransmittedBytes, double _dDurationInSeconds, bool _fIsDelayed = false)
    {
      double dTransmissionSpeed = CalcTransmissionSpeed(_nNumberOfTransmittedBytes, _dDurationInSeconds, _fIsDelayed);
      ShowDebugMsg("Übertragungsgeschwindigkeit wurde berechnet!");

      var sMessageTransmittedDataCountPerTime = string.Format("{0}: {1} Bytes mit {2:F2} Bytes/s übertragen", "Gesamt", _nNumberOfTransmittedBytes, dTransmissionSpeed);
      ShowDebugMsg(sMessageTransmittedDataCountPerTime);

      // Writes the speed into the project config, so it is also the value the next worker reads in
      // its constructor.
      m_projectConfigParameters.KnxTransmissionSpeed.Value = dTransmissionSpeed;
      ShowDebugMsg("Übertragungsgeschwindigkeit wurde persistiert!");

      return dTransmissionSpeed;
    }

    private double CalcTransmissionSpeed(int _nNumberOfTransmittedBytes, double _dDurationInSeconds, bool _fIsDelayed = false)
    {
      // For example, 12000 bytes in 60 seconds give 200 bytes/s. For a delayed download this is
      // then multiplied by CSDLConst.dLOW_PRIO_FACTOR.
      double dTransmissionSpeed = _nNumberOfTransmittedBytes / _dDurationInSeconds;

      if (_fIsDelayed)
      {
        dTransmissionSpeed = dTransmissionSpeed * CSDLConst.dLOW_PRIO_FACTOR;
        ShowDebugMsg("Übertragungsgeschwindigkeit wurde korrigiert! (Download war gebremst)");
      }

      return dTransmissionSpeed;
    }

    /// <summary>
    /// Sends UNLOAD, START_LOADING and the allocation control in that order. Each step requires the
    /// state the previous one should produce, so a step only runs if the earlier one answered as
    /// expected. The last state read is returned, and any mismatch is logged.
    /// </summary>
    private byte AllocateMemory(IDeviceManagement _devMgmnt, byte _bObjectIndex, uint _dwRequestedMemorySize)
    {
      ShowDebugMsg("Speicher allokieren...");

      bool fError = true;

      // Each write returns the device's load state after the event, and that state decides whether
      // the next event is sent.
      byte bActualLoadStateControlValue = WritePropertyLoadStateControl(_devMgmnt, _bObjectIndex, bLOAD_EVENT_UNLOAD);

      if (bActualLoadStateControlValue == (byte)EnumbLoadState.Unloaded)
      {
        bActualLoadStateControlValue = WritePropertyLoadStateControl(_devMgmnt, _bObjectIndex, bLOAD_EVENT_START_LOADING);

        if (bActualLoadStateControlValue == (byte)EnumbLoadState.Loading)
        {
          // BitConverter gives the size as 4 bytes in host order, and CSHelper.Swap processes them
          // before they are sent as additional data.
          byte[] bADataAdditional = BitConverter.GetBytes(_dwRequestedMemorySize);
          bADataAdditional = CSHelper.Swap(bADataAdditional);

          bActualLoadStateControlValue = WritePropertyLoadStateControl(_devMgmnt, _bObjectIndex, bLOAD_EVENT_ADDITIONAL_LOAD_CONTROLS, bADDITIONAL_LOAD_CONTROL_ALLOCATION, bADataAdditional);

          // The allocation counts as successful when the device is still Loading after the
          // control.
          if (bActualLoadStateControlValue == (byte)EnumbLoadState.Loading)
          {
            fError = false;
            ShowDebugMsg("...Allokieren erfolgreich!");
          }
        }
      }

      if (fError)
      {
        string sMessage = string.Format("Error while allocating memory! Object-Idx: {0}, Requested memory size: {1}, Load-State: {2}", _bObjectIndex, _dwRequestedMemorySize, bActualLoadStateControlValue);
        m_log.Error(sMessage);
        ShowDebugMsg(sMessage);
        ShowDebugMsg("...Allokieren fehlgeschlagen!");
      }

      return bActualLoadStateControlValue;
    }

    private byte ReadPropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      // Forwards to m_download. It is used in OnDoWork's polling loop after LOAD_COMPLETED.
      return m_download.ReadPropertyLoadStateControl(_devMgmnt, _bObjectIndex);
    }

    private byte WritePropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bLoadEvent, byte _bAdditionalSegmentType = 0, byte[] _baAdditionalData = null)
    {
      // Plain load events use the defaults, segment type 0 and no additional data. Only the
      // allocation control passes both.
      return m_download.WritePropertyLoadStateControl(_devMgmnt, _bObjectIndex, _bLoadEvent, _bAdditionalSegmentType, _baAdditionalData);
    }

    #endregion method (OnDoWork)

    #region interface implementation - ICanShowDebugMsg
    /// <summary>
    /// Shows the debug message if allowed by config.
    /// </summary>
    /// <param name="_sFormat">The message format to display.</param>
    /// <param name="_obj">A list of format item values.</param>
    public void ShowDebugMsg(string _sFormat, params object[] _obj)
    {
      // All debug output of this worker, including the container's events, goes through
      // m_download.
      m_download.ShowDebugMsg(_sFormat, _obj);
    }

    /// <summary>
    /// Shows the title and the szData if allowed by ShowDebugMsgData.
    /// </summary>
    /// <param name="_sTitle">Title is the title of the byte data to show. (i.e. test: data:)</param>
    /// <param name="_baData">One-dimensional array of 8-bit unsigned integers.</param>
    public void ShowDebugMsgData(string _sTitle, byte[] _baData)
    {
      // Passes the title and raw bytes through. OnDoWork uses it for the table reference property.
      m_download.ShowDebugMsgData(_sTitle, _baData);
    }

    /// <summary>
    /// Shows the debug message output for the given usage type if allowed by configuration.
    /// </summary>
    /// <param name="_sFormat">The message format to display.</param>
    /// <param name="_eUsage">The <see cref="EnumUpdateFileUsage"/> for generate the usage type for write to debug messages.</param>
    public void ShowDebugMsgUpdateFileUsage(string _sFormat, EnumUpdateFileUsage _eUsage)
    {
      // Formats the update file usage through m_download's own mapping of the enum value.
      m_download.ShowDebugMsgUpdateFileUsage(_sFormat, _eUsage);
    }
    #endregion interface implementation - ICanShowDebugMsg
  }
}
