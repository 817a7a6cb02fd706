/*
 * Holds the inputs for a download run and the outcome it produces. CSDownloadWorkerArgs bundles
 * the device manager, the target devices and the transfer settings: APDU length, write options,
 * address space, block size, delay and an auto-update flag. The constructor fixes every value
 * except Delay, which also has a setter. CSDownloadWorkerResult splits the devices into a
 * successful and a failed list and carries two flags, all read-only once constructed.
 */
using System.Collections.Generic;

using DranoTra.Ets.Sdk;
using DranoTra.Ets.Sdk.Network;
using Knx.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;

using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
   public class CSDownloadWorkerArgs
    {
        private IDeviceManager m_deviceManager;
        private List<ICSDevice> m_liDevices;
        private int m_nAPDULength;
        private WriteOptions m_eWriteOptionsActive;
        private ResourceAddressSpace m_eResAddrSpaceActive;
        private uint m_nBlockSize;
        private uint m_nDelay;
        private bool m_fDoDownloadAndAutoUpdate;

        public IDeviceManager DeviceManager
        {
            get { return m_deviceManager; }
        }

        public List<ICSDevice> Devices
        {
            get { return m_liDevices; }
        }

        public int APDULength
        {
            get { return m_nAPDULength; }
        }

        public WriteOptions WriteOptionsActive
        {
            get { return m_eWriteOptionsActive; }
        }

        public ResourceAddressSpace ResAddrSpaceActive
        {
            get { return m_eResAddrSpaceActive; }
        }

        public uint BlockSize
        {
            get { return m_nBlockSize; }
        }

        public uint Delay
        {
            get { return m_nDelay; }
            set { m_nDelay = value; }
        }

        public bool DoDownloadAndAutoUpdate
        {
            get { return m_fDoDownloadAndAutoUpdate; }
        }

        /// <summary>
        /// The parameterless constructor yields an empty argument set: no device manager, and a
        /// null device list rather than an empty one. APDU length, block size and delay are zero,
        /// writes skip verification and auto-update is off. The address space is given as a raw
        /// enum value.
        /// </summary>
        public CSDownloadWorkerArgs()
            : this(null, null, 0, WriteOptions.NoVerify, (ResourceAddressSpace)2, 0, 0, false)
        {
        }

        public CSDownloadWorkerArgs(IDeviceManager _deviceManager, List<ICSDevice> _liDevices, int _nAPDULength,
            WriteOptions _eWriteOptionsActive, ResourceAddressSpace _eResAddrSpaceActive,
            uint _nBlockSize, uint _nDelay, bool _fDoDownloadAndAutoUpdate)
        {
            m_deviceManager = _deviceManager;
            m_liDevices = _liDevices;
            m_nAPDULength = _nAPDULength;
            m_eWriteOptionsActive = _eWriteOptionsActive;
            m_eResAddrSpaceActive = _eResAddrSpaceActive;
            m_nBlockSize = _nBlockSize;
            m_nDelay = _nDelay;
            m_fDoDownloadAndAutoUpdate = _fDoDownloadAndAutoUpdate;
        }
    }

    public class CSDownloadWorkerResult
    {
        /// <summary>
        /// Both device lists are stored by reference as passed in, so entries the caller adds or
        /// removes afterwards show up through the properties; readonly only fixes which list object
        /// is held.
        /// </summary>
        private readonly List<ICSDevice> m_liSuccessfulDevices;
        private readonly List<ICSDevice> m_liFailedDevices;
        private readonly bool m_fDoUpdate;
        private readonly bool m_fIsDowndate;

        public List<ICSDevice> SuccessfulDevices
        {
            get { return m_liSuccessfulDevices; }
        }

        public List<ICSDevice> FailedDevices
        {
            get { return m_liFailedDevices; }
        }

        public bool DoUpdate
        {
            get { return m_fDoUpdate; }
        }

        public bool IsDowndate
        {
            get { return m_fIsDowndate; }
        }

        /// <summary>
        /// The two flags are stored exactly as given; nothing here derives them from the device
        /// lists.
        /// </summary>
        public CSDownloadWorkerResult(List<ICSDevice> _liSuccessfulDevices, List<ICSDevice> _liFailedDevices,
            bool _fDoUpdate, bool _fIsDowndate)
        {
            m_liSuccessfulDevices = _liSuccessfulDevices;
            m_liFailedDevices = _liFailedDevices;
            m_fDoUpdate = _fDoUpdate;
            m_fIsDowndate = _fIsDowndate;
        }
    }
}
