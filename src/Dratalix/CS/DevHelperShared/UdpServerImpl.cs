using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// Receives datagrams on a port (all local addresses, so broadcasts arrive too) in a background thread and
    /// hands each to the callback; a reply string that is not empty goes back to the sender as UTF-8.
    /// </summary>
    public class UdpServerImpl
    {
        /// <summary>
        /// Called for each datagram with the sender's address and port; returns the reply, or null for none.
        /// </summary>
        public delegate string DelegateMessage(IPAddress _address, int _nPort, byte[] _baMessage);

        #region Fields
        private UdpClient m_udpClient;
        private DelegateMessage m_callback;
        private volatile bool m_fClosing;
        #endregion Fields

        #region Events
        public event EventHandler<DebugMessageEventArgs> DebugMessage;
        #endregion Events

        #region Public Methods
        public void StartServer(int _nListenPort, DelegateMessage _callback)
        {
            m_callback = _callback;
            m_fClosing = false;
            m_udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, _nListenPort));

            Thread u_thread = new Thread(ReceiveLoop);
            u_thread.IsBackground = true;
            u_thread.Name = "UdpServer " + _nListenPort;
            u_thread.Start(m_udpClient);
        }

        /// <summary>
        /// Closes the socket, which ends the receive thread. May be called from within the callback.
        /// </summary>
        public void CloseConnection()
        {
            m_fClosing = true;
            if (m_udpClient != null)
            {
                m_udpClient.Close();
                m_udpClient = null;
            }
        }
        #endregion Public Methods

        #region Private Methods
        private void ReceiveLoop(object _udpClient)
        {
            UdpClient u_udpClient = (UdpClient)_udpClient;
            while (true)
            {
                IPEndPoint u_remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] baMessage;
                try
                {
                    baMessage = u_udpClient.Receive(ref u_remote);
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    if (!m_fClosing)
                        FireDebugMessage("UDP Empfang beendet: " + ex.Message);
                    return;
                }

                try
                {
                    string sReply = m_callback(u_remote.Address, u_remote.Port, baMessage);
                    if (!string.IsNullOrEmpty(sReply))
                    {
                        byte[] baReply = Encoding.UTF8.GetBytes(sReply);
                        u_udpClient.Send(baReply, baReply.Length, u_remote);
                    }
                }
                catch (Exception ex)
                {
                    FireDebugMessage("Fehler bei UDP Nachricht von " + u_remote + ": " + ex.Message);
                }
            }
        }

        private void FireDebugMessage(string _sMessage)
        {
            DebugMessage?.Invoke(this, new DebugMessageEventArgs(_sMessage));
        }
        #endregion Private Methods
    }
}
