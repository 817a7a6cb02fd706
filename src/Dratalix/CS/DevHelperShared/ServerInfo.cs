using System.Net;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// A server that answered the broadcast question: its address and the identifier it sent.
    /// Two infos are equal when address and identifier are equal.
    /// </summary>
    public class ServerInfo
    {
        #region Fields
        private readonly IPAddress m_ipAddress;
        private readonly string m_sIdentifier;
        #endregion Fields

        #region Constructor
        public ServerInfo(IPAddress _ipAddress, string _sIdentifier)
        {
            m_ipAddress = _ipAddress;
            m_sIdentifier = _sIdentifier;
        }
        #endregion Constructor

        #region Properties
        public IPAddress IPAddress => m_ipAddress;
        #endregion Properties

        #region Overrides
        public override bool Equals(object _obj)
        {
            ServerInfo u_other = _obj as ServerInfo;
            return u_other != null
                && object.Equals(m_ipAddress, u_other.m_ipAddress)
                && m_sIdentifier == u_other.m_sIdentifier;
        }

        public override int GetHashCode()
        {
            return (m_ipAddress == null ? 0 : m_ipAddress.GetHashCode())
                ^ (m_sIdentifier == null ? 0 : m_sIdentifier.GetHashCode());
        }
        #endregion Overrides
    }
}
