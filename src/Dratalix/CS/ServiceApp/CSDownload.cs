/*
 * Coordinates the work done against a single bus device. It creates eight worker objects and hands
 * each of them this instance, or at least the logger. It also provides the shared device
 * operations. These connect to a device, compare its mask version, manufacturer id, hardware type
 * and application identity with the project database, read its interface objects, and trigger an
 * update or a factory reset through the update-control property. Firmware selection is a chain:
 * the update data manager supplies an application entry and optionally an updater entry, and each
 * entry becomes S-record data in the download worker's container. Debug events from the wait and
 * S-record workers are re-raised as this object's own event.
 */
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dratalix.CS.ServiceApp
{
    using System.Linq;

    /// <summary>
    /// Acts as the IDownload hub. The workers get this instance in their constructors. The S-record
    /// members further down only forward to the download worker, which holds the queued data.
    /// </summary>
    public class CSDownload : Dratalix.CS.Base.Pattern.DisposableBase, IDownload
    #region IDownload Members

    {
        /// <summary>
        /// Raised only through FireDebugMessageEvent, with this object as sender. Handlers
        /// therefore receive the messages relayed from the wait and S-record workers under one
        /// source.
        /// </summary>
        public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
        /// <summary>
        /// Formats a 16-bit value as four uppercase hex digits. For example, 258 becomes "0x0102".
        /// It is used for manufacturer ids, schema versions and firmware versions.
        /// </summary>
        private const string sFORMAT_2_OCTET_HEX = "0x{0:X4}";
        private const string sFORMAT_BYTE_ENUM_VALUE = "{0} ({1})";
        private const string sFORMAT_ENUM_VALUE = "{0} ({1})";

        #endregion

        #region Members

        /// <summary>
        /// Logger shared with every worker. The same instance is passed to all eight constructors
        /// below.
        /// </summary>
        private ILogger m_log;
        private readonly IEtsInfo m_etsInfo;
        private readonly IProject m_project;
        private readonly IDeviceManager m_deviceManager;
        private ICheckDevicesWorker m_checkDevicesWorker;
        private IDownloadWorker m_downloadWorker;
        private IUpdateFirmwareWorker m_updateFirmwareWorker;
        private IFactoryResetWorker m_factoryResetWorker;
        private IRestartDevicesWorker m_restartDevicesWorker;
        private IUnloadDevicesWorker m_unloadDevicesWorker;
        private IWaitWorker m_waitWorker;
        private IDetermineSRecordDataForDownloadWorker m_determineSRecordDataForDownloadWorker;

        #endregion

        #region Constructor

        //---------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        //---------------------------------------------------------------------
        public CSDownload(ILogger _log, IEtsInfo _etsInfo, IProject _project, IProjectConfigParameters _projectConfigParameters, IDeviceManager _deviceManager, IUpdateDataManager _updateDataManager)
        {
            // The three fields stored here are readonly, so the project and device manager used by
            // later connections are fixed for the object's lifetime.
            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_deviceManager = _deviceManager;

            // Create workers
            m_checkDevicesWorker = new CSCheckDevicesWorker(_log, _etsInfo, _project, this, _deviceManager);
            // The download worker gets the project config parameters as well. Its object is cast
            // to ISRecordDataContainerMinimal later, so it must implement that interface for
            // S-record determination to work.
            m_downloadWorker = new CSDownloadWorker(_log, _etsInfo, _project, _projectConfigParameters, this, _deviceManager);
            m_updateFirmwareWorker = new CSUpdateFirmwareWorker(_log, _etsInfo, _project, this, _updateDataManager);
            m_factoryResetWorker = new CSFactoryResetWorker(_log, _etsInfo, _project, this);
            m_restartDevicesWorker = new CSRestartDevicesWorker(_log, _etsInfo, _project, this);
            m_unloadDevicesWorker = new CSUnloadDevicesWorker(_log, _etsInfo, _project, this);
            m_waitWorker = new CSWaitWorker(_log);
            // Only the wait and S-record workers are subscribed here. The other six workers are
            // not wired to OnDebugMessageEvent in this class, and DisposeWorker unsubscribes just
            // these two.
            m_waitWorker.DebugMessageEvent += new EventHandler<DebugMessageEventArgs>(OnDebugMessageEvent);
            m_determineSRecordDataForDownloadWorker = new CSDetermineSRecordDataForDownloadWorker(_log, this);
            m_determineSRecordDataForDownloadWorker.DebugMessageEvent += new EventHandler<DebugMessageEventArgs>(OnDebugMessageEvent);
        }

        #endregion

        #region Destructor

        //---------------------------------------------------------------------
        /// <summary>
        /// Dispose
        /// </summary>
        //---------------------------------------------------------------------
        protected override void Dispose(bool _fDisposing)
        {
            // Makes a second Dispose call a no-op, so the workers are never disposed twice.
            if (Disposed)
                return;

            if (_fDisposing)
            {
                // Managed workers are released only on an explicit dispose. A finalizer-driven
                // call with false skips them and goes straight to the base class.
                DisposeWorker();
            }

            // Called last so the base class marks the object disposed only after the workers are
            // gone.
            base.Dispose(_fDisposing);
        }

        #endregion

        #region Private methods

        //---------------------------------------------------------------------
        /// <summary>
        /// DisposeWorker
        /// </summary>
        //---------------------------------------------------------------------
        private void DisposeWorker()
        {
            // Each worker is null-checked and then set to null after disposal. Repeated calls
            // therefore skip workers that are already released.
            if (m_checkDevicesWorker != null)
            {
                m_checkDevicesWorker.Dispose();
                m_checkDevicesWorker = null;
            }

            if (m_downloadWorker != null)
            {
                m_downloadWorker.Dispose();
                m_downloadWorker = null;
            }

            if (m_updateFirmwareWorker != null)
            {
                m_updateFirmwareWorker.Dispose();
                m_updateFirmwareWorker = null;
            }

            if (m_factoryResetWorker != null)
            {
                m_factoryResetWorker.Dispose();
                m_factoryResetWorker = null;
            }

            if (m_restartDevicesWorker != null)
            {
                m_restartDevicesWorker.Dispose();
                m_restartDevicesWorker = null;
            }

            if (m_unloadDevicesWorker != null)
            {
                m_unloadDevicesWorker.Dispose();
                m_unloadDevicesWorker = null;
            }

            if (m_waitWorker != null)
            {
                // The handler is detached before Dispose so the worker can no longer call back
                // into this object. A new delegate over the same method compares equal, so the -=
                // removes the subscription added in the constructor.
                m_waitWorker.DebugMessageEvent -= new EventHandler<DebugMessageEventArgs>(OnDebugMessageEvent);
                m_waitWorker.Dispose();
                m_waitWorker = null;
            }

            if (m_determineSRecordDataForDownloadWorker != null)
            {
                m_determineSRecordDataForDownloadWorker.DebugMessageEvent -= new EventHandler<DebugMessageEventArgs>(OnDebugMessageEvent);
                m_determineSRecordDataForDownloadWorker.Dispose();
                m_determineSRecordDataForDownloadWorker = null;
            }
        }

        #endregion

        #region Properties

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckDevicesWorker
        /// </summary>
        //---------------------------------------------------------------------
        public ICheckDevicesWorker CheckDevicesWorker { get { return m_checkDevicesWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// DownloadWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IDownloadWorker DownloadWorker { get { return m_downloadWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateFirmwareWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IUpdateFirmwareWorker UpdateFirmwareWorker { get { return m_updateFirmwareWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// FactoryResetWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IFactoryResetWorker FactoryResetWorker { get { return m_factoryResetWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// RestartDevicesWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IRestartDevicesWorker RestartDevicesWorker { get { return m_restartDevicesWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// UnloadDevicesWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IUnloadDevicesWorker UnloadDevicesWorker { get { return m_unloadDevicesWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// WaitWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IWaitWorker WaitWorker { get { return m_waitWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// DetermineSRecordDataForDownloadWorker
        /// </summary>
        //---------------------------------------------------------------------
        public IDetermineSRecordDataForDownloadWorker DetermineSRecordDataForDownloadWorker { get { return m_determineSRecordDataForDownloadWorker; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// IsWorkerBusy
        /// </summary>
        //---------------------------------------------------------------------
        public bool IsWorkerBusy
        {
            get
            {
                // Reports busy as soon as any one of the eight workers is busy. The || chain stops
                // at the first true, and returns false only when every worker is idle.
                return (m_checkDevicesWorker.IsBusy ||
                        m_downloadWorker.IsBusy ||
                        m_updateFirmwareWorker.IsBusy ||
                        m_factoryResetWorker.IsBusy ||
                        m_restartDevicesWorker.IsBusy ||
                        m_unloadDevicesWorker.IsBusy ||
                        m_waitWorker.IsBusy ||
                        m_determineSRecordDataForDownloadWorker.IsBusy);
            }
        }

        #endregion

        #region Public methods

        //---------------------------------------------------------------------
        /// <summary>
        /// DoCancelWorker
        /// </summary>
        //---------------------------------------------------------------------
        public void DoCancelWorker()
        {
            // Requests cancellation on all eight workers unconditionally, in construction order.
            // Workers that are idle are asked as well.
            m_checkDevicesWorker.DoCancel();
            m_downloadWorker.DoCancel();
            m_updateFirmwareWorker.DoCancel();
            m_factoryResetWorker.DoCancel();
            m_restartDevicesWorker.DoCancel();
            m_unloadDevicesWorker.DoCancel();
            m_waitWorker.DoCancel();
            m_determineSRecordDataForDownloadWorker.DoCancel();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoCancelWorkerIfIsBusy
        /// </summary>
        //---------------------------------------------------------------------
        public void DoCancelWorkerIfIsBusy()
        {
            // Skips the eight DoCancel calls when nothing is running.
            if (IsWorkerBusy)
            {
                DoCancelWorker();
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// CheckDeviceReachability
        /// </summary>
        //---------------------------------------------------------------------
        public bool CheckDeviceReachability(IDevice _device)
        {
            // Stays false unless Connect returns without throwing. A failed connect therefore
            // reads as unreachable instead of raising an exception to the caller.
            bool fReachable = false;
            string sDeviceName = CSDevice.CreateNameFromDevice(_device);

            // Only the connect attempt is inside try. An exception from CreateDeviceManagement
            // itself propagates to the caller instead of yielding false.
            using (IDeviceManagement devMgmnt = m_project.Root.CreateDeviceManagement(_device))
            {
                try
                {
                    ShowDebugMsg("Starte Kommunikation");
                    ShowDebugMsg("Verbinde");
                    // Reachability means only that Connect succeeded. No property is read from the
                    // device.
                    devMgmnt.Connect();

                    fReachable = true;
                }
                catch (Exception ex)
                {
                    m_log.Error("Check connection finish - device {0} - error -{1}", sDeviceName, ex.Message);

                    // new StackFrame() captures the current frame, so the name logged is
                    // CheckDeviceReachability itself.
                    string sMethodName = new StackFrame().GetMethod().Name;

                    string sDebugMsg = string.Format("Exception ist in {0} aufgetreten: {1}", sMethodName, ex.Message);
                    ShowDebugMsg(sDebugMsg);

                    fReachable = false;
                }
                finally
                {
                    // Disconnect runs even when Connect threw. The using block disposes the
                    // management object afterwards.
                    if (devMgmnt != null)
                    {
                        devMgmnt.Disconnect();
                        ShowDebugMsg(CSDLConst.sDEV_MGMNT_DISCONNECT);
                    }
                }
            }

            return fReachable;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// SetMaxUsableApduLengthToDevice
        /// </summary>
        //---------------------------------------------------------------------
        public bool SetMaxUsableApduLengthToDevice(IDeviceManagement _devMgmnt, int _nMaxUsableApduLengthApp, ref string _sError)
        {
            // Returns true when the requested length was accepted. Returns false when the setter
            // threw, in which case the device's MaxApduLength is applied instead.
            bool fOK = true;

            try
            {
                // Mind. Wert setzen
                _devMgmnt.MaxUsedApduLength = _nMaxUsableApduLengthApp;
            }
            catch (Exception ex)
            {
                // Max. mögl. Wert setzten
                _devMgmnt.MaxUsedApduLength = _devMgmnt.MaxApduLength;
                // The exception text is handed back through the ref parameter. If the fallback
                // assignment above throws, that exception escapes and _sError is left unchanged.
                _sError = ex.Message;
                fOK = false;
            }

            return fOK;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckDeviceProperties
        /// </summary>
        //---------------------------------------------------------------------
        public bool CheckDeviceProperties(IDevice _device, IDeviceManagement _devMgmnt)
        {
            // The two-argument form always enforces a hardware type match. Use the three-argument
            // overload with false to only log a mismatch.
            return CheckDeviceProperties(_device, _devMgmnt, _fVerifyHardwareType: true);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckDeviceProperties
        /// </summary>
        //---------------------------------------------------------------------
        public bool CheckDeviceProperties(IDevice _device, IDeviceManagement _devMgmnt, bool _fVerifyHardwareType)
        {
            // Despite the exception type, the message built here is passed as the parameter name.
            // The validator has already logged the null before this throw.
            if (!IsValidDevice(_device))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_device)));
            }
            if (!IsValidDeviceManagement(_devMgmnt))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_devMgmnt)));
            }

            // Logged at Warning level in both cases, purely for information. It does not affect
            // the result.
            LogDoesDeviceSupportExtendedMemoryServices(_device);

            string sDeviceName = CSDevice.CreateNameFromDevice(_device);

            // Calls the private overload, chosen by the string argument. That overload checks mask
            // version, then manufacturer id, then application info, and stops at the first
            // failure.
            bool fOK = CheckDeviceProperties(_device, _devMgmnt, sDeviceName);

            // The hardware type is read and compared even when the earlier checks failed.
            // CheckHardwareType logs its own mismatch in that case, and this result is then
            // ignored.
            bool fHWTypeOK = CheckHardwareType(_device, _devMgmnt);

            // Three cases follow. If the earlier checks pass, verification is on and the types
            // differ, the result becomes false with a report. If verification is off, the mismatch
            // is only reported as ignored. If the earlier checks fail, fOK is already false and
            // nothing more is reported.
            if (fOK && _fVerifyHardwareType)
            {
                if (!fHWTypeOK)
                {
                    fOK = false;

                    m_log.Report("Device property not valid - device {0} - {1}", sDeviceName, "Invalid hardware type");
                }
            }
            else if(fOK && (!_fVerifyHardwareType) && (!fHWTypeOK))
            {
                // With _fVerifyHardwareType false, a hardware type mismatch leaves fOK true. Only
                // this report records it.
                m_log.Report("Device property not valid - device {0} - {1}", sDeviceName, "Invalid hardware type ignored");
            }

            return fOK;
        }

        /// <returns>Returns whether the device properties are okay, but does not check the hardware type.</returns>
        private bool CheckDeviceProperties(IDevice _device, IDeviceManagement _devMgmnt, string _sDeviceName)
        {
            // Starts false and becomes true only in the final branch, after both the mask version
            // and the manufacturer id matched.
            bool fOK = false;

            // The order matters for the log. The manufacturer id is read from the device only if
            // the mask version matched, so at most one "not valid" report is written per call.
            if (!CheckMaskVersion(_device, _devMgmnt))
            {
                m_log.Report("Device property not valid - device {0} - {1}", _sDeviceName, "Invalid mask version");
            }
            else if (!CheckManufacturerId(_device, _devMgmnt))
            {
                m_log.Report("Device property not valid - device {0} - {1}", _sDeviceName, "Invalid manufacturer id");
            }
            else
            {
                // The bool result of CheckApplicationInfo is not consulted. An application
                // manufacturer, number or version mismatch produces warnings only, and fOK still
                // becomes true.
                CheckApplicationInfo(_device, _devMgmnt);
                fOK = true;
            }

            return fOK;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateObjectInfoOfDevice
        /// </summary>
        //---------------------------------------------------------------------
        public void UpdateObjectInfoOfDevice(ICSDevice _csDevice, IDeviceManagement _devMgmnt)
        {
            if (!IsValidCSDevice(_csDevice))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_csDevice)));
            }
            if (!IsValidDeviceManagement(_devMgmnt))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_devMgmnt)));
            }

            // Cleared first so repeated calls replace, rather than accumulate, the device's
            // interface object entries.
            _csDevice.Info.ClearInterfaceObjects();

            // Geräte-spezifische Informationen ermitteln
            AddDeviceObjectInfoToDevice(_csDevice, _devMgmnt);

            // Update-Informationen ermitteln
            AddUpdateObjectInfoToDevice(_csDevice, _devMgmnt);

        }

        //---------------------------------------------------------------------
        /// <summary>
        /// AddDeviceObjectInfoToDevice
        /// </summary>
        //---------------------------------------------------------------------
        private void AddDeviceObjectInfoToDevice(ICSDevice _csDevice, IDeviceManagement _devMgmnt)
        {
            IDevice device = _csDevice.Device;

            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Device               : {0} {1} {2}",
                          device.IndividualAddressString,
                          device.Description,
                          device.Name);
            ShowDebugMsg("-------------------------------------------------");
            ShowDebugMsg("Device object (idx)  : {0}",
                          ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);

            // All of the following reads address the device object at its fixed index. An
            // exception from any read leaves the device object unadded, but the interface list has
            // already been cleared.
            ushort wManufacturerId = CSPropertyAccess.ReadPropertyManufacturerId(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            // For example, a manufacturer id of 4660 is shown as "0x1234 (4660)" in the message
            // below.
            string sManufacturerId = string.Format(sFORMAT_2_OCTET_HEX, wManufacturerId);
            ShowDebugMsg("Manufacturer id      : {0} ({1})", sManufacturerId, wManufacturerId);

            byte[] baHardwareType = CSPropertyAccess.ReadPropertyHardwareType(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            string sHardwareType = CSHelper.ConvertByteArrayToString(baHardwareType);
            ShowDebugMsgData("Hardware type        : ", baHardwareType);

            byte[] baSerialNumber = CSPropertyAccess.ReadPropertySerialNumber(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            string sSerialNumber = CSHelper.ConvertByteArrayToString(baSerialNumber);
            ShowDebugMsgData("Serial number        : ", baSerialNumber);

            ushort wDeviceRunningFirmwareVersion = CSPropertyAccess.ReadPropertyVersion(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            string sDeviceRunningFirmwareVersion = string.Format(sFORMAT_2_OCTET_HEX, wDeviceRunningFirmwareVersion);
            ShowDebugMsg("Version              : {0} ({1})", sDeviceRunningFirmwareVersion, wDeviceRunningFirmwareVersion);

            byte[] baSWVersion = CSPropertyAccess.ReadPropertySwVersion(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            ShowDebugMsgData("SW-Version           : ", baSWVersion);

            ushort wSchemaVersion = CSPropertyAccess.ReadPropertySchemaVersion(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            string sSchemaVersion = string.Format(sFORMAT_2_OCTET_HEX, wSchemaVersion);
            ShowDebugMsg("Schema version       : {0} ({1})", sSchemaVersion, wSchemaVersion);

            byte[] baHardwareReference = CSPropertyAccess.ReadPropertyHardwareReference(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            ShowDebugMsgData("Hardware Reference   : ", baHardwareReference);

            // Bundles the raw values read above. HardwareVersion is derived by
            // CSInterfaceObjectDevice from these inputs, not read from the device.
            IInterfaceObjectDevice devInterfaceObject = new CSInterfaceObjectDevice(
                                                         wDeviceRunningFirmwareVersion, 
                                                         wManufacturerId, 
                                                         baHardwareType, 
                                                         baSerialNumber, 
                                                         baSWVersion, 
                                                         wSchemaVersion, 
                                                         baHardwareReference);

            ShowDebugMsg("Hardware Version     : {0}", devInterfaceObject.HardwareVersion);

            // Geräte-spezifische Eigenschaften werden dem Device-Objekt hinzugefügt
            _csDevice.Info.AddInterfaceObjectDevice(devInterfaceObject);

        }

        //---------------------------------------------------------------------
        /// <summary>
        /// AddUpdateObjectInfoToDevice
        /// </summary>
        //---------------------------------------------------------------------
        private void AddUpdateObjectInfoToDevice(ICSDevice _csDevice, IDeviceManagement _devMgmnt)
        {
            // The returned entries already carry an object index and usage. This loop fills in
            // name, load state and version from the device before storing each entry.
            List<IInterfaceObjectUpdate> liInterfaceObjectsUpdate = DetermineInterfaceObjectsUpdate(_devMgmnt);
            foreach (IInterfaceObjectUpdate csInterfaceObject in liInterfaceObjectsUpdate)
            {
                ShowDebugMsg("-------------------------------------------------");
                ShowDebugMsg(string.Format("Update object (idx)  : {0}", csInterfaceObject.ObjectIndex));

                string sObjectName = CSPropertyAccess.ReadPropertyObjectName(_devMgmnt, csInterfaceObject.ObjectIndex);
                ShowDebugMsg("Object name          : {0}", sObjectName);

                // Goes through the public wrapper, which validates _devMgmnt and reports the load
                // state, rather than calling CSPropertyAccess directly.
                byte bLoadState = ReadPropertyLoadStateControl(_devMgmnt, csInterfaceObject.ObjectIndex);

                // Default for objects whose firmware is not loaded. Only the Loaded state triggers
                // a version read, so every other state keeps wVERSION_INVALID.
                ushort wFirmwareVersion = CSInterfaceObject.wVERSION_INVALID;
                if (bLoadState == (byte)EnumbLoadState.Loaded)
                {
                    wFirmwareVersion = CSPropertyAccess.ReadPropertyVersion(_devMgmnt, csInterfaceObject.ObjectIndex);
                }
                // For an object that is not loaded, this shows the hex form of wVERSION_INVALID
                // instead of a real version.
                string sFirmwareVersion = string.Format(sFORMAT_2_OCTET_HEX, wFirmwareVersion);
                ShowDebugMsg("Version              : {0}", sFirmwareVersion);

                csInterfaceObject.ObjectName = sObjectName;
                csInterfaceObject.LoadState = (EnumbLoadState)bLoadState;
                csInterfaceObject.Version = wFirmwareVersion;

                _csDevice.Info.AddInterfaceObjectUpdate(csInterfaceObject);
            }

            ShowDebugMsg(string.Empty);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckMaskVersion
        /// </summary>
        /// <returns> true: okay;<br></br>
        /// false: not okay or exception
        /// </returns>
        //---------------------------------------------------------------------
        private bool CheckMaskVersion(IDevice _device, IDeviceManagement _devMgmnt)
        {
            // new StackFrame().GetMethod().Name resolves to CheckMaskVersion here. The same
            // pattern in the other checks logs their own names.
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fSuccess = false;

            // The database side is read outside the try. A missing Hardware2Program, application
            // program or mask version throws out of this method instead of returning false.
            string sMaskVersion_DB = _device.Hardware2Program.ApplicationProgram.MaskVersion.Id;
            string sMaskVersionName_DB = _device.Hardware2Program.ApplicationProgram.MaskVersion.Name;
            ShowDebugMsg("Mask version id   (DB)    : {0}", sMaskVersion_DB);
            ShowDebugMsg("Mask version name (DB)    : {0}", sMaskVersionName_DB);

            try
            {
                ShowDebugMsg("Read property 'mask version' from device...");
                // Only the device-side read is guarded. Any failure here is logged and the method
                // returns false.
                IDeviceDescriptor devDescriptor_Device = _devMgmnt.GetDeviceDescriptor();
                string sMaskVersion_Device = devDescriptor_Device.MaskVersionId;
                string sMaskVersionName_Device = devDescriptor_Device.MaskVersion.Name;
                ShowDebugMsg("Mask version id   (Device): {0}", sMaskVersion_Device);
                ShowDebugMsg("Mask version name (Device): {0}", sMaskVersionName_Device);

                ShowDebugMsg("Check mask version...");
                // An ordinal string comparison of the two ids. It is case-sensitive, so ids that
                // differ only in case count as different.
                if (sMaskVersion_DB == sMaskVersion_Device)
                {
                    fSuccess = true;
                }
                else
                {
                    m_log.Report("Invalid mask version id: Database [{0}], Device [{1}]", sMaskVersion_DB, sMaskVersion_Device);
                }

                // Yields "" or "NOT ", so the next message reads either "is equal" or "is NOT
                // equal".
                string sNOT =  fSuccess==true ? "" : "NOT ";
                ShowDebugMsg("Mask version id (Device) is {0}equal to the mask version id (DB)", sNOT);
            }
            catch (Exception ex)
            {
                // The same text serves as the log template and the debug format. {0} receives the
                // exception message.
                string sEx = "Error retrieving mask version: {0}";
                m_log.Error(sEx, ex.Message);
                ShowDebugMsg(sEx, ex.Message);
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
            return fSuccess;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckHardwareType
        /// </summary>
        //---------------------------------------------------------------------
        private bool CheckHardwareType(IDevice _device, IDeviceManagement _devMgmnt)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fSuccess = false;

            // The database array comes from the device's catalogue data, and the device array from
            // its device object. Both are compared element by element through
            // CSHelper.ArraysEqual.
            byte[] baHardwareTypeArray_DB = CSDeviceManager.GetHardwareTypeArray(_device);
            ShowDebugMsgData("Hardware type (DB)    : ", baHardwareTypeArray_DB);

            ShowDebugMsg("Read property 'hardware type' from device...");
            byte[] baHardwareTypeArray_Device = CSPropertyAccess.ReadPropertyHardwareType(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            ShowDebugMsgData("Hardware type (Device): ", baHardwareTypeArray_Device);

            ShowDebugMsg("Check hardware type...");
            if (CSHelper.ArraysEqual(baHardwareTypeArray_DB, baHardwareTypeArray_Device))
            {
                fSuccess = true;
            }
            else
            {
                // Hex strings are built only for the mismatch report. This keeps the successful
                // path free of conversion work.
                string sHWType_DB = CSHelper.ConvertByteArrayToHexString(baHardwareTypeArray_DB);
                string sHWType_Device = CSHelper.ConvertByteArrayToHexString(baHardwareTypeArray_Device);
                m_log.Report("Invalid hardware type: Database [{0}], Device [{1}]", sHWType_DB, sHWType_Device);
            }

            string sNOT = fSuccess == true ? "" : "NOT ";
            ShowDebugMsg("Hardware type (Device) is {0}equal to the hardware type (DB)", sNOT);

            m_log.Debug("Function '{0}.{1}(...)' End; Return value: {2}", GetType().Name, new StackFrame().GetMethod().Name, fSuccess);
            return fSuccess;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckManufacturerId
        /// </summary>
        //---------------------------------------------------------------------
        private bool CheckManufacturerId(IDevice _device, IDeviceManagement _devMgmnt) 
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fSuccess = false;

            ushort? wManufacturerId_DB = CSDevice.GetManufacturerIdFromProductDataBaseOfDevice(_device);
            // A database lookup that yields null is treated as manufacturer 0. The check then
            // passes only if the device also reports 0.
            ushort wManufacturerId = wManufacturerId_DB.HasValue ? wManufacturerId_DB.Value : (ushort)0;
            ShowDebugMsg("Manufacturer id (DB)    : {0}", wManufacturerId);

            ShowDebugMsg("Read property 'manufacturer id' from device...");
            ushort wManufactureridFromDevice = CSPropertyAccess.ReadPropertyManufacturerId(_devMgmnt, ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE);
            ShowDebugMsg("Manufacturer id (Device): {0}", wManufactureridFromDevice);

            ShowDebugMsg("Check manufacturer id...");
            if (wManufacturerId == wManufactureridFromDevice)
            {
                fSuccess = true;
            }
            else
            {
                m_log.Report("Invalid manufacturer id: Database [{0}], Device [{1}]", wManufacturerId, wManufactureridFromDevice);
            }

            string sNOT =  fSuccess==true ? "" : "NOT ";
            ShowDebugMsg("Manufacturer id (Device) is {0}equal to the manufacturer id (DB)", sNOT);

            m_log.Debug("Function '{0}.{1}(...)' End; Return value: {2}", GetType().Name, new StackFrame().GetMethod().Name, fSuccess);
            return fSuccess;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// CheckApplicationInfo
        /// </summary>
        //---------------------------------------------------------------------
        private bool  CheckApplicationInfo(IDevice _device, IDeviceManagement _devMgmnt) 
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool fSuccess = false;

            // Uses the same null-to-0 rule as CheckManufacturerId.
            ushort? wManufacturerId_DB = CSDevice.GetManufacturerIdFromProductDataBaseOfDevice(_device);
            ushort wManufacturerId = wManufacturerId_DB.HasValue ? wManufacturerId_DB.Value : (ushort)0;
            ushort wApplicationNumber = _device.Hardware2Program.ApplicationProgram.ApplicationNumber;
            byte bApplicationVersion = _device.Hardware2Program.ApplicationProgram.ApplicationVersion;
            // The program version is read from the application program object.
            byte bObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_APPLICATION_PROGRAM_1;

            // The program version property is read from application program object 1 and must hold
            // at least five bytes. Bytes 0–1 are the manufacturer, 2–3 the application number and
            // 4 the version. A shorter array throws IndexOutOfRangeException.
            byte[] baProgramVersion = CSPropertyAccess.ReadPropertyProgramVersion(_devMgmnt, bObjectIndex);

            // Set to true before the three comparisons. Each mismatch clears it, and all three
            // comparisons run, so every difference is logged.
            fSuccess = true;

            // Manufacturer Id
            ushort wManufacturerId_Device = Convert.ToUInt16((baProgramVersion[0] << 8) + baProgramVersion[1]);
            // Big-endian: bytes 0x12 and 0x34 give (0x12 << 8) + 0x34 = 0x1234 = 4660, which is
            // compared with the database id.
            if (wManufacturerId != wManufacturerId_Device)
            {
                fSuccess = false;
                string sInvalidManufacturerId = string.Format("Invalid application manufacturer: Database [{0}], Device [{1}]", wManufacturerId, wManufacturerId_Device);
                ShowDebugMsg(sInvalidManufacturerId);
                m_log.Warning(sInvalidManufacturerId);
            }

            // Application number
            ushort wApplicationNumber_Device = Convert.ToUInt16((baProgramVersion[2] << 8) + baProgramVersion[3]);
            // Same big-endian rule for bytes 2 and 3. For example, 0x56 and 0x78 give 0x5678 =
            // 22136.
            if (wApplicationNumber != wApplicationNumber_Device)
            {
                fSuccess = false;
                string sInvalidApplicationNumber = string.Format("Invalid application number: Database [{0}], Device [{1}]", wApplicationNumber, wApplicationNumber_Device);
                ShowDebugMsg(sInvalidApplicationNumber);
                m_log.Warning(sInvalidApplicationNumber);
            }

            // Application version
            byte bApplicationVersion_Device = baProgramVersion[4];
            // A single byte taken as is. For example, a device byte of 9 must equal the catalogue
            // ApplicationVersion of 9.
            if (bApplicationVersion != bApplicationVersion_Device)
            {
                fSuccess = false;
                string sInvalidApplicationVersion = string.Format("Invalid application version: Database [{0}], Device [{1}]", bApplicationVersion, bApplicationVersion_Device);
                ShowDebugMsg(sInvalidApplicationVersion);
                m_log.Warning(sInvalidApplicationVersion);
            }

   
            // Mismatches are logged as warnings, not reports. The private CheckDeviceProperties
            // ignores this return value anyway.
            m_log.Debug("Function '{0}.{1}(...)' End; Return value: {2}", GetType().Name, new StackFrame().GetMethod().Name, fSuccess);
            return fSuccess;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DetermineInterfaceObjectsUpdate
        /// </summary>
        //---------------------------------------------------------------------
        public List<IInterfaceObjectUpdate> DetermineInterfaceObjectsUpdate(IDeviceManagement _devMgmnt)
        {
            // Scans the device object's IO list for update objects. CSDownload calls it from
            // AddUpdateObjectInfoToDevice, and when no update object index is given, from
            // DoUpdateOrResetToFactorySettings.
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            if (!IsValidDeviceManagement(_devMgmnt))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_devMgmnt)));
            }

            // An IO list of zero entries, or one without update objects, returns this empty list.
            List<IInterfaceObjectUpdate> liInterfaceObjectsUpdate = new List<IInterfaceObjectUpdate>();
            ushort wNumberOfInterfaceObjects = CSInterfaceObjects.GetNumberOfInterfaceObjectsFromDeviceObjectPropertyIoList(_devMgmnt);
            // IO list elements are addressed from 1 to the count inclusive. Element 0 is not read
            // as an object type.
            for (ushort wIoListIndex = 1; wIoListIndex <= wNumberOfInterfaceObjects; wIoListIndex++)
            {
                byte bObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE;
                // Each element of the device object's IO list holds the object type at that
                // position.
                ushort wObjectType = CSPropertyAccess.ReadPropertyIoList_Element(_devMgmnt, bObjectIndex, wIoListIndex);
                if (wObjectType == ConstsIntObj.wINTERFACE_OBJECT_TYPE_UPDATE)
                {
                    EnumUpdateFileUsage eUsage = EnumUpdateFileUsage.Unknown;
                    // Usage is assigned by order of discovery. The first update object becomes
                    // ApplicationAndStack, the second Updater, and any further ones Unknown.
                    // Application is never assigned here.
                    if (liInterfaceObjectsUpdate.Count == 0)
                    {
                        eUsage = EnumUpdateFileUsage.ApplicationAndStack;
                    }
                    else if (liInterfaceObjectsUpdate.Count == 1)
                    {
                        eUsage = EnumUpdateFileUsage.Updater;
                    }
                    else
                    {
                        eUsage = EnumUpdateFileUsage.Unknown;
                    }

                    // List position n corresponds to interface object index n−1. For example,
                    // update types found at IO list positions 3 and 4 give object indices 2 and 3.
                    // Convert.ToByte throws OverflowException above 255.
                    byte bUpdateObjectIndex = Convert.ToByte(wIoListIndex - 1);
                    liInterfaceObjectsUpdate.Add(new CSInterfaceObjectUpdate(bUpdateObjectIndex, eUsage));

                    int nCount = liInterfaceObjectsUpdate.Count;
                    // An object beyond the supported maximum is still added to the list. It is
                    // only reported, so callers receive every update object found.
                    if (nCount > MetaUpdateFileInfo.nMAX_NUMBER_OF_SUPPORTED_UPDATE_INTERFACE_OBJECTS)
                    {
                        m_log.Report("Error: Unknown device model! Device has {0} 'Download interface object(s)'. Expected max number: {1}",
                                    nCount, MetaUpdateFileInfo.nMAX_NUMBER_OF_SUPPORTED_UPDATE_INTERFACE_OBJECTS);
                    }
                }
            }
            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);

            return liInterfaceObjectsUpdate;
        }

        /// <summary>
        /// Determination of S-record data for required firmware for a device. The device must be online and the ETS database already loaded.
        /// </summary>
        /// <param name="_csDevice">Device for which S-record data is to be determined.</param>
        /// <param name="_wFirmwareVersion">Wanted firmware version number (not BCD-coded).</param>
        /// <param name="_updateDataManager">Data manager for update data.</param>
        public void DetermineAndAddSRecordDataForDownload(ICSDevice _csDevice, ushort _wFirmwareVersion, IUpdateDataManager _updateDataManager, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel)
        {
            // Targets the download worker's container through an explicit cast. If the worker does
            // not implement ISRecordDataContainerMinimal, the cast throws InvalidCastException.
            DetermineAndAddSRecordDataForDownload(_csDevice, _wFirmwareVersion, _updateDataManager, (ISRecordDataContainerMinimal)m_downloadWorker, ref _liDevicesToBeCommissioned, _fncDoCancel);
        }

        /// <summary>
        /// Determination of S-record data for required firmware for a device. The device must be online and the ETS database already loaded.
        /// </summary>
        /// <param name="_csDevice">Device for which S-record data is to be determined.</param>
        /// <param name="_wFirmwareVersion">Wanted firmware version number (not BCD-coded).</param>
        /// <param name="_updateDataManager">Data manager for update data.</param>
        /// <param name="_srecDataContainer">Data container for S-record data.</param>
        private void DetermineAndAddSRecordDataForDownload(ICSDevice _csDevice, ushort _wFirmwareVersion, IUpdateDataManager _updateDataManager, ISRecordDataContainerMinimal _srecDataContainer, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel)
        {
            // _csDevice is dereferenced before any check, so a null device throws here.
            ShowDebugMsg("Determine S-record data for device: {0}", _csDevice.CreateName());

            // An invalid requested version stops the whole chain. No update data is looked up and
            // nothing is added to the container or the commissioning list.
            if (CSInterfaceObject.IsValidVersion(_wFirmwareVersion))
            {
                List<IUpdateDataEntry> liUpdateData = new List<IUpdateDataEntry>();

                // Fills liUpdateData with at most two entries, application first and updater
                // second. The next call processes them in that order.
                DetermineAndAddUpdateDataForDownloadForVersion(_csDevice, _wFirmwareVersion, _updateDataManager, ref liUpdateData, _fncDoCancel);

                // Converts the collected entries into S-record data. _liDevicesToBeCommissioned is
                // owned by the caller and may already hold devices from earlier calls.
                DetermineAndAddSRecordDataForDownloadFromUpdateData(_csDevice, liUpdateData, _updateDataManager, _srecDataContainer, ref _liDevicesToBeCommissioned, _fncDoCancel);
            }
            else
            {
                ShowDebugMsg("Invalid firmware version!");
            }
        }

        /// <summary>
        /// Determination of update data for required firmware.
        /// </summary>
        /// <param name="_csDevice">CSDevice.</param>
        /// <param name="_wFirmwareVersion">Wanted firmware version number (not BCD-coded).</param>
        /// <param name="_updateDataManager">Update data manager.</param>
        private void DetermineAndAddUpdateDataForDownloadForVersion(ICSDevice _csDevice, ushort _wFirmwareVersion, IUpdateDataManager _updateDataManager, ref List<IUpdateDataEntry> _liUpdateData, Func<bool> _fncDoCancel)
        {
            // Cleared so entries from a previous device never leak into this one.
            _liUpdateData.Clear();

            string sFWVersionOriginal = string.Format(sFORMAT_2_OCTET_HEX, _wFirmwareVersion);
            ShowDebugMsg("Firmware-Version: {0}", sFWVersionOriginal);

            // Reset here and again in the next step. Only AddSRecordDataForFirmwareApp sets Update
            // or Downdate.
            _csDevice.Info.LoadedFirmwareType = EnumLoadedFirmwareType.None;

            // Get update data for app firmware
            IUpdateDataEntrySoftwareApp udFirmwareApp = _updateDataManager.GetUpdateDataWithFirmwareAppForDeviceAndFWVersion(_csDevice, _wFirmwareVersion, _fncDoCancel);
            // A null result means no application entry exists for this device and version. The
            // updater lookup still runs.
            if (udFirmwareApp != null)
            {
                _liUpdateData.Add(udFirmwareApp);
            }

            // Get update data for firmware updater
            ushort? wLatestVersion = _updateDataManager.GetLatestFirmwareUpdaterVersionForDevice(_csDevice, _fncDoCancel);
            // The updater is always looked up at its latest known version, independent of the
            // requested application version. With no known version, no updater entry is added.
            if (wLatestVersion != null)
            {
                IUpdateDataEntrySoftwareUpdater udFirmwareUpdater = _updateDataManager.GetUpdateDataWithFirmwareUpdaterForDeviceAndFWVersion(_csDevice, (ushort)wLatestVersion, _fncDoCancel);
                if (udFirmwareUpdater != null)
                {
                    // An updater entry whose own version is invalid is dropped, so only entries
                    // with valid versions reach S-record processing.
                    if (CSInterfaceObject.IsValidVersion(udFirmwareUpdater.Version))
                    {
                        _liUpdateData.Add(udFirmwareUpdater);
                    }
                }
            }
        }

        /// <summary>
        /// Determination and cumulative storage of S-record data for required firmware for a device from update data.
        /// The device must be online and the ETS database already loaded.
        /// </summary>
        /// <param name="_csDevice">Device</param>
        /// <param name="_liUpdateData">List with update data</param>
        /// <param name="_updateDataManager">Data manager for update data</param>
        /// <param name="_srecDataContainer">Data container for S-record data</param>
        private void DetermineAndAddSRecordDataForDownloadFromUpdateData(ICSDevice _csDevice, List<IUpdateDataEntry> _liUpdateData, IUpdateDataManager _updateDataManager, ISRecordDataContainerMinimal _srecDataContainer, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel)
        {
            // The device counts as unchanged until an application entry is actually processed
            // below.
            _csDevice.Info.LoadedFirmwareType = EnumLoadedFirmwareType.None;

            IDevice devDevice = _csDevice.Device;
            string sDeviceOId = devDevice.Id;

            foreach (IUpdateDataEntry udInfo in _liUpdateData)
            {
                // Checked before each entry. A cancel between the application and the updater
                // entry keeps the application data already added and skips the rest. A null
                // delegate never cancels.
                if (IsCanceled(_fncDoCancel))
                {
                    break;
                }

                // Dispatches by runtime interface type. An entry implementing neither interface is
                // skipped silently.
                if (udInfo is IUpdateDataEntrySoftwareApp)
                {
                    IUpdateDataEntrySoftwareApp udFirmwareApp = udInfo as IUpdateDataEntrySoftwareApp;
                    AddSRecordDataForFirmwareApp(_csDevice, udFirmwareApp, _updateDataManager, _srecDataContainer, ref _liDevicesToBeCommissioned, _fncDoCancel);
                }
                else if (udInfo is IUpdateDataEntrySoftwareUpdater)
                {
                    IUpdateDataEntrySoftwareUpdater udFirmwareUpdater = udInfo as IUpdateDataEntrySoftwareUpdater;
                    AddSRecordDataForFirmwareUpdater(_csDevice, udFirmwareUpdater, _srecDataContainer, _fncDoCancel);
                }
            }
            ShowDebugMsg("-------------------------------------------------");
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// AddSRecordDataForFirmwareApp
        /// </summary>
        //---------------------------------------------------------------------
        private void AddSRecordDataForFirmwareApp(ICSDevice _csDevice, IUpdateDataEntrySoftwareApp _udFirmwareApp, IUpdateDataManager _updateDataManager, ISRecordDataContainerMinimal _srecDataContainer, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel)
        {
            // ProcessingOrder is passed through to the container unchanged.
            int nProcessingOrder = _udFirmwareApp.ProcessingOrder;

            bool fIsDowndate = _udFirmwareApp.IsDowndate;
            // LoadedFirmwareType is set from the entry before the interface object lookup. The
            // device is marked Update or Downdate even if no matching update object is found
            // below.
            if (fIsDowndate)
            {
                _csDevice.Info.LoadedFirmwareType = EnumLoadedFirmwareType.Downdate;
            }
            else
            {
                _csDevice.Info.LoadedFirmwareType = EnumLoadedFirmwareType.Update;
            }

            // A null result means the device has no application update object. Nothing is queued,
            // and the device is not added for commissioning.
            IInterfaceObjectUpdate udInterfaceObject = _csDevice.GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
            if (udInterfaceObject != null)
            {

                ushort wVersTarget = udInterfaceObject.Version;

                // The data manager decides whether this device needs commissioning after the
                // update. The flag travels with the S-record data into the container.
                bool fEtsCommissioning = _updateDataManager.DetermineEtsCommissioning(_csDevice, _udFirmwareApp, _fncDoCancel);

                EnumUpdateFileUsage eUpdateFileUsage = udInterfaceObject.Usage;

                // The target is the device's application update object index. Its usage label
                // decides how the data is treated.
                bool fDataAdded = _srecDataContainer.AddSRecordData(_udFirmwareApp.Data, _csDevice.Device.Id, eUpdateFileUsage, udInterfaceObject.ObjectIndex, nProcessingOrder, fEtsCommissioning, fIsDowndate);
                // Both conditions must hold: commissioning is required, and the container reported
                // that it accepted the data.
                if (fEtsCommissioning && fDataAdded)
                {
                    // The Contains check keeps the list free of duplicates when a device is
                    // processed more than once.
                    if (!_liDevicesToBeCommissioned.Contains(_csDevice))
                    {
                        _liDevicesToBeCommissioned.Add(_csDevice);
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// AddSRecordDataForFirmwareUpdater
        /// </summary>
        //---------------------------------------------------------------------
        private void AddSRecordDataForFirmwareUpdater(ICSDevice _csDevice, IUpdateDataEntrySoftwareUpdater _udFirmwareUpdater, ISRecordDataContainerMinimal _srecDataContainer, Func<bool> _fncDoCancel)
        {
            int nProcessingOrder = _udFirmwareUpdater.ProcessingOrder;

            ushort wVers = _udFirmwareUpdater.Version;


            // A null result means the device has no updater object. The updater data is then never
            // queued.
            IInterfaceObjectUpdate udInterfaceObject = _csDevice.GetInterfaceObjectUpdateUpdater(_fncDoCancel);
            if (udInterfaceObject != null)
            {
                bool fVersionUpdaterLoaded = udInterfaceObject.IsFirmwareLoaded;
                ushort wVersionUpdaterLoaded = udInterfaceObject.Version;

                // The updater is queued when nothing is loaded, when the loaded version is
                // invalid, or when the data is strictly newer. For example, loaded 0x0102 and data
                // 0x0103 queues it, while equal versions do not.
                if ((!fVersionUpdaterLoaded) ||
                    (!CSInterfaceObject.IsValidVersion(wVersionUpdaterLoaded)) ||
                    (wVers > wVersionUpdaterLoaded))
                {
                    EnumUpdateFileUsage eUpdateFileUsage = udInterfaceObject.Usage;

                    // Queued with commissioning and downdate both false. Updater data therefore
                    // never adds the device to the commissioning list or marks a downdate.
                    _srecDataContainer.AddSRecordData(_udFirmwareUpdater.Data, _csDevice.Device.Id, eUpdateFileUsage, udInterfaceObject.ObjectIndex, nProcessingOrder, false, false);

                    ShowDebugMsg("-------------------------------------------------");
                    ShowDebugMsg("S-record data added:");
                    ShowDebugMsg("--------------------");
                    ShowDebugMsgUpdateFileUsage("Usage             : {0}", eUpdateFileUsage);

                    string sVers = string.Format(sFORMAT_2_OCTET_HEX, wVers);
                    ShowDebugMsg("Version (data)    : {0}", sVers);

                    ShowDebugMsg("Is firmware loaded: {0}", fVersionUpdaterLoaded);

                    string sVersionUpdaterLoaded = string.Format(sFORMAT_2_OCTET_HEX, wVersionUpdaterLoaded);
                    ShowDebugMsg("Version (loaded)  : {0}", sVersionUpdaterLoaded);

                    ShowDebugMsg("Processing order  : {0}", nProcessingOrder);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoUpdate
        /// </summary>
        //---------------------------------------------------------------------
        public bool DoUpdate(ICSDevice _csDevice, int _nApduLength, byte _bUpdateObjectIndex, bool _fEtsCommissioning, bool _fIsDowndate)
        {
            // Unwraps the project device. A null _csDevice throws NullReferenceException before
            // any connection is made.
            return DoUpdate(_csDevice.Device, _nApduLength, _bUpdateObjectIndex, _fEtsCommissioning, _fIsDowndate);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoUpdate
        /// </summary>
        //---------------------------------------------------------------------
        private bool DoUpdate(IDevice _device, int _nApduLength, byte _bUpdateObjectIndex, bool _fEtsCommissioning, bool _fIsDowndate)
        {
            // Sends the update-control update command; the reset flag is false.
            return DoUpdateOrResetToFactorySettings(_device, _nApduLength, _bUpdateObjectIndex, false, _fEtsCommissioning, _fIsDowndate);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoResetToFactorySettings
        /// </summary>
        //---------------------------------------------------------------------
        public bool DoResetToFactorySettings(ICSDevice _csDevice, int _nApduLength, byte _bUpdateObjectIndex)
        {
            return DoResetToFactorySettings(_csDevice.Device, _nApduLength, _bUpdateObjectIndex);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoResetToFactorySettings
        /// </summary>
        //---------------------------------------------------------------------
        private bool DoResetToFactorySettings(IDevice _device, int _nApduLength, byte _bUpdateObjectIndex)
        {
            // Commissioning and downdate are false here, so after the factory command the flag
            // handling takes the branch that clears all programming flags.
            return DoUpdateOrResetToFactorySettings(_device, _nApduLength, _bUpdateObjectIndex, true, false, false);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DoUpdateOrResetToFactorySettings
        /// </summary>
        //---------------------------------------------------------------------
        private bool DoUpdateOrResetToFactorySettings(IDevice _device, int _nApduLength, byte _bUpdateObjectIndex, bool _fDoResetToFactorySettings, bool _fEtsCommissioning, bool _fIsDowndate)
        {
            // Starts true. Failed checks, a missing update object or any exception set it false.
            bool fOK = true;

            string sDeviceName = CSDevice.CreateNameFromDevice(_device);

            m_log.Report("Update start - device {0}", sDeviceName);

            // Try to do an update
            try
            {
                // The outer try also catches failures from CreateDeviceManagement, from the using
                // block's Dispose, and from Disconnect in the inner finally. These are logged as
                // device-management errors.
                using (IDeviceManagement devMgmnt = m_project.Root.CreateDeviceManagement(_device))
                {
                    try
                    {
                        ShowDebugMsg("Starte Kommunikation");
                        ShowDebugMsg("Verbinde");
                        // Connection failures go to the inner catch. The finally block still calls
                        // Disconnect.
                        devMgmnt.Connect();

                        // ------- Check paramaters -------
                        // ApduLength   minimum of the values ['DeviceManagement-ApduLength', 'Application-UsableApduLength']
                        ShowDebugMsg("MaxUsedApduLength: {0}", devMgmnt.MaxUsedApduLength);
                        // The smaller of the device's limit and the requested length is used. For
                        // example, a limit of 254 and a request of 55 set 55.
                        devMgmnt.MaxUsedApduLength = Math.Min(devMgmnt.MaxApduLength, _nApduLength);
                        // Captured after the assignment so it reflects the value the management
                        // object actually keeps.
                        int nApduLength = devMgmnt.MaxUsedApduLength;
                        ShowDebugMsg("MaxApduLength    : {0}", devMgmnt.MaxApduLength);
                        ShowDebugMsg("MaxUsedApduLength: {0}", devMgmnt.MaxUsedApduLength);

                        // The two-argument overload always verifies the hardware type. A device
                        // whose hardware type differs from the database never receives the
                        // update-control write and fails.
                        if (CheckDeviceProperties(_device, devMgmnt))
                        {
                            ShowDebugMsg("Passendes Gerät");

                            // Determine index of interface object update
                            byte bIOUpdateIdx = ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID;

                            // The invalid index means "find it". Any other index is used as given,
                            // without checking that it names an update object.
                            if (_bUpdateObjectIndex == ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID)
                            {
                                // Determine interface object update index
                                List<IInterfaceObjectUpdate> liInterfaceObjectsUpdate = DetermineInterfaceObjectsUpdate(devMgmnt);
                                // DetermineInterfaceObjectsUpdate labels only the first update
                                // object ApplicationAndStack and never Application, so this loop
                                // selects the first update object found.
                                foreach (IInterfaceObjectUpdate iioUpdate in liInterfaceObjectsUpdate)
                                {
                                    if ((EnumUpdateFileUsage.Application == iioUpdate.Usage) ||
                                        (EnumUpdateFileUsage.ApplicationAndStack == iioUpdate.Usage))
                                    {
                                        bIOUpdateIdx = iioUpdate.ObjectIndex;
                                        break;
                                    }
                                }

                                // With no update object, the result is marked as failed. The code
                                // then still reaches the write, restart and flag steps below with
                                // the invalid index.
                                if (bIOUpdateIdx == ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID)
                                {
                                    // Error: Interface object not found
                                    ShowDebugMsg("Es konnte kein Interface Objekt ermittelt werden");

                                    fOK = false;
                                }
                            }
                            else
                            {
                                bIOUpdateIdx = _bUpdateObjectIndex;
                            }

                            byte bResponse = 255;
                            if (_fDoResetToFactorySettings)
                            {
                                ShowDebugMsg("Werks-Reset auslösen");
                                bResponse = CSPropertyAccess.WritePropertyUpdateControl(devMgmnt, bIOUpdateIdx, CSDLConst.baUPDATECONTROL_DATA_FACTORY);
                            }
                            else
                            {
                                ShowDebugMsg("Update auslösen");
                                bResponse = CSPropertyAccess.WritePropertyUpdateControl(devMgmnt, bIOUpdateIdx, CSDLConst.baUPDATECONTROL_DATA_UPDATE);
                            }
                            ShowDebugMsg("Antwort: 0x{0:X2}", bResponse);

                            // Downdate takes precedence and clears all programming flags.
                            // Commissioning without downdate clears only the program, parameter
                            // and group flags. A plain factory reset falls through to the else-if.
                            if (_fEtsCommissioning | _fIsDowndate)
                            {
                                if (_fIsDowndate)
                                {
                                    CSDeviceManager.SetAllEtsProgFlags(_device, false);
                                }
                                else
                                {
                                    CSDeviceManager.SetEtsProgFlagsPrgParGrp(_device, false);
                                }
                            }
                            else if (_fDoResetToFactorySettings)
                            {
                                // Reached only when neither commissioning nor downdate is set. A
                                // plain update leaves the flags untouched.
                                CSDeviceManager.SetAllEtsProgFlags(_device, false);
                            }

                            ShowDebugMsg("Restart durchgeführt");
                            // The restart follows the command write and the flag changes. It runs
                            // even after the index search failed.
                            devMgmnt.Restart();

                            // Report: Everything is ok
                            m_log.Report("Update finish - device {0} - success", sDeviceName);
                        }
                        else
                        {
                            fOK = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Report: Something went wrong
                        m_log.Report("Update finish - device {0} - error - {1}", sDeviceName, ex.Message);
                        // Any exception after Connect lands here. Disconnect in the finally block
                        // runs after this handler.
                        fOK = false;
                    }
                    finally
                    {
                        // Disconnect runs whether the update succeeded, failed its checks, or
                        // threw.
                        if (devMgmnt != null)
                        {
                            devMgmnt.Disconnect();
                            ShowDebugMsg(CSDLConst.sDEV_MGMNT_DISCONNECT);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as creating or disposing the
                // management object, or an exception raised by Disconnect itself.
                m_log.Report("Update finish - device {0} - error devicemanagement - {1}", sDeviceName, ex.Message);

                string sErrorPosition = "IDeviceManagement";

                string sDebugMsg = string.Format("Exception ist in {0} aufgetreten: {1}", sErrorPosition, ex.Message);
                ShowDebugMsg(sDebugMsg);

                fOK = false;
            }

            // A true result means the update or reset command was written and the device
            // restarted, with all checks passed.
            return fOK;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// LogDoesDeviceSupportExtendedMemoryServices
        /// </summary>
        //---------------------------------------------------------------------
        private void LogDoesDeviceSupportExtendedMemoryServices(IDevice _device)
        {
            string sMsg;

            // Both branches log at Warning level. The method only reports the capability and
            // changes nothing.
            if (CSDevice.DoesDeviceSupportExtendedMemoryServices(_device))
            {
                sMsg = "Application supports ExtendedMemoryServices";
                ShowDebugMsg(sMsg);
                m_log.Warning(sMsg);
            }
            else
            {
                sMsg = "Application does NOT support ExtendedMemoryServices";
                ShowDebugMsg(sMsg);
                m_log.Warning(sMsg);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ReadPropertyLoadStateControl
        /// </summary>
        //---------------------------------------------------------------------
        public byte ReadPropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex)
        {
            // Shared entry point for load-state reads, also used internally by
            // AddUpdateObjectInfoToDevice. The raw byte is returned unchanged.
            if (!IsValidDeviceManagement(_devMgmnt))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_devMgmnt)));
            }

            // The byte is cast to EnumbLoadState only for display. Callers compare it against the
            // enum themselves.
            byte bLoadState = CSPropertyAccess.ReadPropertyLoadStateControl(_devMgmnt, _bObjectIndex);
            ShowDebugMsgLoadState("Load-State (read)    : {0}", bLoadState);

            return bLoadState;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// WritePropertyLoadStateControl
        /// </summary>
        //---------------------------------------------------------------------
        public byte WritePropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bLoadEvent, byte _bAdditionalSegmentType = 0, byte[] _baAdditionalData = null)
        {
            if (!IsValidDeviceManagement(_devMgmnt))
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_devMgmnt)));
            }

            ShowDebugMsgLoadEvent("Load-Event           : {0}", _bLoadEvent);
            // A segment type of 0 means none is given, so nothing is reported for it. The value is
            // still forwarded to the write.
            if (_bAdditionalSegmentType != 0)
            {
                ShowDebugMsgAdditionalSegmentType("Additional seg. type : {0}", _bAdditionalSegmentType);
            }
            if (_baAdditionalData != null)
            {
                ShowDebugMsgData("Additional data      : ", _baAdditionalData);
            }

            // Returns the load state reported back for the write, not the event that was sent.
            byte bLoadState = CSPropertyAccess.WritePropertyLoadStateControl(_devMgmnt, _bObjectIndex, _bLoadEvent, _bAdditionalSegmentType, _baAdditionalData);
            ShowDebugMsgLoadState("Load-State (write)   : {0}", bLoadState); ;

            return bLoadState;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// AddSRecordData
        /// </summary>
        //---------------------------------------------------------------------
        public bool AddSRecordData(byte[] _abData, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder, bool _fEtsCommissioning, bool _fIsDowndate)
        {
            // Forwards to the download worker, which holds all queued S-record data. The return
            // value says whether the worker accepted the entry.
            return m_downloadWorker.AddSRecordData(_abData, _sDeviceId, _eUsage, _bUpdateInterfaceObjectIndex, _nProcessingOrder, _fEtsCommissioning, _fIsDowndate);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// GetTotalNumberOfSRecordDataBytes
        /// </summary>
        //---------------------------------------------------------------------
        public ulong GetTotalNumberOfSRecordDataBytes(Func<bool> _fncDoCancel)
        {
            // The total is computed by the download worker. The cancel delegate is passed through
            // so a long count can be stopped.
            return m_downloadWorker.GetTotalNumberOfSRecordDataBytes(_fncDoCancel);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// RemoveAllSRecordData
        /// </summary>
        //---------------------------------------------------------------------
        public void RemoveAllSRecordData()
        {
            // Clears the download worker's queued data. Commissioning lists kept by callers are
            // not touched.
            m_downloadWorker.RemoveAllSRecordData();
        }

        #endregion

        #region Validation

        //---------------------------------------------------------------------
        /// <summary>
        /// IsValidCSDevice
        /// </summary>
        //---------------------------------------------------------------------
        private bool IsValidCSDevice(ICSDevice _csDevice)
        {
            // Checks the wrapper first and then its inner Device. A wrapper with a null Device
            // fails, and the inner validator logs it.
            bool fOK = true;

            if (_csDevice == null)
            {
                // StackFrame here names IsValidCSDevice itself, not the public method that called
                // it.
                string sErrInvalidInstance = string.Format("Function '{0}.{1}(...)' Invalid device instance; _csDevice == null", GetType().Name, new StackFrame().GetMethod().Name);

                m_log.Error(sErrInvalidInstance);

                ShowDebugMsg(sErrInvalidInstance);

                fOK = false;
            }
            else
            {
                // Delegates to IsValidDevice so that both null cases are logged in the same way.
                fOK = IsValidDevice(_csDevice.Device);
            }

            return fOK;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// IsValidDevice
        /// </summary>
        //---------------------------------------------------------------------
        private bool IsValidDevice(IDevice _device)
        {
            bool fOK = true;

            // Only null is rejected. Any non-null device passes, whatever its content.
            if (_device == null)
            {
                string sErrInvalidInstance = string.Format("Function '{0}.{1}(...)' Invalid device instance; _device == null", GetType().Name, new StackFrame().GetMethod().Name);

                m_log.Error(sErrInvalidInstance);

                ShowDebugMsg(sErrInvalidInstance);

                fOK = false;
            }

            return fOK;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// IsValidDeviceManagement
        /// </summary>
        //---------------------------------------------------------------------
        private bool IsValidDeviceManagement(IDeviceManagement _devMgmnt)
        {
            bool fOK = true;

            // Only null is rejected. A disconnected management object passes this check.
            if (_devMgmnt == null)
            {
                string sErrInvalidInstance = string.Format("Function '{0}.{1}(...)' Invalid device management instance; _devMgmnt == null", GetType().Name, new StackFrame().GetMethod().Name);

                m_log.Error(sErrInvalidInstance);

                ShowDebugMsg(sErrInvalidInstance);

                fOK = false;
            }

            return fOK;
        }

        #endregion

        #region IDownload Members

        //---------------------------------------------------------------------
        /// <summary>
        /// OnDebugMessageEvent
        /// </summary>
        //---------------------------------------------------------------------
        public void OnDebugMessageEvent(object sender, DebugMessageEventArgs e)
        {
            // Re-raises the worker's arguments unchanged. The worker's sender is replaced with
            // this object.
            FireDebugMessageEvent(e);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// FireDebugMessageEvent
        /// </summary>
        //---------------------------------------------------------------------
        private void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            // No subscribers means nothing is raised.
            if (DebugMessageEvent != null)
            {
                DebugMessageEvent(this, e);
            }
        }


        public void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
        }

        public void ShowDebugMsgData(byte[] _baData)
        {
            // Uses an empty title for the byte dump.
            ShowDebugMsgData(string.Empty, _baData);
        }

        public void ShowDebugMsgData(string _sTitle, byte[] _baData)
        {
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ShowDebugMsgAdditionalSegmentType
        /// </summary>
        //---------------------------------------------------------------------
        private void ShowDebugMsgAdditionalSegmentType(string _sFormat, byte _bAdditionalSegmentType)
        {
            ShowDebugMsg(_sFormat, GetAdditionalSegmentTypeString(_bAdditionalSegmentType));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// GetAdditionalSegmentTypeString
        /// </summary>
        //---------------------------------------------------------------------
        private static string GetAdditionalSegmentTypeString(byte _bAdditionalSegmentType)
        {
            // Casting a byte to an enum never fails. An undefined value such as 200 has no name,
            // so ToString returns "200" and the result reads "200 (200)".
            EnumbAdditionalSegmentType eType = (EnumbAdditionalSegmentType)_bAdditionalSegmentType;
            string sString = eType.ToString();
            return string.Format("{0} ({1})", sString, _bAdditionalSegmentType);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ShowDebugMsgLoadEvent
        /// </summary>
        //---------------------------------------------------------------------
        private void ShowDebugMsgLoadEvent(string _sFormat, byte _bLoadEvent)
        {
            ShowDebugMsg(_sFormat, GetLoadEventString(_bLoadEvent));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// GetLoadEventString
        /// </summary>
        //---------------------------------------------------------------------
        private static string GetLoadEventString(byte _bLoadEvent)
        {
            // Same pattern for load events: the enum name followed by the raw byte in parentheses.
            EnumbLoadEvent eType = (EnumbLoadEvent)_bLoadEvent;
            string sString = eType.ToString();
            return string.Format("{0} ({1})", sString, _bLoadEvent);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ShowDebugMsgLoadState
        /// </summary>
        //---------------------------------------------------------------------
        private void ShowDebugMsgLoadState(string _sFormat, byte _bLoadState)
        {
            ShowDebugMsg(_sFormat, GetLoadStateString(_bLoadState));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// GetLoadStateString
        /// </summary>
        //---------------------------------------------------------------------
        public static string GetLoadStateString(byte _bLoadState)
        {
            // Public static so other classes can format a load state byte the same way. Undefined
            // values show the number twice.
            EnumbLoadState eType = (EnumbLoadState)_bLoadState;
            string sString = eType.ToString();
            return string.Format("{0} ({1})", sString, _bLoadState);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ShowDebugMsgUpdateFileUsage
        /// </summary>
        //---------------------------------------------------------------------
        public void ShowDebugMsgUpdateFileUsage(string _sFormat, EnumUpdateFileUsage _eUsage)
        {
            ShowDebugMsg(_sFormat, GetUpdateFileUsageString(_eUsage));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// GetUpdateFileUsageString
        /// </summary>
        //---------------------------------------------------------------------
        private static string GetUpdateFileUsageString(EnumUpdateFileUsage _eUsage)
        {
            string sString = _eUsage.ToString();
            // The usage is shown as its name followed by its integer value, for example "Updater"
            // followed by that member's number in parentheses.
            return string.Format("{0} ({1})", sString, (int)_eUsage);
        }

        #endregion

        #region Private members

        //---------------------------------------------------------------------
        /// <summary>
        /// IsCanceled
        /// </summary>
        //---------------------------------------------------------------------
        private bool IsCanceled(Func<bool> _fncDoCancel)
        {
            // A null delegate means "never cancelled". Otherwise the caller's delegate is invoked
            // on every check.
            return (_fncDoCancel != null) && _fncDoCancel();
        }

        #endregion

    }
}
