using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// <c>CSDetermineDevicesToBeCommissionedWorkerArgs</c> is the argument class for the determine devices to be commissioned background worker.
    /// </summary>
    public class CSDetermineDevicesToBeCommissionedWorkerArgs
    {
        #region members
        /// <summary>
        /// <c>m_liDevices</c> stores a list with the cs devices, which are to be checked.
        /// </summary>
        private List<ICSDevice> m_liDevices;

        /// <summary>
        /// <c>m_wSelectedFirmwareVersion</c> stores the selected firmware version.
        /// </summary>
        private ushort m_wSelectedFirmwareVersion;

        /// <summary>
        /// <c>m_fUseLatestVersion</c> stores if the selected devices are to be updated to the latest firmware version.
        /// </summary>
        private bool m_fUseLatestVersion;

        /// <summary>
        /// <c>m_fActivationOnly</c> stores if the operation to be executed is for activation only.
        /// </summary>
        private bool m_fActivationOnly;
        #endregion

        #region properties
        /// <summary>
        /// <c>Devices</c> defines the cs devices to be commissioned.
        /// </summary>
        public List<ICSDevice> Devices { get { return m_liDevices; } }

        /// <summary>
        /// <c>SelectedFirmwareVersion</c> defines the selected firmware version.
        /// </summary>
        public ushort SelectedFirmwareVersion { get { return m_wSelectedFirmwareVersion; } }

        /// <summary>
        /// <c>UseLatestVersion</c> defines if the selected devices are to be updated to the latest firmware version.
        /// </summary>
        public bool UseLatestVersion { get { return m_fUseLatestVersion; } }

        /// <summary>
        /// <c>ActivationOnly</c> defines if the operation to be executed is for activation only.
        /// </summary>
        public bool ActivationOnly { get { return m_fActivationOnly; } }
        #endregion

        #region constructors/destructors
        /// <summary>
        /// <c>CSDetermineDevicesToBeCommissionedWorkerArgs</c> is the default constructor.
        /// </summary>
        public CSDetermineDevicesToBeCommissionedWorkerArgs() :
            this(new List<ICSDevice>(),
                 0xFFFF,
                 false,
                 false)
        {

        }

        /// <summary>
        /// <c>CSDetermineDevicesToBeCommissionedWorkerArgs</c> is the sole constructor.
        /// </summary>
        /// <param name="_liDevices">The device list.</param>
        /// <param name="_wSelectedFirmwareVersion">The selected firmware version.</param>
        /// <param name="_fUseLatestVersion">The flag for the update to the latest firmware version.</param>
        /// <param name="_fActivationOnly">The flag to execute an operation for activation only.</param>
        public CSDetermineDevicesToBeCommissionedWorkerArgs(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly)
        {
            // The list is stored by reference, not copied.
            m_liDevices = _liDevices;
            // 0xFFFF in the default constructor marks that no version was selected.
            m_wSelectedFirmwareVersion = _wSelectedFirmwareVersion;
            m_fUseLatestVersion = _fUseLatestVersion;
            m_fActivationOnly = _fActivationOnly;
        }
        #endregion
    }
}
