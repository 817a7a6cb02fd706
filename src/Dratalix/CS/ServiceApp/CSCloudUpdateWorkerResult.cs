/*
 * Holds the outcome of a cloud update run: values are set only through the constructors and read
 * back through getter-only properties.
 */
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>CSCloudUpdateWorkerResult</c> models a result for the cloud update.
    /// </summary>
    public class CSCloudUpdateWorkerResult
    {
        private bool m_fSuccess;
        private string m_sLastError;
        private CSECloudUpdateState m_eCloudUpdateState;
        /// <summary>
        /// Null when no update time is known, as with the parameterless constructor.
        /// </summary>
        private DateTime? m_dtnOfUpdate;
        /// <summary>
        /// Stored and returned by reference, so UpdateContainerFiles hands out the same list the
        /// constructor received.
        /// </summary>
        private List<IUpdateContainerFile> m_liUpdateContainerFiles;

        /// <summary>
        /// <c>Success</c> defines, if something worked out.
        /// </summary>
        public bool Success { get { return m_fSuccess; } }

        /// <summary>
        /// <c>LastError</c> defines, what last error occured.
        /// </summary>
        public string LastError { get { return m_sLastError; } }

        public CSECloudUpdateState CloudUpdateState { get { return m_eCloudUpdateState; } }

        public DateTime? DateTimeOfUpdate { get { return m_dtnOfUpdate; } }

        public List<IUpdateContainerFile> UpdateContainerFiles { get { return m_liUpdateContainerFiles; } }

        /// <summary>
        /// Describes a failed result in unknown state: false, empty error text, cusUnknown, and
        /// null time and file list.
        /// </summary>
        public CSCloudUpdateWorkerResult() :
            this(false, string.Empty, CSECloudUpdateState.cusUnknown, null, null)
        {
        }

        /// <summary>
        /// No argument is checked; nulls are stored as given.
        /// </summary>
        public CSCloudUpdateWorkerResult(bool _fSuccess, string _sLastError, CSECloudUpdateState _eCloudUpdateState, DateTime? _dtnOfUpdate, List<IUpdateContainerFile> _liUpdateContainerFiles)
        {
            m_fSuccess = _fSuccess;
            m_sLastError = _sLastError;
            m_eCloudUpdateState = _eCloudUpdateState;
            m_dtnOfUpdate = _dtnOfUpdate;
            m_liUpdateContainerFiles = _liUpdateContainerFiles;
        }
    }
}
