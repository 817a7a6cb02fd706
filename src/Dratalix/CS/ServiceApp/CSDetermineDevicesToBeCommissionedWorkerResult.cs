using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// <c>CSDetermineDevicesToBeCommissionedWorkerResult</c> models the result for the determine devices to be commissioned background worker.
    /// </summary>
    public class CSDetermineDevicesToBeCommissionedWorkerResult
    {
        #region members
        /// <summary>
        /// <c>m_fActivationOnly</c> stores if this operation only activates devices, which are installed already.
        /// </summary>
        private bool m_fActivationOnly;

        /// <summary>
        /// <c>m_liDevicesToBeCommissioned</c> stores a list with the cs devices, which are to be commissioned.
        /// </summary>
        private List<ICSDevice> m_liDevicesToBeCommissioned;
        #endregion

        #region properties
        /// <summary>
        /// <c>ActivationOnly</c> defines if this operation only activates devices, which are installed already.
        /// </summary>
        public bool ActivationOnly { get { return m_fActivationOnly; } }

        /// <summary>
        /// <c>DevicesToBeCommissioned</c> defines the cs devices to be commissioned.
        /// </summary>
        public List<ICSDevice> DevicesToBeCommissioned { get { return m_liDevicesToBeCommissioned; } }
        #endregion

        #region constructors/destructors
        /// <summary>
        /// <c>CSDetermineDevicesToBeCommissionedWorkerResult</c> is the default constructor.
        /// </summary>
        public CSDetermineDevicesToBeCommissionedWorkerResult() :
            this(false,
                 new List<ICSDevice>())
        {
        }

        /// <summary>
        /// <c>CSDetermineDevicesToBeCommissionedWorkerResult</c> is the sole constructor.
        /// </summary>
        /// <param name="_fActivationOnly">The activate only flag.</param>
        /// <param name="_liDevicesToBeCommissioned">The device list.</param>
        public CSDetermineDevicesToBeCommissionedWorkerResult(bool _fActivationOnly, List<ICSDevice> _liDevicesToBeCommissioned)
        {
            // The activation flag is copied from the request so completion handlers can tell the
            // two kinds of operation apart.
            m_fActivationOnly = _fActivationOnly;
            // The list is stored by reference, so callers share it.
            m_liDevicesToBeCommissioned = _liDevicesToBeCommissioned;
        }
        #endregion
    }
}
