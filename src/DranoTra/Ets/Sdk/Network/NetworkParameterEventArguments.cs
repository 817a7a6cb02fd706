/*
 * Carries one received network parameter notification as values without setters: two addresses, an
 * object type, a property id, test info and test result bytes, and a system flag. Instances are
 * created from the SDK argument type or from another instance, and both paths copy each field
 * through the main constructor.
 */
using System;

namespace DranoTra.Ets.Sdk.Network
{
    public class NetworkParameterEventArguments : EventArgs
    {
        private ushort m_wSourceAddress;
        private ushort m_wTargetAddress;
        private ushort m_wObjectType;
        private ushort m_wPropertyId;
        private byte[] m_baTestInfo;
        private bool m_fIsSystem;
        private byte[] m_baTestResult;
        #region Constructors/Destructor
        /// <summary>
        /// The default instance uses zeros, false and empty arrays, so its TestInfo and TestResult
        /// are empty rather than null.
        /// </summary>
        public NetworkParameterEventArguments() : this(0, 0, 0, 0, new byte[0], false, new byte[0]) { }
        public NetworkParameterEventArguments(ushort _wSourceAddress, ushort _wTargetAddress, ushort _wObjectType,
            ushort _wPropertyId, byte[] _baTestInfo, bool _fIsSystem, byte[] _baTestResult)
        { m_wSourceAddress = _wSourceAddress; m_wTargetAddress = _wTargetAddress; m_wObjectType = _wObjectType;
            m_wPropertyId = _wPropertyId; m_baTestInfo = _baTestInfo; m_fIsSystem = _fIsSystem; m_baTestResult = _baTestResult;
        }
        /// <summary>
        /// Copies the field values, but the two byte arrays are shared with the source, so changing
        /// their contents affects both instances.
        /// </summary>
        public NetworkParameterEventArguments(NetworkParameterEventArguments _eventArgs) : this(_eventArgs.SourceAddress, _eventArgs.TargetAddress,
            _eventArgs.ObjectType, _eventArgs.PropertyId, _eventArgs.TestInfo, _eventArgs.IsSystem, _eventArgs.TestResult) { }
        /// <summary>
        /// Takes each field from the SDK argument object, which is how NetworkManagementAdapter
        /// converts SDK events. Whether the arrays are shared here depends on what the SDK getters
        /// return.
        /// </summary>
        public NetworkParameterEventArguments(global::Knx.Ets.Sdk.Network.NetworkParameterEventArguments _eventArgs) : this(_eventArgs.SourceAddress,
            _eventArgs.TargetAddress, _eventArgs.ObjectType, _eventArgs.PropertyId, _eventArgs.TestInfo, _eventArgs.IsSystem, _eventArgs.TestResult) { }
        #endregion

        public ushort SourceAddress { get { return m_wSourceAddress; } }
        public ushort TargetAddress { get { return m_wTargetAddress; } }
        public ushort ObjectType { get { return m_wObjectType; } }
        public ushort PropertyId { get { return m_wPropertyId; } }
        /// <summary>
        /// Exposes the stored array itself, so callers can change its contents even though the
        /// property has no setter.
        /// </summary>
        public byte[] TestInfo { get { return m_baTestInfo; } }
        public bool IsSystem { get { return m_fIsSystem; } }
        public byte[] TestResult { get { return m_baTestResult; } }
    }
}
