// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Knx.Ets.Common.Types;
using Knx.Ets.Common.Types.Enumerations;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// A device on the stand-in bus, answering device management as a real device would: interface object
    /// properties per (object index, property id), a memory image, load state machines, the update control
    /// function property and restart. Attach it to a project device with Device.BusDevice. Thread-safe.
    /// </summary>
    public class SimulatedBusDevice
    {
        #region Constants

        private const byte bPID_OBJECT_NAME = 0x02;
        private const byte bPID_LOAD_STATE_CONTROL = 0x05;
        private const byte bPID_TABLE_REFERENCE = 0x07;
        private const byte bPID_SERIAL_NUMBER = 0x0B;
        private const byte bPID_MANUFACTURER_ID = 0x0C;
        private const byte bPID_PROGRAM_VERSION = 0x0D;
        private const byte bPID_VERSION = 0x19;
        private const byte bPID_IO_LIST = 0x47;
        private const byte bPID_HARDWARE_TYPE = 0x4E;
        private const byte bPID_SW_VERSION = 0xC9;
        private const byte bPID_SCHEMA_VERSION = 0xCA;
        private const byte bPID_HARDWARE_REFERENCE = 0xCB;
        private const byte bPID_UPDATE_CONTROL = 0xCE;
        private const byte bLOAD_EVENT_START_LOADING = 1;
        private const byte bLOAD_EVENT_LOAD_COMPLETED = 2;
        private const byte bLOAD_EVENT_ADDITIONAL = 3;
        private const byte bLOAD_EVENT_UNLOAD = 4;
        private const byte bADDITIONAL_ALLOCATION = 0x0B;
        private const byte bSTATE_UNLOADED = 0;
        private const byte bSTATE_LOADED = 1;
        private const byte bSTATE_LOADING = 2;
        private const byte bSTATE_ERROR = 3;
        private const byte bUPDATE_CONTROL_ACTIVATE = 1;
        private const byte bUPDATE_CONTROL_FACTORY_RESET = 2;
        private const byte bRESULT_SUCCESS = 0x00;
        private const byte bRESULT_NOTHING_LOADED = 0x01;
        private const byte bRESULT_UNKNOWN_COMMAND = 0xFF;
        private const ushort wIO_TYPE_UPDATE = 55555;
        /// <summary>Base address an allocation (load event 3, 0x0B) puts into PID 7 of the object.</summary>
        private const uint dwALLOCATION_BASE_ADDRESS = 0x4000;
        /// <summary>Bus time of a written byte (TP1, 9600 bit/s: about 1 ms), so a download runs at bus speed.</summary>
        private const int nWRITE_MEMORY_MS_PER_BYTE = 1;

        #endregion

        #region Fields

        private readonly object m_lock = new object();
        private readonly Dictionary<ushort, PropType> m_dictPropertyTypes = new Dictionary<ushort, PropType>();
        private readonly Dictionary<ushort, byte[]> m_dictPropertyValues = new Dictionary<ushort, byte[]>();
        private readonly Dictionary<uint, byte> m_dictMemory = new Dictionary<uint, byte>();
        private readonly Dictionary<byte, ushort> m_dictImageVersions = new Dictionary<byte, ushort>();
        private readonly Dictionary<byte, byte[]> m_dictImageAppSwVersions = new Dictionary<byte, byte[]>();
        private readonly Dictionary<byte, byte[]> m_dictLoadedAppSwVersions = new Dictionary<byte, byte[]>();
        private readonly HashSet<byte> m_hsPendingActivation = new HashSet<byte>();

        #endregion

        #region Setup

        /// <summary>
        /// A device with mask version _wMaskVersion (e.g. 0x07B0) and no interface objects yet.
        /// </summary>
        public SimulatedBusDevice(ushort _wMaskVersion)
        {
            MaskVersion = _wMaskVersion;
            MaxApduLength = 254;
            IsReachable = true;
        }

        /// <summary>Mask version reported by the device descriptor.</summary>
        public ushort MaskVersion { get; }
        /// <summary>Largest APDU the device accepts.</summary>
        public int MaxApduLength { get; }
        /// <summary>False: the device does not answer (Connect and every access throw).</summary>
        public bool IsReachable { get; set; }
        /// <summary>Load event (1-4) the device refuses: it answers Error (3) and enters that state. 0 = none.</summary>
        public byte RefusedLoadEvent { get; set; }
        /// <summary>Restarts received.</summary>
        public int RestartCount { get; private set; }
        /// <summary>Factory resets received (update control 00 00 02).</summary>
        public int FactoryResetCount { get; private set; }

        /// <summary>
        /// Sets (or replaces) a property; _eType gives its element size (e.g. PDT_UNSIGNED_INT: 2 bytes per element).
        /// </summary>
        public void SetProperty(byte _bObjectIndex, byte _bPropertyId, PropType _eType, byte[] _baValue)
        {
            lock (m_lock)
            {
                m_dictPropertyTypes[Key(_bObjectIndex, _bPropertyId)] = _eType;
                m_dictPropertyValues[Key(_bObjectIndex, _bPropertyId)] = (byte[])_baValue.Clone();
            }
        }

        /// <summary>
        /// The stored bytes of a property, or null.
        /// </summary>
        public byte[] GetProperty(byte _bObjectIndex, byte _bPropertyId)
        {
            lock (m_lock)
            {
                byte[] u_baValue;
                return m_dictPropertyValues.TryGetValue(Key(_bObjectIndex, _bPropertyId), out u_baValue) ? (byte[])u_baValue.Clone() : null;
            }
        }

        /// <summary>
        /// Sets the version that an image loaded into update object _bObjectIndex reports (the add-in never sends
        /// it): on LoadCompleted it becomes the object's PID 0x19; once activated and restarted also the running
        /// version (object 0 PID 0x19), with major, minor, 0 of the version as application part of PID 0xC9.
        /// </summary>
        public void SetImageVersion(byte _bObjectIndex, ushort _wVersion)
        {
            lock (m_lock)
            {
                m_dictImageVersions[_bObjectIndex] = _wVersion;
                m_dictImageAppSwVersions[_bObjectIndex] = new byte[] { (byte)(_wVersion >> 8), (byte)_wVersion, 0 };
            }
        }

        /// <summary>
        /// Sets the device up as a firmware-updatable device: device object 0 (manufacturer, hardware type, serial
        /// number, running version, software version, schema version 1, hardware reference ending in
        /// _bHardwareVersion, IO list 0,1,2,3,4,55555,55555), object 4 (program version of the application) and the
        /// update objects 5 ("APP_UPDATE", application and stack) and 6 ("UPDATER"), both loaded with the given
        /// versions; allocations answer 0x4000.
        /// </summary>
        public void SetUpUpdateDevice(ushort _wManufacturerId, byte[] _baHardwareType, ushort _wApplicationNumber, byte _bApplicationVersion,
            ushort _wRunningVersion, ushort _wAppObjectVersion, ushort _wUpdaterObjectVersion, byte _bHardwareVersion = 0)
        {
            SetProperty(0, bPID_MANUFACTURER_ID, PropType.PDT_UNSIGNED_INT, Word(_wManufacturerId));
            SetProperty(0, bPID_HARDWARE_TYPE, PropType.PDT_GENERIC_06, _baHardwareType);
            SetProperty(0, bPID_SERIAL_NUMBER, PropType.PDT_GENERIC_06, new byte[] { (byte)(_wManufacturerId >> 8), (byte)_wManufacturerId, 0, 0, 0, 1 });
            SetProperty(0, bPID_VERSION, PropType.PDT_VERSION, Word(_wRunningVersion));
            SetProperty(0, bPID_SW_VERSION, PropType.PDT_GENERIC_10, new byte[] { 1, 0, 0, (byte)(_wRunningVersion >> 8), (byte)_wRunningVersion, 0, 0, 0, 0, 1 });
            SetProperty(0, bPID_SCHEMA_VERSION, PropType.PDT_UNSIGNED_INT, Word(1));
            SetProperty(0, bPID_HARDWARE_REFERENCE, PropType.PDT_GENERIC_08, new byte[] { 0, 0, 0, 0, 0, 0, 0, _bHardwareVersion });
            SetProperty(0, bPID_IO_LIST, PropType.PDT_UNSIGNED_INT, new ushort[] { 0, 1, 2, 3, 4, wIO_TYPE_UPDATE, wIO_TYPE_UPDATE }.SelectMany(Word).ToArray());
            SetProperty(4, bPID_PROGRAM_VERSION, PropType.PDT_GENERIC_05, Word(_wManufacturerId).Concat(Word(_wApplicationNumber)).Concat(new[] { _bApplicationVersion }).ToArray());
            SetUpUpdateObject(5, "APP_UPDATE", _wAppObjectVersion);
            SetUpUpdateObject(6, "UPDATER", _wUpdaterObjectVersion);
        }

        /// <summary>
        /// _nLength bytes of the memory image from _dwAddress; bytes never written read 0xFF.
        /// </summary>
        public byte[] ReadMemory(uint _dwAddress, int _nLength)
        {
            lock (m_lock)
            {
                byte u_bValue;
                return Enumerable.Range(0, _nLength).Select(i => m_dictMemory.TryGetValue(_dwAddress + (uint)i, out u_bValue) ? u_bValue : (byte)0xFF).ToArray();
            }
        }

        private void SetUpUpdateObject(byte _bObjectIndex, string _sName, ushort _wVersion)
        {
            SetProperty(_bObjectIndex, bPID_OBJECT_NAME, PropType.PDT_UNSIGNED_CHAR, Encoding.ASCII.GetBytes(_sName.PadRight(13)));
            SetProperty(_bObjectIndex, bPID_LOAD_STATE_CONTROL, PropType.PDT_CONTROL, new[] { bSTATE_LOADED });
            SetProperty(_bObjectIndex, bPID_VERSION, PropType.PDT_VERSION, Word(_wVersion));
            SetProperty(_bObjectIndex, bPID_TABLE_REFERENCE, PropType.PDT_UNSIGNED_LONG, DWord(dwALLOCATION_BASE_ADDRESS));
        }

        #endregion

        #region Bus side (called by DeviceManagement)

        /// <summary>
        /// Elements _wStartElement.._wStartElement+_wCount-1 (1-based) as stored; element 0 is the element count
        /// (2 bytes). A short value gives fewer bytes, as a device would.
        /// </summary>
        internal byte[] ReadProperty(byte _bObjectIndex, byte _bPropertyId, ushort _wStartElement, ushort _wCount)
        {
            lock (m_lock)
            {
                byte[] u_baValue = GetStoredValue(_bObjectIndex, _bPropertyId);
                int u_nElementSize = GetElementSize(_bObjectIndex, _bPropertyId);
                if (_wStartElement == 0)
                {
                    return Word((ushort)(u_baValue.Length / u_nElementSize));
                }
                int u_nOffset = (_wStartElement - 1) * u_nElementSize;
                if (u_nOffset >= u_baValue.Length)
                {
                    throw new InvalidOperationException(string.Format("Property {0}/{1}: element {2} does not exist.", _bObjectIndex, _bPropertyId, _wStartElement));
                }
                return u_baValue.Skip(u_nOffset).Take(_wCount * u_nElementSize).ToArray();
            }
        }

        internal PropertyDescriptor ReadPropertyDescriptor(byte _bObjectIndex, byte _bPropertyId)
        {
            lock (m_lock)
            {
                byte[] u_baValue = GetStoredValue(_bObjectIndex, _bPropertyId);
                bool u_fWritable = _bPropertyId == bPID_LOAD_STATE_CONTROL;
                return new PropertyDescriptor(_bPropertyId, m_dictPropertyTypes[Key(_bObjectIndex, _bPropertyId)],
                    (ushort)(u_baValue.Length / GetElementSize(_bObjectIndex, _bPropertyId)), (byte)(u_fWritable ? 0x33 : 0x30), u_fWritable);
            }
        }

        /// <summary>
        /// Load state machine of an object (write of PID 5, 10 bytes: event, then event data); answers the new state.
        /// </summary>
        internal byte WriteLoadStateControl(byte _bObjectIndex, byte[] _baData)
        {
            lock (m_lock)
            {
                byte u_bState = GetStoredValue(_bObjectIndex, bPID_LOAD_STATE_CONTROL)[0];
                byte u_bEvent = _baData[0];
                if ((RefusedLoadEvent != 0) && (u_bEvent == RefusedLoadEvent))
                {
                    u_bState = bSTATE_ERROR;
                }
                else if (u_bEvent == bLOAD_EVENT_START_LOADING)
                {
                    u_bState = bSTATE_LOADING;
                }
                else if (u_bEvent == bLOAD_EVENT_UNLOAD)
                {
                    u_bState = bSTATE_UNLOADED;
                    m_hsPendingActivation.Remove(_bObjectIndex);
                }
                else if ((u_bEvent == bLOAD_EVENT_LOAD_COMPLETED) && (u_bState == bSTATE_LOADING))
                {
                    u_bState = bSTATE_LOADED;
                    if (m_dictImageVersions.ContainsKey(_bObjectIndex))
                    {
                        m_dictPropertyValues[Key(_bObjectIndex, bPID_VERSION)] = Word(m_dictImageVersions[_bObjectIndex]);
                        m_dictPropertyTypes[Key(_bObjectIndex, bPID_VERSION)] = PropType.PDT_VERSION;
                        m_dictLoadedAppSwVersions[_bObjectIndex] = m_dictImageAppSwVersions[_bObjectIndex];
                    }
                }
                else if ((u_bEvent == bLOAD_EVENT_ADDITIONAL) && (u_bState == bSTATE_LOADING) && (_baData.Length >= 6) && (_baData[1] == bADDITIONAL_ALLOCATION))
                {
                    m_dictPropertyValues[Key(_bObjectIndex, bPID_TABLE_REFERENCE)] = DWord(dwALLOCATION_BASE_ADDRESS);
                    m_dictPropertyTypes[Key(_bObjectIndex, bPID_TABLE_REFERENCE)] = PropType.PDT_UNSIGNED_LONG;
                }
                else
                {
                    u_bState = bSTATE_ERROR;
                }
                m_dictPropertyValues[Key(_bObjectIndex, bPID_LOAD_STATE_CONTROL)] = new[] { u_bState };
                return u_bState;
            }
        }

        /// <summary>
        /// Update control (function property 0xCE, data 00 00 cmd): 1 marks the loaded image of the object for
        /// activation at the next restart, 2 is a factory reset. Answers the return code.
        /// </summary>
        internal byte InvokeUpdateControl(byte _bObjectIndex, byte[] _baData)
        {
            lock (m_lock)
            {
                byte u_bState = GetStoredValue(_bObjectIndex, bPID_LOAD_STATE_CONTROL)[0];
                byte u_bCommand = _baData[_baData.Length - 1];
                if (u_bCommand == bUPDATE_CONTROL_FACTORY_RESET)
                {
                    FactoryResetCount++;
                    return bRESULT_SUCCESS;
                }
                if (u_bCommand != bUPDATE_CONTROL_ACTIVATE)
                {
                    return bRESULT_UNKNOWN_COMMAND;
                }
                if (u_bState != bSTATE_LOADED)
                {
                    return bRESULT_NOTHING_LOADED;
                }
                m_hsPendingActivation.Add(_bObjectIndex);
                return bRESULT_SUCCESS;
            }
        }

        internal void WriteMemory(uint _dwAddress, byte[] _baData, byte[] _baMask)
        {
            System.Threading.Thread.Sleep(_baData.Length * nWRITE_MEMORY_MS_PER_BYTE);
            lock (m_lock)
            {
                for (int i = 0; i < _baData.Length; i++)
                {
                    byte u_bOld;
                    u_bOld = m_dictMemory.TryGetValue(_dwAddress + (uint)i, out u_bOld) ? u_bOld : (byte)0xFF;
                    byte u_bMask = (_baMask != null) && (i < _baMask.Length) ? _baMask[i] : (byte)0xFF;
                    m_dictMemory[_dwAddress + (uint)i] = (byte)((u_bOld & ~u_bMask) | (_baData[i] & u_bMask));
                }
            }
        }

        /// <summary>
        /// Restart: an image marked for activation and still loaded becomes the running firmware (object 0 PID
        /// 0x19 and the application part of PID 0xC9).
        /// </summary>
        internal void Restart()
        {
            lock (m_lock)
            {
                RestartCount++;
                foreach (byte u_bObjectIndex in m_hsPendingActivation)
                {
                    if (GetStoredValue(u_bObjectIndex, bPID_LOAD_STATE_CONTROL)[0] != bSTATE_LOADED)
                    {
                        continue;
                    }
                    m_dictPropertyValues[Key(0, bPID_VERSION)] = (byte[])GetStoredValue(u_bObjectIndex, bPID_VERSION).Clone();
                    byte[] u_baAppSwVersion;
                    byte[] u_baSwVersion;
                    if (m_dictLoadedAppSwVersions.TryGetValue(u_bObjectIndex, out u_baAppSwVersion) && m_dictPropertyValues.TryGetValue(Key(0, bPID_SW_VERSION), out u_baSwVersion) && (u_baSwVersion.Length >= 6))
                    {
                        Array.Copy(u_baAppSwVersion, 0, u_baSwVersion, 3, 3);
                    }
                }
                m_hsPendingActivation.Clear();
            }
        }

        #endregion

        #region Helpers

        private byte[] GetStoredValue(byte _bObjectIndex, byte _bPropertyId)
        {
            byte[] u_baValue;
            if (!m_dictPropertyValues.TryGetValue(Key(_bObjectIndex, _bPropertyId), out u_baValue))
            {
                throw new InvalidOperationException(string.Format("Property {0}/{1} does not exist.", _bObjectIndex, _bPropertyId));
            }
            return u_baValue;
        }

        private int GetElementSize(byte _bObjectIndex, byte _bPropertyId)
        {
            return PropTypeExtension.GetByteCountForReadAccess(m_dictPropertyTypes[Key(_bObjectIndex, _bPropertyId)]);
        }

        private static ushort Key(byte _bObjectIndex, byte _bPropertyId) { return (ushort)((_bObjectIndex << 8) | _bPropertyId); }

        private static byte[] Word(ushort _wValue)
        {
            return new[] { (byte)(_wValue >> 8), (byte)_wValue };
        }

        private static byte[] DWord(uint _dwValue)
        {
            return new[] { (byte)(_dwValue >> 24), (byte)(_dwValue >> 16), (byte)(_dwValue >> 8), (byte)_dwValue };
        }

        #endregion
    }
}
