/*
 * Stores parsed S-record update data per device, keyed by device id, and keeps a running byte and
 * device total in a CSProgressInfo that ProgressInfoTotal exposes. Adding raw bytes parses them
 * into an ISRecord, removes any existing entry of the same usage for that device, stores the new
 * entry and updates the totals. Removing an entry reverses those totals. Public members take one
 * static lock shared by every instance, and the private string-id helpers assume the caller
 * already holds it. The list-returning queries hand back the stored lists themselves, and sorting
 * by processing order reorders them in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
    public class CSSRecordDataContainer : ISRecordDataContainer, ISRecordDataContainerMinimal, ICanFireDebugMsgEvent
    {
        #region Fields
        /// <summary>
        /// The lock is static, so every container instance in the process serializes on this same
        /// lock, not only this instance. Monitor locks are reentrant, which lets AddSRecordData
        /// call RemoveSRecordDataByDeviceId while it already holds the lock.
        /// </summary>
        private static readonly object m_lockObject = new object();
        private ILogger m_log;

        // A dictionary that contains, for every device, a list of S-record entries of type 'SRecordEntry'.
        // Key is the device's unique id.
        private Dictionary<string, List<CSSRecordEntry>> m_dicSRecordEntries;

        /// <summary>
        /// These totals are adjusted step by step on each add and remove through SetEnvironment
        /// followed by CalculateState(0), and are never recomputed from scratch.
        /// GetTotalNumberOfSRecordDataBytes sums the stored entries directly instead.
        /// </summary>
        private CSProgressInfo m_piTotal;
        #endregion

        #region Events
        public event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
        #endregion

        #region Properties
        public CSProgressInfo ProgressInfoTotal
        {
            get { return m_piTotal; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="_log">
        /// The logger object
        /// </param>
        /// <param name="_dDefaultTransmissionSpeed">
        /// The default transmission speed
        /// </param>
        public CSSRecordDataContainer(ILogger _log, double _dDefaultTransmissionSpeed = CSDLConst.dDEFAULT_TRANSMISSION_SPEED)
        {
            m_log = _log;

            m_dicSRecordEntries = new Dictionary<string, List<CSSRecordEntry>>();

            m_piTotal = new CSProgressInfo(_dDefaultTransmissionSpeed);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true only when the bytes parse into an S-record. On a parse failure the text in
        /// sMessage is logged, false is returned, and the container and its totals are left
        /// unchanged. Parsing runs inside the lock, so concurrent adds wait for each other's parse
        /// time too.
        /// </summary>
        public bool AddSRecordData(byte[] _abData, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder,
                                   bool _fEtsCommissioning, bool _fIsDowndate)
        {
            // new StackFrame().GetMethod() gives the current method, so the start and end log
            // lines carry this method's name.
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool bCreated = false;

            string sMessage = string.Empty;

            lock (m_lockObject)
            {
                // A null result is treated as a parse failure, and sMessage, passed by ref,
                // supplies the text logged for it.
                ISRecord srec = SRecord.CreateFromData(_abData, ref sMessage);
                if (srec != null)
                {
                    AddSRecordData(srec, _sDeviceId, _eUsage, _bUpdateInterfaceObjectIndex, _nProcessingOrder, _fEtsCommissioning, _fIsDowndate);
                    bCreated = true;
                }
                else
                {
                    m_log.Error("Couldn't create S-record from data. [" + sMessage + "]");
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);

            return bCreated;
        }

        /// <summary>
        /// Needs the caller to hold m_lockObject and takes no lock itself. Existing entries of the
        /// same usage are removed first, so adding Application data twice for one device replaces
        /// the first entry rather than adding a second one.
        /// </summary>
        private void AddSRecordData(ISRecord _srec, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder,
                                    bool _fEtsCommissioning, bool _fIsDowndate)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            bool bDeviceAdded = false;

            List<CSSRecordEntry> lstRecordEntries;

            if (m_dicSRecordEntries.TryGetValue(_sDeviceId, out lstRecordEntries))
            {
                // Passing false keeps the device's list in the dictionary even when this removal
                // empties it. lstRecordEntries therefore stays the stored list that the new entry
                // is appended to; with true the list would leave the dictionary and the new entry
                // would go into a list no longer reachable.
                RemoveSRecordDataByDeviceId(_sDeviceId, _eUsage, false);

                // Counts the device as new again when the removal left its list empty, because
                // that removal already decremented TotalDevices. Example: one device holds a
                // single 100-byte Application entry that is replaced by 150 bytes. The removal
                // gives 0 bytes and 0 devices and empties the list, and this add then sets 150
                // bytes and 1 device.
                bDeviceAdded = (lstRecordEntries.Count == 0);
            }
            else
            {
                lstRecordEntries = new List<CSSRecordEntry>();

                m_dicSRecordEntries.Add(_sDeviceId, lstRecordEntries);

                bDeviceAdded = true;
            }

            // Create S-record entry and add this entry to the list.
            CSSRecordEntry srecordEntry = new CSSRecordEntry(_srec, _sDeviceId, _eUsage, _bUpdateInterfaceObjectIndex, _nProcessingOrder,
                                                             _fEtsCommissioning, _fIsDowndate);

            lstRecordEntries.Add(srecordEntry);

            // The new byte total is the previous running total plus this record's DataSize, not a
            // fresh sum over all entries.
            uint dwTotalBytes = m_piTotal.TotalBytes + _srec.DataSize;
            uint? uqTotalDevices = null;
            if (bDeviceAdded)
            {
                // The device count grows only when the device had no entries left before this add;
                // replacing an entry keeps the count.
                uqTotalDevices = m_piTotal.TotalDevices + 1;
            }
            m_piTotal.SetEnvironment(dwTotalBytes, uqTotalDevices);
            m_piTotal.CalculateState(0);

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <see cref="ISRecordDataContainerMinimal.RemoveSRecordDataByDeviceId(string, EnumUpdateFileUsage, bool)"/>
        public void RemoveSRecordDataByDeviceId(string _sDeviceId, EnumUpdateFileUsage _eUsage, bool _fRemoveDeviceWithNoSRecordEntries = true)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            lock (m_lockObject)
            {
                // Uses the unsorted private lookup. An unknown device id makes the whole call do
                // nothing apart from logging.
                List<CSSRecordEntry> lstRecordEntries = GetSRecordEntriesFromDevice(_sDeviceId);
                if (lstRecordEntries != null)
                {
                    // Adjust total bytes (only for models with one flash memory).
                    foreach (CSSRecordEntry csRecordEntry in lstRecordEntries)
                    {
                        // Only the first entry with this usage is subtracted. AddSRecordData keeps
                        // at most one entry per usage for a device, so that matches what RemoveAll
                        // removes below.
                        if (csRecordEntry.Usage == _eUsage)
                        {
                            uint dwTotalBytes = m_piTotal.TotalBytes - csRecordEntry.SRecord.DataSize;
                            uint? uqTotalDevices = null;
                            // The device count drops only when the matching entry is the device's
                            // sole entry, that is, when this removal empties the list. A device
                            // that keeps entries of other usages stays counted.
                            if (lstRecordEntries.Count == 1)
                            {
                                uqTotalDevices = m_piTotal.TotalDevices - 1;
                            }
                            m_piTotal.SetEnvironment(dwTotalBytes, uqTotalDevices);
                            m_piTotal.CalculateState(0);

                            break;
                        }
                    }

                    // Remove S-record data entry for given ETS device.
                    lstRecordEntries.RemoveAll(entry => entry.Usage == _eUsage);

                    // If there are no more data entries for this device we remove the list too.
                    if (lstRecordEntries.Count == 0 && _fRemoveDeviceWithNoSRecordEntries == true)
                    {
                        // With the flag false an empty list stays under the id, so DeviceExists
                        // still reports true while DeviceHasSRecordEntries reports false.
                        m_dicSRecordEntries.Remove(_sDeviceId);
                    }
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <see cref="ISRecordDataContainerMinimal.RemoveAllSRecordData"/>
        public void RemoveAllSRecordData()
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            lock (m_lockObject)
            {
                // Both totals are set straight to zero instead of being reduced entry by entry.
                m_dicSRecordEntries.Clear();

                uint dwTotalBytes = 0;
                uint dwTotalDevices = 0;
                m_piTotal.SetEnvironment(dwTotalBytes, dwTotalDevices);
                m_piTotal.CalculateState(0);
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <see cref="ISRecordDataContainer.GetSRecordEntryFromDevice(ICSDevice, EnumUpdateFileUsage)"/>
        public CSSRecordEntry GetSRecordEntryFromDevice(ICSDevice _csDevice, EnumUpdateFileUsage _eUsage)
        {
            // Unwraps the ICSDevice to its IDevice and delegates; the IDevice overload does the
            // locking.
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            return GetSRecordEntryFromDevice(_csDevice.Device, _eUsage);
        }

        /// <see cref="ISRecordDataContainer.GetSRecordEntryFromDevice(IDevice, EnumUpdateFileUsage)"/>
        public CSSRecordEntry GetSRecordEntryFromDevice(IDevice _device, EnumUpdateFileUsage _eUsage)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            CSSRecordEntry csRecordEntry = null;

            lock (m_lockObject)
            {
                // The lookup uses IDevice.Id as the dictionary key, matching the device id string
                // given to AddSRecordData.
                csRecordEntry = GetSRecordEntryFromDevice(_device.Id, _eUsage);
            }

            return csRecordEntry;
        }

        /// <summary>
        /// Returns the first entry in list order whose usage matches, or null when the device is
        /// unknown or has no such entry. The caller must hold the lock.
        /// </summary>
        private CSSRecordEntry GetSRecordEntryFromDevice(string _sDeviceId, EnumUpdateFileUsage _eUsage)
        {
            CSSRecordEntry csRecordEntry = null;

            List<CSSRecordEntry> lstRecordEntries = GetSRecordEntriesFromDevice(_sDeviceId);
            if (lstRecordEntries != null)
            {
                foreach (CSSRecordEntry recordEntry in lstRecordEntries)
                {
                    if (recordEntry.Usage == _eUsage)
                    {
                        csRecordEntry = recordEntry;
                        break;
                    }
                }
            }

            return csRecordEntry;
        }

        /// <see cref="ISRecordDataContainer.GetSRecordEntriesFromDevice(ICSDevice, bool)"/>
        public List<CSSRecordEntry> GetSRecordEntriesFromDevice(ICSDevice _csDevice, bool _fSortByProcessingOrder = false)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            return GetSRecordEntriesFromDevice(_csDevice.Device, _fSortByProcessingOrder);
        }

        /// <see cref="ISRecordDataContainer.GetSRecordEntriesFromDevice(IDevice, bool)"/>
        public List<CSSRecordEntry> GetSRecordEntriesFromDevice(IDevice _device, bool _fSortByProcessingOrder = false)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            List<CSSRecordEntry> lstRecordEntries = null;
            lock (m_lockObject)
            {
                // The returned list is the one stored in the dictionary, not a copy. Later add and
                // remove calls can change it once the lock is released.
                lstRecordEntries = GetSRecordEntriesFromDevice(_device.Id, _fSortByProcessingOrder);
            }
            return lstRecordEntries;
        }

        /// <summary>
        /// Returns null for an unknown id and the stored list otherwise. With the flag set the sort
        /// happens in place, so it also changes the order that later unsorted reads and
        /// GetSRecordEntryFromDevice see.
        /// </summary>
        private List<CSSRecordEntry> GetSRecordEntriesFromDevice(string _sDeviceId, bool _fSortByProcessingOrder = false)
        {
            List<CSSRecordEntry> lstRecordEntries = null;
            m_dicSRecordEntries.TryGetValue(_sDeviceId, out lstRecordEntries);

            // Maybe we must sort the entries by processing order.
            if (_fSortByProcessingOrder == true)
            {
                if (lstRecordEntries != null)
                {
                    if (lstRecordEntries.Count > 1)
                    {
                        // List.Sort is not stable, so entries with the same ProcessingOrder can
                        // end up in any order relative to each other. Example: orders 3, 1, 2
                        // become 1, 2, 3.
                        lstRecordEntries.Sort(delegate(CSSRecordEntry _csRecordEntry1, CSSRecordEntry _csRecordEntry2) { return CompareSRecordEntries(_csRecordEntry1, _csRecordEntry2); });
                    }
                }
            }

            return lstRecordEntries;
        }

        /// <summary>
        /// Compare S-record entries by processing order.
        /// </summary>
        /// <param name="_csRecordEntry1">
        /// The first S-record entry
        /// </param>
        /// <param name="_csRecordEntry2">
        /// The second S-record entry
        /// </param>
        /// <returns>
        /// ({(-1) : First entry is before the second.}, {0 : First and second entry are equal.}, {1 : First entry is after the second.})
        /// </returns>
        private int CompareSRecordEntries(CSSRecordEntry _csRecordEntry1, CSSRecordEntry _csRecordEntry2)
        {
            // A null on either side yields 0, the result for equal entries, instead of being
            // dereferenced.
            int nResult = 0;
            if (_csRecordEntry1 == null)
            {
                return nResult;
            }
            if (_csRecordEntry2 == null)
            {
                return nResult;
            }

            // int.CompareTo returns a negative, zero or positive value, not exactly -1 or 1. Sort
            // only uses the sign, so a lower ProcessingOrder comes first.
            nResult = _csRecordEntry1.ProcessingOrder.CompareTo(_csRecordEntry2.ProcessingOrder);

            return nResult;
        }

        /// <see cref="ISRecordDataContainer.DeviceExists(ICSDevice)"/>
        public bool DeviceExists(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            return DeviceExists(_csDevice.Device);
        }

        /// <see cref="ISRecordDataContainer.DeviceExists(IDevice)"/>
        public bool DeviceExists(IDevice _device)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            bool bExists = false;
            lock (m_lockObject)
            {
                // True also for a device whose list was emptied by a removal that kept its key.
                bExists = DeviceExists(_device.Id);
            }
            return bExists;
        }

        private bool DeviceExists(string _sDeviceId)
        {
            return m_dicSRecordEntries.ContainsKey(_sDeviceId);
        }

        /// <see cref="ISRecordDataContainer.DeviceHasSRecordEntries(ICSDevice)"/>
        public bool DeviceHasSRecordEntries(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            return DeviceHasSRecordEntries(_csDevice.Device);
        }

        /// <see cref="ISRecordDataContainer.DeviceHasSRecordEntries(IDevice)"/>
        public bool DeviceHasSRecordEntries(IDevice _device)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            bool bHasSRecordEntries = false;
            lock (m_lockObject)
            {
                bHasSRecordEntries = DeviceHasSRecordEntries(_device.Id);
            }
            return bHasSRecordEntries;
        }

        private bool DeviceHasSRecordEntries(string _sDeviceId)
        {
            List<CSSRecordEntry> lstRecordEntries = GetSRecordEntriesFromDevice(_sDeviceId);
            // Tells apart an id with an empty stored list from an id that has entries.
            return (lstRecordEntries != null && lstRecordEntries.Count > 0);
        }

        /// <see cref="ISRecordDataContainerMinimal.GetTotalNumberOfSRecordDataBytes(Func{bool})"/>
        public ulong GetTotalNumberOfSRecordDataBytes(Func<bool> _fncDoCancel)
        {
            ulong qwTotalBytes = 0;

            lock (m_lockObject)
            {
                // Holds the lock for the whole sum, so adds and removes wait until the sum
                // completes or is cancelled.
                qwTotalBytes = DetermineTotalNumberOfSRecordDataBytes(_fncDoCancel);
            }

            return qwTotalBytes;
        }

        /// <summary>
        /// Sums DataSize over every entry of every device into a ulong, independent of the running
        /// total in m_piTotal. The cancel callback is polled before each device and before each
        /// entry. A cancel returns the partial sum gathered so far. The inner break is followed by
        /// another poll at the next device, which stops the outer loop if the callback still
        /// returns true.
        /// </summary>
        private ulong DetermineTotalNumberOfSRecordDataBytes(Func<bool> _fncDoCancel)
        {
            string sFunctionName = new StackFrame().GetMethod().Name;

            ulong qwTotalBytes = 0;

            foreach (List<CSSRecordEntry> lstRecordEntries in m_dicSRecordEntries.Values)
            {
                if (IsCanceled(_fncDoCancel))
                {
                    break;
                }

                foreach (CSSRecordEntry csRecordEntry in lstRecordEntries)
                {
                    if (IsCanceled(_fncDoCancel))
                    {
                        break;
                    }

                    qwTotalBytes += csRecordEntry.SRecord.DataSize;
                }
            }

            return qwTotalBytes;
        }

        /// <see cref="ISRecordDataContainerMinimal.GetTotalNumberOfBytesForDevice(ICSDevice)"/>
        public uint GetTotalNumberOfBytesForDevice(ICSDevice _csDevice)
        {
            if (_csDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_csDevice"));
            }

            return GetTotalNumberOfBytesForDevice(_csDevice.Device);
        }

        /// <see cref="ISRecordDataContainerMinimal.GetTotalNumberOfBytesForDevice(IDevice)"/>
        public uint GetTotalNumberOfBytesForDevice(IDevice _device)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            return GetTotalNumberOfBytesForDevice(_device.Id);
        }

        /// <see cref="ISRecordDataContainerMinimal.GetTotalNumberOfBytesForDevice(string)"/>
        public uint GetTotalNumberOfBytesForDevice(string _sDeviceId)
        {
            // An unknown id gives 0. This per-device sum is a uint, unlike the ulong used for the
            // total over all devices.
            uint dwTotalBytesForDevice = 0;

            lock (m_lockObject)
            {
                List<CSSRecordEntry> lstRecordEntries = GetSRecordEntriesFromDevice(_sDeviceId);
                if (lstRecordEntries != null)
                {
                    foreach (CSSRecordEntry csRecordEntry in lstRecordEntries)
                    {
                        dwTotalBytesForDevice += csRecordEntry.SRecord.DataSize;
                    }
                }
            }

            return dwTotalBytesForDevice;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises DebugMessageEvent with this container as sender, and does nothing when no handler
        /// is attached.
        /// </summary>
        protected void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            if (DebugMessageEvent != null)
            {
                DebugMessageEvent(this, e);
            }
        }
        #endregion

        #region Private Methods
        private void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
        }
        #endregion
        
        /// <summary>
        /// This method is used to show/print all the values of variable in this S-record data container.
        /// </summary>
        public void ShowDebugInformation()
        {
            // Runs under the lock so the dictionary and its lists can't change while they are
            // being enumerated.
            lock (m_lockObject)
            {
                this.ShowDebugMsg("S-record data container information:");
                this.ShowDebugMsg("------------------------------------");
                this.ShowDebugMsg("Number of devices: {0}", m_dicSRecordEntries.Count);
                this.ShowDebugMsg(string.Empty);

                foreach (KeyValuePair<string, List<CSSRecordEntry>> kvPair in this.m_dicSRecordEntries)
                {
                    string sDeviceId = kvPair.Key;
                    List<CSSRecordEntry> lstRecordEntries = kvPair.Value;
                    this.ShowDebugMsg("S-record data for device:");
                    this.ShowDebugMsg("-------------------------");
                    this.ShowDebugMsg("Device id                 : {0}", sDeviceId);
                    this.ShowDebugMsg("Number of S-record entries: {0}", lstRecordEntries.Count);

                    int nCount = 0;
                    foreach (CSSRecordEntry recordEntry in lstRecordEntries)
                    {
                        nCount++;
                        this.ShowDebugMsg(string.Empty);
                        this.ShowDebugMsg("S-record data entry: {0}", nCount);
                        this.ShowDebugMsg("----------------------");
                        this.ShowDebugMsg("Usage           : {0}", recordEntry.Usage);
                        this.ShowDebugMsg("Processing order: {0}", recordEntry.ProcessingOrder);
                        this.ShowDebugMsg("Object index    : {0}", recordEntry.UpdateInterfaceObjectIndex);
                        this.ShowDebugMsg("Data size       : {0}", recordEntry.SRecord.DataSize);
                        // Only Application and ApplicationAndStack entries also report the
                        // commissioning and downdate flags.
                        if (recordEntry.Usage == EnumUpdateFileUsage.Application || recordEntry.Usage == EnumUpdateFileUsage.ApplicationAndStack)
                        {
                            this.ShowDebugMsg("---------");
                            this.ShowDebugMsg("Ets commisioning: {0}", recordEntry.EtsCommissioning);
                            this.ShowDebugMsg("Is downdate     : {0}", recordEntry.IsDowndate);
                        }

                        this.ShowDebugMsg(string.Empty);
                    }
                }
                this.ShowDebugMsg("-------------------------------------------------");
            }
        }

        /// <summary>
        /// A null callback means the operation is never cancelled.
        /// </summary>
        private bool IsCanceled(Func<bool> _fncDoCancel)
        {
            if (_fncDoCancel != null)
            {
                return _fncDoCancel();
            }
            return false;
        }
    }
}
