/*
 * Checks a list of devices on a background worker. For each device it opens a device-management
 * session, sets the APDU length, checks the device properties and, on success, refreshes the
 * device's object info. DoCheckDevices packs the device manager, the devices, the hardware-type
 * flag and a pass-through object into an args object and starts the worker. OnDoWork then loops
 * over the devices, reports progress twice per device and gathers failed devices keyed by device
 * id. The constructor registers OnDoWork as the work handler and Dispose removes it, and all debug
 * output is forwarded to the download component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Linq;
using System.Windows;

using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
  public class CSCheckDevicesWorker : BackgroundWorkerBase, ICheckDevicesWorker
  {
    #region member Konstanten

    /// <summary>
    /// Logged and shown when the loop sees a pending cancellation before starting the next device.
    /// </summary>
    private const string sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER = "Check devices for updates was canceled by user";
    #endregion

    #region member Variablen

    private ILogger m_log = null;
    private readonly IEtsInfo m_etsInfo;
    private readonly IProject m_project;

    private IDownload m_download = null;
    private IDeviceManager m_deviceManager;
    #endregion

    #region Constructor
    public CSCheckDevicesWorker( ILogger _log
                               , IEtsInfo _etsInfo
                               , IProject _project
                               , IDownload _download
                               , IDeviceManager _deviceManager
                              )
    {
      // setup
      m_log = _log;
      m_etsInfo = _etsInfo;
      m_project = _project;
      m_download = _download;
      m_deviceManager = _deviceManager;

      InitWorker();
    } // Constructor

    /// <summary>
    /// Dispose
    /// </summary>
    protected override void Dispose(bool _fDisposing)
    {
      if (Disposed) return;

      if (_fDisposing)
      {
        // Runs only on explicit disposal. A new delegate to the same instance method compares
        // equal to the one built in InitWorker.
        UnregisterEventHandlerDoWork(new System.ComponentModel.DoWorkEventHandler(OnDoWork));
      }

      base.Dispose(_fDisposing);
    } // Dispose
    #endregion

    #region member:Worker
    /// <summary>
    /// Init
    /// </summary>
    private void InitWorker()
    {
      RegisterEventHandlerDoWork(new System.ComponentModel.DoWorkEventHandler(OnDoWork));
    } // InitWorker

    public void DoCheckDevices( List<ICSDevice> _liDevices
                              , bool _fVerifyHardwareType
                              , object _objPassThrough
                              )
    {
      // OnDoWork casts e.Argument to exactly this type, so it must be the object passed on.
      CSCheckDevicesWorkerArgs args = new CSCheckDevicesWorkerArgs(m_deviceManager, _liDevices, _fVerifyHardwareType, _objPassThrough);
      RunWorkerAsyncOrDoCancelAndRunWorkerAsyncIfBusy(args);
    }

    void OnDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

      var backgroundWorker = sender as System.ComponentModel.BackgroundWorker;
      // With the as-cast, an argument of any other type yields null, and the next line then
      // throws.
      CSCheckDevicesWorkerArgs myArgs = e.Argument as CSCheckDevicesWorkerArgs;

      var devMgr = myArgs.DeviceManager;
      var devices = myArgs.Devices;
      var verifyHardwareType = myArgs.VerifyHardwareType;


      // Keyed by device id, so two failed devices with the same id make errors.Add throw.
      var errors = new Dictionary<string, ICSDevice>();
      var iIndex = 0;
      var iPercent = 0;

      CheckDevicesProgressEventArgs progressArgs = null;

      // Loop for all devices
      foreach (ICSDevice csDevice in devices)
      {
        // if the user wait until canceled but not closed before
        // (e.g. in first run, check updates wizard)
        // then it is time now
        if (backgroundWorker.CancellationPending)
        {
          var sMsg = sLOG_MESSAGE_DO_WORK_CANCELED_BY_USER;
          m_log.Info(sMsg);
          ShowDebugMsg(sMsg);
          // After the break, e.Result is still set below, so a cancelled run also reports the
          // errors gathered so far.
          e.Cancel = true;
          break;
        }

        csDevice.SetDeviceState(EnumDeviceState.dsInProgress);
        // The first report uses percent -1 and the index before the increment, marking the device
        // as started rather than finished.
        progressArgs = new CheckDevicesProgressEventArgs(devices.Count, iIndex, new CSDevice(csDevice), ref errors);
        backgroundWorker.ReportProgress(-1, progressArgs);

        // A failed check marks the device as in error and records it. The index advances either
        // way.
        if (!DoCheckDevice(csDevice, verifyHardwareType))
        {
          csDevice.SetDeviceState(EnumDeviceState.dsError);
          errors.Add(csDevice.Device.Id, csDevice);
        }
        iIndex++;

        // Runs for failed devices too, after their error state has been set.
        devMgr.CheckAndUpdateDeviceState(csDevice, false, null);
        
        // report progress
        iPercent = Convert.ToInt32((double) iIndex / devices.Count * 100);
        progressArgs = new CheckDevicesProgressEventArgs(devices.Count, iIndex, new CSDevice(csDevice), ref errors);
        backgroundWorker.ReportProgress(iPercent, progressArgs);
      }
      e.Result = new CSCheckDevicesWorkerResult(errors, myArgs.ObjectPassThrough);


      m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
    } // OnDoWork

    public bool DoCheckDevice( ICSDevice _csDevice
                             , bool _fVerifyHardwareType
                             )
    {
      bool fRet = true;
      // A null device fails without any log entry.
      if (_csDevice == null) return false;

      // Interface objects are cleared before any check, so a device that fails keeps none from an
      // earlier run.
      _csDevice.Info.ClearInterfaceObjects();

      var dev = _csDevice.Device;
      string sDevName = _csDevice.CreateName();
      m_log.Report("Check device start - device {0}", sDevName);

      // A device without an individual address fails at once, with no connection attempt.
      if (dev.IndividualAddress != null)
      {
        // This outer try catches failures from creating the device management, from Disconnect in
        // the finally block and from disposal.
        try
        {
          using (var devmgmt = m_project.Root.CreateDeviceManagement(dev, false))
          {
            try
            {
              ShowDebugMsg("Starte Kommunikation");
              ShowDebugMsg("Verbinde");
              devmgmt.Connect();
              ShowDebugMsg("MaxUsedApduLength for {0}: {1}",  sDevName, devmgmt.MaxUsedApduLength);

              string sErrorMessage = string.Empty;
              var apdulength = m_deviceManager.DetermineMaxUsableApduLengthToDevice(dev);
              // A failure here is only logged. The check still goes on with the device's current
              // APDU settings.
              if (!m_download.SetMaxUsableApduLengthToDevice(devmgmt, apdulength, ref sErrorMessage))
              {
                var sMsg = string.Format("Error while setting MaxUsedApduLength to {0}: {1}", apdulength, sErrorMessage);
                m_log.Error(sMsg);
                ShowDebugMsg(sMsg);
                sMsg = string.Format("Setting MaxUsedApduLength to MaxApduLength ({0})", devmgmt.MaxApduLength);
                m_log.Error(sMsg);
                ShowDebugMsg(sMsg);
              }

              m_log.Report("MaxApduLength for {0}: {1}",  sDevName, devmgmt.MaxApduLength);
              m_log.Report("MaxUsedApduLength for {0}: {1}",  sDevName, devmgmt.MaxUsedApduLength);
              ShowDebugMsg("MaxApduLength for {0}: {1}", sDevName, devmgmt.MaxApduLength);
              ShowDebugMsg("MaxUsedApduLength for {0}: {1}", sDevName, devmgmt.MaxUsedApduLength);

              // This result alone decides the return value when no exception occurs. A false
              // result writes no finish report.
              fRet = m_download.CheckDeviceProperties(dev, devmgmt, _fVerifyHardwareType);
              if( fRet )
              {
                ShowDebugMsg("Passendes Gerät");
                m_download.UpdateObjectInfoOfDevice( _csDevice, devmgmt );
                m_log.Report("Check device finish - device {0} - success", sDevName);
              }
            }
            catch (Exception e)
            {
              m_log.Report("Check device finish - device {0} - error - {1}", sDevName, e.Message);
              var fcMethodName = new StackFrame().GetMethod().Name;
              ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", fcMethodName, e.Message);
              // Any exception while connecting, setting the APDU length or checking counts as a
              // failed device instead of aborting the whole run.
              fRet = false;
            }
            finally
            {
              if (devmgmt != null)
              {
                // Disconnect runs even after an exception, before the using block disposes the
                // session.
                devmgmt.Disconnect();
                ShowDebugMsg(CSDLConst.sDEV_MGMNT_DISCONNECT);
              }
            }
          }
        }
        catch (Exception e)
        {
          m_log.Report("Check device finish - device {0} - error devicemanagement - {1}", sDevName, e.Message);
          ShowDebugMsg("Exception ist in {0} aufgetreten: {1}", "IDeviceManagement",  e.Message);
          // Errors at this level are also turned into a false result, so OnDoWork's loop continues
          // with the next device.
          fRet = false;
        }
      }
      else
      {
        m_log.Report("Check device finish - device {0} - error - {1}", sDevName, "No individual address assigned");
        fRet = false;
      }
      return fRet;
    } // DoCheckDevice

    public void ShowDebugMsg( string _sFormat
                            , params object[] _obj
                            )
    {
      // Debug output goes through the download component, so its settings decide whether and where
      // messages appear.
      m_download.ShowDebugMsg(_sFormat, _obj);
    }
    #endregion
  } // class CSCheckDevicesWorker
} // namespace
