using System.Net;
using System.Net.Sockets;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// Sends single datagrams, each from a short-lived socket.
    /// </summary>
    public class UdpClientImpl
    {
        #region Public Methods
        public void Send(byte[] _baData, IPAddress _address, int _nPort)
        {
            using (UdpClient u_udpClient = new UdpClient())
            {
                u_udpClient.Send(_baData, _baData.Length, new IPEndPoint(_address, _nPort));
            }
        }

        /// <summary>
        /// With _fLocal the packet goes to the loopback address only, otherwise to the limited broadcast address.
        /// </summary>
        public void SendBroadcastPacket(int _nPort, byte[] _baData, bool _fLocal)
        {
            if (_fLocal)
            {
                Send(_baData, IPAddress.Loopback, _nPort);
                return;
            }
            using (UdpClient u_udpClient = new UdpClient())
            {
                u_udpClient.EnableBroadcast = true;
                u_udpClient.Send(_baData, _baData.Length, new IPEndPoint(IPAddress.Broadcast, _nPort));
            }
        }
        #endregion Public Methods
    }
}
