using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// One message per connection: the sender connects, writes the message and closes its sending side; the
    /// server reads up to that end, passes the message to the callback, writes the callback's reply and closes.
    /// </summary>
    public class TcpServer
    {
        /// <summary>
        /// Called for each message with the sender's address and port; returns the reply bytes, or null for none.
        /// </summary>
        public delegate byte[] DelegateMessage(IPAddress _address, int _nPort, byte[] _baMessage);

        #region Fields
        private TcpListener m_tcpListener;
        private IPAddress m_peerAddress;
        private DelegateMessage m_callback;
        private volatile bool m_fClosing;
        #endregion Fields

        #region Events
        public event EventHandler<DebugMessageEventArgs> DebugMessage;
        #endregion Events

        #region Public Methods
        /// <summary>
        /// Listens on all local addresses at _nListenPort in a background thread and serves connections coming
        /// from _address only, each in a pool thread.
        /// </summary>
        public void StartServer(IPAddress _address, int _nListenPort, DelegateMessage _callback)
        {
            m_peerAddress = _address;
            m_callback = _callback;
            m_fClosing = false;
            m_tcpListener = new TcpListener(IPAddress.Any, _nListenPort);
            m_tcpListener.Start();

            Thread u_thread = new Thread(AcceptLoop);
            u_thread.IsBackground = true;
            u_thread.Name = "TcpServer " + _nListenPort;
            u_thread.Start(m_tcpListener);
        }

        /// <summary>
        /// Connects to _address:_nPort, sends _baData and reads the reply until the server closes.
        /// </summary>
        public bool SendMessage(IPAddress _address, int _nPort, byte[] _baData, ref string _sError)
        {
            try
            {
                using (TcpClient u_tcpClient = new TcpClient())
                {
                    u_tcpClient.SendTimeout = LVConstants.nReceiveServerWaitTime;
                    u_tcpClient.ReceiveTimeout = LVConstants.nReceiveServerWaitTime;
                    u_tcpClient.Connect(_address, _nPort);
                    NetworkStream u_stream = u_tcpClient.GetStream();
                    u_stream.Write(_baData, 0, _baData.Length);
                    u_tcpClient.Client.Shutdown(SocketShutdown.Send);
                    ReadToEnd(u_stream);
                }
                return true;
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException)
            {
                _sError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Stops listening; connections being served are finished.
        /// </summary>
        public void CloseConnection()
        {
            m_fClosing = true;
            if (m_tcpListener != null)
            {
                m_tcpListener.Stop();
                m_tcpListener = null;
            }
        }
        #endregion Public Methods

        #region Private Methods
        private void AcceptLoop(object _tcpListener)
        {
            TcpListener u_tcpListener = (TcpListener)_tcpListener;
            while (true)
            {
                TcpClient u_tcpClient;
                try
                {
                    u_tcpClient = u_tcpListener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    if (!m_fClosing)
                        FireDebugMessage("TCP Annahme beendet: " + ex.Message);
                    return;
                }

                ThreadPool.QueueUserWorkItem(ServeConnection, u_tcpClient);
            }
        }

        private void ServeConnection(object _tcpClient)
        {
            using (TcpClient u_tcpClient = (TcpClient)_tcpClient)
            {
                try
                {
                    IPEndPoint u_remote = (IPEndPoint)u_tcpClient.Client.RemoteEndPoint;
                    if (!u_remote.Address.Equals(m_peerAddress))
                    {
                        FireDebugMessage("TCP Verbindung von " + u_remote.Address + " abgewiesen");
                        return;
                    }
                    u_tcpClient.SendTimeout = LVConstants.nReceiveServerWaitTime;
                    u_tcpClient.ReceiveTimeout = LVConstants.nReceiveServerWaitTime;
                    NetworkStream u_stream = u_tcpClient.GetStream();
                    byte[] baReply = m_callback(u_remote.Address, u_remote.Port, ReadToEnd(u_stream));
                    if (baReply != null)
                        u_stream.Write(baReply, 0, baReply.Length);
                }
                catch (Exception ex)
                {
                    FireDebugMessage("Fehler bei TCP Nachricht: " + ex.Message);
                }
            }
        }

        private static byte[] ReadToEnd(Stream _stream)
        {
            using (MemoryStream u_buffer = new MemoryStream())
            {
                _stream.CopyTo(u_buffer);
                return u_buffer.ToArray();
            }
        }

        private void FireDebugMessage(string _sMessage)
        {
            DebugMessage?.Invoke(this, new DebugMessageEventArgs(_sMessage));
        }
        #endregion Private Methods
    }
}
