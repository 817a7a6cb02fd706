/*
 * Runs a two-party link in which one side is client and the other server: they find each other
 * over UDP and then exchange command messages over TCP. A client broadcasts BROADCAST_QUESTION,
 * collects BROADCAST_ANSWER replies until its wait timer elapses, reports them through
 * ListOfServersComplete, and the caller picks one with StartConnectionWithDesiredServer. The
 * chosen server replies AUTORIZE_ACCEPTED, after which both sides record the peer address, start
 * TCP and enter Operation. The mode and state fields, shared by both receive delegates, decide how
 * each incoming message is handled, and CLOSE_CONNECTION over UDP ends the link.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// Handles one link at a time. m_eCommunicationMode says which side this instance plays and
    /// m_eCommunicationState how far the handshake has got. The UDP and TCP receive delegates
    /// switch on both before acting, and the send methods check the state.
    /// </summary>
    public class CommunicationIP
    {
        /// <summary>
        /// Goes out in BROADCAST_QUESTION and BROADCAST_ANSWER, so each side learns the other's
        /// identifier, and into the connection-established text.
        /// </summary>
        private readonly string m_sIdentifier;

        /// <summary>
        /// Null until StartCommunicationAsClient creates it. In client Searching state, each
        /// BROADCAST_ANSWER adds the sender's address and identifier, so a server that answers
        /// twice is listed twice. The same list object goes to ListOfServersComplete handlers and
        /// is later emptied by StartConnectionWithDesiredServer.
        /// </summary>
        private List<ServerInfo> m_ListOfPossibleServers;

        /// <summary>
        /// Created only in client mode and null otherwise. TerminateServerWaitTimer checks for null
        /// so it can run in either mode.
        /// </summary>
        private System.Timers.Timer m_ServerWaitTimer;

        private UdpServerImpl m_UdpServer;
        private UdpServerImpl.DelegateMessage m_resDelegateUdp;
        private UdpClientImpl m_UdpClient;
        /// <summary>
        /// The UDP ports are swapped between the modes so that each side sends to the port the
        /// other listens on. The server listens on nUDP_REMOTEPORT and sends to nUDP_PORT, and the
        /// client does the reverse.
        /// </summary>
        private int m_UdpSendPort;
        private int m_UdpListenPort;

        private TcpServer m_TcpServer;
        private TcpServer.DelegateMessage m_resDelegateTcp;

        /// <summary>
        /// The TCP ports use the same swap. The server listens on nTCP_REMOTEPORT and sends to
        /// nTCP_PORT, and the client does the reverse.
        /// </summary>
        private int m_TcpSendPort;
        private int m_TcpListenPort;
        /// <summary>
        /// Address of the accepted peer. It is only ever assigned IPAddress.None or the sender of a
        /// completed handshake, so None means no peer is recorded. It is set on AUTORIZE_SELECTED
        /// or AUTORIZE_ACCEPTED, reset after CLOSE_CONNECTION is sent, and every TCP send needs it.
        /// </summary>
        private System.Net.IPAddress m_actualCommunicationAddress = System.Net.IPAddress.None;

        /// <summary>
        /// When true, a server whose peer sends CLOSE_CONNECTION closes and immediately starts
        /// again as a server. A client is not restarted either way.
        /// </summary>
        private bool m_fAutoRestartServerMode;

        private uint m_nFunctioncCounter;

        public string Identifier => m_sIdentifier;
        public bool AutoRestartServerMode
        {
            get { return m_fAutoRestartServerMode; }
            set { m_fAutoRestartServerMode = value; }
        }

        /// <summary>
        /// Increments before returning, so the first read after construction gives 1 and the next
        /// gives 2. Every Send method that reads it uses up a number, even if the send then fails.
        /// </summary>
        private uint FunctionCounter => ++m_nFunctioncCounter;

        public EnumCommunicationMode CommunicationMode => m_eCommunicationMode;

        /// <summary>
        /// Raises CommunicationStateChanged only on a real change. Setting Searching while already
        /// Searching raises nothing.
        /// </summary>
        public EnumCommunicationState CommunicationState
        {
            get { return m_eCommunicationState; }
            private set
            {
                if (m_eCommunicationState != value)
                {
                    m_eCommunicationState = value;
                    FireCommunicationStateChangedEvent(new CommunicationStateChangedEventArgs(m_eCommunicationState));
                }
            }
        }

        private EnumCommunicationMode m_eCommunicationMode = EnumCommunicationMode.Unknown;
        private EnumCommunicationState m_eCommunicationState = EnumCommunicationState.NotConnected;

        /// <summary>
        /// Only the UDP delegate is bound here. The TCP delegate is bound by the two Start methods,
        /// and the server list stays null until a client search begins.
        /// </summary>
        public CommunicationIP(string _sIdentifier)
        {
            m_sIdentifier = _sIdentifier;
            m_nFunctioncCounter = 0;
            m_ListOfPossibleServers = null;
            m_resDelegateUdp = IncommingMessageUdp;
        }

        /// <summary>
        /// The Fire methods are protected virtual so a subclass can intercept them, except those
        /// for CountDevices and ReportDevices, which are private. Each one raises its event on
        /// whatever thread delivered the message.
        /// </summary>
        protected virtual void FireDebugMessageEvent(DebugMessageEventArgs e)
        {
            DebugMessage?.Invoke(this, e);
        }

        public event EventHandler<DebugMessageEventArgs> DebugMessage;

        protected virtual void FireCommunicationStateChangedEvent(CommunicationStateChangedEventArgs e)
        {
            CommunicationStateChanged?.Invoke(this, e);
        }

        public event EventHandler<CommunicationStateChangedEventArgs> CommunicationStateChanged;

        protected virtual void FireListOfServersCompleteEvent(ListOfServersCompleteEventArgs e)
        {
            ListOfServersComplete?.Invoke(this, e);
        }

        public event EventHandler<ListOfServersCompleteEventArgs> ListOfServersComplete;

        protected virtual void FireCmdConnectionEstablishedReceivedEvent(CmdConnectionEstablishedEventArgs e)
        {
            CmdConnectionEstablished?.Invoke(this, e);
        }

        public event EventHandler<CmdConnectionEstablishedEventArgs> CmdConnectionEstablished;

        protected virtual void FireCmdLogMessageReceivedEvent(CmdLogMessageEventArgs e)
        {
            CmdLogMessage?.Invoke(this, e);
        }

        public event EventHandler<CmdLogMessageEventArgs> CmdLogMessage;

        protected virtual void FireCmdAckFunctionReceivedEvent(CmdAcknowledgeFunctionEventArgs e)
        {
            CmdAckMessage?.Invoke(this, e);
        }

        public event EventHandler<CmdAcknowledgeFunctionEventArgs> CmdAckMessage;

        protected virtual void FireCmdAdvertiseButtonReceivedEvent(CmdAdvertiseButtonEventArgs e)
        {
            CmdAdvertiseButton?.Invoke(this, e);
        }

        public event EventHandler<CmdAdvertiseButtonEventArgs> CmdAdvertiseButton;

        protected virtual void FireCmdAdvertiseComboBoxReceivedEvent(CmdAdvertiseComboBoxEventArgs e)
        {
            CmdAdvertiseComboBox?.Invoke(this, e);
        }

        public event EventHandler<CmdAdvertiseComboBoxEventArgs> CmdAdvertiseComboBox;

        private void FireCmdCountDevicesReceivedEvent(CmdCountDevicesEventArgs e)
        {
            CmdCountDevices?.Invoke(this, e);
        }

        public event EventHandler<CmdCountDevicesEventArgs> CmdCountDevices;

        private void FireCmdReportDevicesReceivedEvent(CmdReportDevicesEventArgs e)
        {
            CmdReportDevices?.Invoke(this, e);
        }

        public event EventHandler<CmdReportDevicesEventArgs> CmdReportDevices;

        protected virtual void FireCmdExecuteButtonClickReceivedEvent(CmdExecuteButtonClickEventArgs e)
        {
            CmdExecuteButtonClick?.Invoke(this, e);
        }

        public event EventHandler<CmdExecuteButtonClickEventArgs> CmdExecuteButtonClick;

        protected virtual void FireCmdExecuteButtonTextChangedReceivedEvent(CmdExecuteButtonTextChangedEventArgs e)
        {
            CmdExecuteButtonTextChanged?.Invoke(this, e);
        }

        public event EventHandler<CmdExecuteButtonTextChangedEventArgs> CmdExecuteButtonTextChanged;

        protected virtual void FireCmdExecuteComboBoxSelIndexChangedReceivedEvent(CmdExecuteComboBoxSelIndexChangedEventArgs e)
        {
            CmdExecuteComboBoxSelIndexChanged?.Invoke(this, e);
        }

        public event EventHandler<CmdExecuteComboBoxSelIndexChangedEventArgs> CmdExecuteComboBoxSelIndexChanged;

        protected virtual void FireCmdExecuteComboBoxItemsChangedReceivedEvent(CmdExecuteComboBoxItemsChangedEventArgs e)
        {
            CmdExecuteComboBoxItemsChanged?.Invoke(this, e);
        }

        public event EventHandler<CmdExecuteComboBoxItemsChangedEventArgs> CmdExecuteComboBoxItemsChanged;

        /// <summary>
        /// Prepares the server side. It listens for UDP broadcasts in Searching state, and the TCP
        /// server object is created but not started until a client sends AUTORIZE_SELECTED. No wait
        /// timer is created, so only a client ever gives up on a search.
        /// </summary>
        public void StartCommunicationAsServer()
        {
            m_eCommunicationMode = EnumCommunicationMode.Server;
            CommunicationState = EnumCommunicationState.Searching;

            m_UdpSendPort = LVConstants.nUDP_PORT;
            m_UdpListenPort = LVConstants.nUDP_REMOTEPORT;
            m_UdpServer = new UdpServerImpl();
            m_UdpServer.DebugMessage += On_m_UdpServer_DebugMessage;
            // The listener must be running before the state can advance, since BROADCAST_QUESTION
            // is only seen through m_resDelegateUdp.
            m_UdpServer.StartServer(m_UdpListenPort, m_resDelegateUdp);
            ShowDebugMsg("UDP Server (Port {0}) gestartet", m_UdpListenPort);

            m_UdpClient = new UdpClientImpl();
            ShowDebugMsg("UDP Client (Port {0}) gestartet", m_UdpSendPort);

            m_TcpSendPort = LVConstants.nTCP_PORT;
            m_TcpListenPort = LVConstants.nTCP_REMOTEPORT;
            m_TcpServer = new TcpServer();
            m_TcpServer.DebugMessage += On_m_TcpServer_DebugMessage;
            // The delegate has to be bound before IncommingMessageUdp passes it to
            // m_TcpServer.StartServer when the handshake completes.
            m_resDelegateTcp = IncommingMessageTcp;
        }

        /// <summary>
        /// Starts a client search. It listens for UDP answers, broadcasts its identifier, then
        /// starts the wait timer, whose tick either reports the gathered servers or closes
        /// everything. _fLocal is passed through to SendBroadcastPacket unchanged.
        /// </summary>
        public void StartCommunicationAsClient(bool _fLocal)
        {
            // The timer is created first so that StartServerWaitTimer below has an instance to
            // start.
            InitServerWaitTimer();

            m_eCommunicationMode = EnumCommunicationMode.Client;
            CommunicationState = EnumCommunicationState.Searching;

            m_UdpSendPort = LVConstants.nUDP_REMOTEPORT;
            m_UdpListenPort = LVConstants.nUDP_PORT;
            m_UdpServer = new UdpServerImpl();
            m_UdpServer.DebugMessage += On_m_UdpServer_DebugMessage;
            m_UdpServer.StartServer(m_UdpListenPort, m_resDelegateUdp);
            ShowDebugMsg("UDP Server (Port {0}) gestartet", m_UdpListenPort);

            m_UdpClient = new UdpClientImpl();
            ShowDebugMsg("UDP Client (Port {0}) gestartet", m_UdpSendPort);

            m_TcpSendPort = LVConstants.nTCP_REMOTEPORT;
            m_TcpListenPort = LVConstants.nTCP_PORT;
            m_TcpServer = new TcpServer();
            m_TcpServer.DebugMessage += On_m_TcpServer_DebugMessage;
            m_resDelegateTcp = IncommingMessageTcp;

            // A fresh list for each search, which must exist before the broadcast goes out because
            // BROADCAST_ANSWER replies are added to it.
            m_ListOfPossibleServers = new List<ServerInfo>();

            MessageIP msgToSend = new MessageIP("BROADCAST_QUESTION", new string[] { m_sIdentifier });
            m_UdpClient.SendBroadcastPacket(m_UdpSendPort, msgToSend.ToByteArray(), _fLocal);
            ShowDebugMsg("Sende UDP BC Port: {0}, Inhalt:\r\n{1}", m_UdpSendPort, msgToSend.ToString());
            // Started only after the broadcast is sent, so the full interval counts from the
            // question.
            StartServerWaitTimer();
        }

        /// <summary>
        /// Debug text from the UDP and TCP servers is forwarded unchanged through this instance's
        /// DebugMessage event.
        /// </summary>
        private void On_m_UdpServer_DebugMessage(object sender, DebugMessageEventArgs e)
        {
            FireDebugMessageEvent(e);
        }

        private void On_m_TcpServer_DebugMessage(object sender, DebugMessageEventArgs e)
        {
            FireDebugMessageEvent(e);
        }

        /// <summary>
        /// Resets mode and state first, so that both receive delegates ignore any message arriving
        /// during the shutdown: Unknown mode breaks out of their switches. It then stops the timer,
        /// closes UDP, which also tells the peer, and finally closes TCP.
        /// </summary>
        public void CloseCommunication()
        {
            m_eCommunicationMode = EnumCommunicationMode.Unknown;
            CommunicationState = EnumCommunicationState.NotConnected;

            TerminateServerWaitTimer();

            // UDP is closed before TCP. The CLOSE_CONNECTION notice uses the UDP client and the
            // recorded peer address, not the TCP server.
            CloseCommunicationUDP();
            CloseCommunicationIP();
        }

        private void CloseCommunicationIP()
        {
            if (m_TcpServer != null)
            {
                m_TcpServer.CloseConnection();

                m_TcpServer.DebugMessage -= On_m_TcpServer_DebugMessage;
                m_TcpServer = null;
            }
            // Logged even when there was no TCP server to close.
            ShowDebugMsg("TCP Server (Port {0}) beendet", m_TcpListenPort);
        }

        /// <summary>
        /// Stops the UDP listener, then, if a peer was recorded, sends it CLOSE_CONNECTION on
        /// m_UdpSendPort and forgets its address, so the next session starts with no peer.
        /// </summary>
        private void CloseCommunicationUDP()
        {
            if (m_UdpServer != null)
            {
                m_UdpServer.CloseConnection();

                m_UdpServer.DebugMessage -= On_m_UdpServer_DebugMessage;
                m_UdpServer = null;
            }
            ShowDebugMsg("UDP Server (Port {0}) beendet", m_UdpListenPort);

            if (m_UdpClient != null)
            {
                MessageIP msgToSend = new MessageIP("CLOSE_CONNECTION", new string[] { "" });
                // During a search no peer has been accepted yet, so nothing is sent and the client
                // is just dropped.
                if (m_actualCommunicationAddress != System.Net.IPAddress.None)
                {
                    m_UdpClient.Send(msgToSend.ToByteArray(),
                        m_actualCommunicationAddress,
                        m_UdpSendPort);
                    m_actualCommunicationAddress = System.Net.IPAddress.None;
                }

                m_UdpClient = null;
            }
            ShowDebugMsg("UDP Client (Port {0}) beendet", m_UdpSendPort);
        }

        /// <summary>
        /// Sends only when the state is Operation and a peer address is recorded. Otherwise it
        /// returns false with sError set. For example, a call made in Connecting state gives "keine
        /// gültige Verbindung" and nothing reaches the TCP server. A failure from
        /// m_TcpServer.SendMessage leaves its own error text in sError.
        /// </summary>
        private bool SendTCPMessage(MessageIP _message, ref string sError)
        {
            bool fDone = false;
            sError = string.Empty;

            if (m_eCommunicationState == EnumCommunicationState.Operation)
            {
                if (m_actualCommunicationAddress != System.Net.IPAddress.None)
                {

                    if (m_TcpServer.SendMessage(m_actualCommunicationAddress, m_TcpSendPort, _message.ToByteArray(), ref sError))
                    {
                        fDone = true;
                    }
                    else
                    {
                        ShowDebugMsg(
                            "TCP Nachricht NICHT gesendet! IP: {0}:{1}, Inhalt:\r\n{2}, Fehler:\r\n{3}",
                            m_actualCommunicationAddress.ToString(),
                            m_TcpSendPort,
                            _message.ToString(),
                            sError);
                    }
                }
                else sError = "keine gültige IP Adresse";
            }
            else sError = "keine gültige Verbindung";

            // All three kinds of failure end up in this one debug line, which carries the error
            // text.
            if (!fDone)
                ShowDebugMsg("Nachricht konnte nicht gesendet werden. Info: {0}", sError);

            return fDone;
        }

        public bool SendMessageConnectionEstablished(ref string _sError)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdConnectionEstablishedEventArgs(string.Format(
                    "{0} auf {1}",
                    m_sIdentifier,
                    m_actualCommunicationAddress.ToString())));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// The parameters are passed to CmdLogMessageEventArgs as given. The receiving side raises
        /// CmdLogMessage with them.
        /// </summary>
        public bool SendMessageLog(ref string _sError, params string[] _parameters)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdLogMessageEventArgs(_parameters));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// _nAckFunctionCounter names the function being acknowledged, which is the counter the
        /// peer sent with it. The message also gets a new counter of its own from FunctionCounter.
        /// </summary>
        public bool SendMessageAck(ref string _sError, string _sType, string _sName, uint _nAckFunctionCounter, bool _fOK)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdAcknowledgeFunctionEventArgs(_sType, _sName, FunctionCounter, _nAckFunctionCounter, _fOK));
            return SendTCPMessage(msg, ref _sError);
        }

        public bool SendMessageCountDevices(ref string _sError)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdCountDevicesEventArgs());
            return SendTCPMessage(msg, ref _sError);
        }

        public bool SendMessageReportDevices(ref string _sError, uint _nCountDevices)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdReportDevicesEventArgs(_nCountDevices));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// Sends the button's name and its current Content as text. Content must not be null, since
        /// ToString is called on it.
        /// </summary>
        public bool SendMessageAdvertiseButton(ref string _sError, Button _btn)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdAdvertiseButtonEventArgs("Button", _btn.Name, FunctionCounter, _btn.Content.ToString()));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// Each item is cast to ComboBoxItem by the foreach, so any other kind of item throws
        /// InvalidCastException. An empty ComboBox gives an empty list, and SelectedIndex is -1
        /// when nothing is selected.
        /// </summary>
        public bool SendMessageAdvertiseComboBox(ref string _sError, ComboBox _cb)
        {
            _sError = string.Empty;
            List<string> items = new List<string>();
            foreach (ComboBoxItem item in _cb.Items)
                items.Add(item.Content.ToString());

            MessageIP msg = new MessageIP(
                new CmdAdvertiseComboBoxEventArgs("ComboBox", _cb.Name, FunctionCounter, _cb.SelectedIndex, items));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// The type strings "Button" and "ComboBox" written by these send methods are the ones
        /// IsButton and IsComboBox test for on the receiving side.
        /// </summary>
        public bool SendMessageExecuteButtonClick(ref string _sError, string _sName, List<string> _additionalInfo)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdExecuteButtonClickEventArgs("Button", _sName, FunctionCounter, _additionalInfo));
            return SendTCPMessage(msg, ref _sError);
        }

        public bool SendMessageExecuteButtonTextChanged(ref string _sError, Button _btn)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdExecuteButtonTextChangedEventArgs("Button", _btn.Name, FunctionCounter, _btn.Content.ToString()));
            return SendTCPMessage(msg, ref _sError);
        }

        public bool SendMessageExecuteComboBoxSelIndexChanged(ref string _sError, string _sName, int _nSelectedIndex)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdExecuteComboBoxSelIndexChangedEventArgs("ComboBox", _sName, FunctionCounter, _nSelectedIndex));
            return SendTCPMessage(msg, ref _sError);
        }

        public bool SendMessageExecuteComboBoxItemsChanged(ref string _sError, string _sName, List<string> _items)
        {
            _sError = string.Empty;
            MessageIP msg = new MessageIP(
                new CmdExecuteComboBoxItemsChangedEventArgs("ComboBox", _sName, FunctionCounter, _items));
            return SendTCPMessage(msg, ref _sError);
        }

        /// <summary>
        /// Answers every server collected in the search. Each entry equal to the chosen one gets
        /// AUTORIZE_SELECTED and the state moves to Connecting, while every other entry gets
        /// AUTORIZE_REJECTED. If nothing matches, all are rejected and the state stays Searching.
        /// </summary>
        public void StartConnectionWithDesiredServer(ServerInfo _serverInfo)
        {
            foreach (ServerInfo si in m_ListOfPossibleServers)
            {
                if (si.Equals(_serverInfo))
                {
                    StartConnectionWithServer(si);
                }
                else
                {
                    RejectConnectionWithServer(si);
                }
            }
            // Clears the same list object held in the ListOfServersComplete event args, so a
            // handler that kept ServerInfoList will find it empty afterwards.
            m_ListOfPossibleServers.Clear();
        }

        private void StartConnectionWithServer(ServerInfo _serverInfo)
        {
            // Set before sending so that the server's AUTORIZE_ACCEPTED reply lands in the
            // client's Connecting branch.
            CommunicationState = EnumCommunicationState.Connecting;
            MessageIP msgToSend = new MessageIP("AUTORIZE_SELECTED", new string[] { "" });
            m_UdpClient.Send(msgToSend.ToByteArray(),
                _serverInfo.IPAddress,
                m_UdpSendPort);
            ShowDebugMsg("UDP Antwort auf Verbindungsanfrage senden! IP: {0}:{1}, Inhalt: {2}",
                _serverInfo.IPAddress.ToString(),
                m_UdpSendPort,
                msgToSend.Command);
        }

        /// <summary>
        /// A server receiving this goes back from Connecting to Searching and will answer the next
        /// broadcast.
        /// </summary>
        private void RejectConnectionWithServer(ServerInfo _serverInfo)
        {
            MessageIP msgToSend = new MessageIP("AUTORIZE_REJECTED", new string[] { "" });
            m_UdpClient.Send(msgToSend.ToByteArray(),
                _serverInfo.IPAddress,
                m_UdpSendPort);
            ShowDebugMsg("UDP Antwort auf Verbindungsanfrage senden! IP: {0}:{1}, Inhalt: {2}",
                _serverInfo.IPAddress.ToString(),
                m_UdpSendPort,
                msgToSend.Command);
        }

        /// <summary>
        /// Acts only when the sender is the current peer and the command is CLOSE_CONNECTION.
        /// Anything else received over UDP in Operation state is ignored.
        /// </summary>
        private void CheckForConnectionTermination(System.Net.IPAddress address, int port, MessageIP incomingMsg)
        {
            if (address.Equals(m_actualCommunicationAddress) && incomingMsg.Command == "CLOSE_CONNECTION")
            {
                ShowDebugMsg("UDP Frage auf Verbindungsabbruch erhalten! IP: {0}:{1}, Inhalt: {2}",
                    address.ToString(),
                    port,
                    incomingMsg.Command);
                if (m_fAutoRestartServerMode)
                {
                    // Saved because CloseCommunication resets the mode to Unknown, and the restart
                    // decision needs the old value.
                    EnumCommunicationMode eCommunicationMode = m_eCommunicationMode;

                    // CloseCommunication sends CLOSE_CONNECTION back to the peer. By then the peer
                    // has already reset its own mode to Unknown, so it ignores the reply.
                    CloseCommunication();

                    // Only a server restarts and goes back to waiting for broadcasts. A client
                    // stays closed and would have to search again.
                    if (eCommunicationMode == EnumCommunicationMode.Server)
                    {
                        StartCommunicationAsServer();
                    }

                    ShowDebugMsg("Aktuelle Verbindung wird getrennt. Warten auf neue Verbindung");
                }
                else
                {
                    CloseCommunication();

                    ShowDebugMsg("Verbindungsabbruch auf Wunsch der Gegenstelle");
                }
            }
        }

        private void InitServerWaitTimer()
        {
            m_ServerWaitTimer = new System.Timers.Timer();
            m_ServerWaitTimer.Elapsed += On_m_ServerWaitTimer_Tick;
            m_ServerWaitTimer.Interval = LVConstants.nReceiveServerWaitTime; // 10 Sec
        }

        /// <summary>
        /// Must follow InitServerWaitTimer, because m_ServerWaitTimer is null before it.
        /// </summary>
        private void StartServerWaitTimer()
        {
            m_ServerWaitTimer.Start();
            ShowDebugMsg("ServerWaitTimer gestartet um {0}, Interval: {1}", DateTime.Now.ToString("T"), m_ServerWaitTimer.Interval);
        }

        /// <summary>
        /// Also runs in server mode, where no timer exists, hence the null check.
        /// </summary>
        private void TerminateServerWaitTimer()
        {
            if (m_ServerWaitTimer != null)
            {
                m_ServerWaitTimer.Stop();
                m_ServerWaitTimer = null;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread, since no SynchronizingObject is set. That means
        /// ListOfServersComplete handlers run off the UI thread. Stop is needed because a
        /// System.Timers.Timer repeats by default. If no server answered, the search is abandoned
        /// through CloseCommunication.
        /// </summary>
        private void On_m_ServerWaitTimer_Tick(object sender, EventArgs e)
        {
            ShowDebugMsg("ServerWaitTimer abgelaufen!");
            (sender as System.Timers.Timer).Stop();

            if (m_ListOfPossibleServers.Count > 0)
            {
                FireListOfServersCompleteEvent(new ListOfServersCompleteEventArgs(m_ListOfPossibleServers));
            }
            else
            {
                ShowDebugMsg("Kein Server hat geantwortet");
                CloseCommunication();
            }
        }

        // Delegate UDP Nachricht
        private string IncommingMessageUdp(System.Net.IPAddress address,
                                          int port,
                                          byte[] incMsg)
        {
            // Parses each UDP datagram, then acts by mode and state. A client in Searching
            // collects answers and completes on AUTORIZE_ACCEPTED once in Connecting. A server in
            // Searching answers broadcasts and, once in Connecting, accepts or rejects. Both watch
            // for CLOSE_CONNECTION in Operation. Other states and Unknown mode drop the message,
            // and it always returns null.
            MessageIP incomingMsg = new MessageIP(incMsg);

            ShowDebugMsg("Empfange UDP Nachricht. IP: {0}:{1}, Inhalt:\r\n{2}",
                address.ToString(),
                port,
                incomingMsg.ToString());

            switch (m_eCommunicationMode)
            {
                case (EnumCommunicationMode.Client):
                    switch (m_eCommunicationState)
                    {
                        case (EnumCommunicationState.NotConnected):
                            // do nothing
                            break;
                        case (EnumCommunicationState.Disconnecting):
                            break;
                        case (EnumCommunicationState.Searching):
                            if (incomingMsg.Command == "BROADCAST_ANSWER")
                            {
                                ShowDebugMsg("UDP Antwort auf Verbindungsanfrage erhalten! IP: {0}:{1}, Inhalt: {2}",
                                address.ToString(),
                                port,
                                incomingMsg.Command);
                                // Parameters[0] is the identifier the server put into its
                                // BROADCAST_ANSWER.
                                m_ListOfPossibleServers.Add(new ServerInfo(address, incomingMsg.Parameters[0]));
                            }
                            break;
                        case (EnumCommunicationState.Connecting):
                            if (incomingMsg.Command == "AUTORIZE_ACCEPTED")
                            {
                                ShowDebugMsg("UDP Antwort auf TCP Verbindungsaufbau erhalten! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    port,
                                    incomingMsg.Command);

                                // The address is recorded and TCP started before entering
                                // Operation, since SendTCPMessage needs both.
                                m_actualCommunicationAddress = address;
                                ShowDebugMsg("Starte TCP Kommunikation ! IP: {0}",
                                    address.ToString());

                                m_TcpServer.StartServer(m_actualCommunicationAddress, m_TcpListenPort, m_resDelegateTcp);
                                ShowDebugMsg("Starte TCP Server IP: {0}:{1}",
                                    address.ToString(), m_TcpListenPort);

                                // Must come before SendMessageConnectionEstablished, which refuses
                                // to send in any other state.
                                CommunicationState = EnumCommunicationState.Operation;

                                // Blocks the thread that delivered this datagram for 2000 ms. The
                                // server sends AUTORIZE_ACCEPTED before the client has started its
                                // own TCP listener, so sending at once could reach the client's
                                // TCP port before it listens.
                                int nDelayTime = 2000;
                                ShowDebugMsg("Warte {0} ms", nDelayTime);
                                System.Threading.Thread.Sleep(nDelayTime);

                                ShowDebugMsg("...beendet");
                                string sError = string.Empty;
                                
                                // The result and error are not checked. A failed send shows up
                                // only in the debug output.
                                SendMessageConnectionEstablished(ref sError);
                            }
                            break;
                        case (EnumCommunicationState.Operation):
                            CheckForConnectionTermination(address, port, incomingMsg);
                            break;
                        default:
                            string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                            ShowDebugMsg(sEM);
                            throw new InvalidOperationException(sEM);
                    }
                    break;
                case (EnumCommunicationMode.Server):
                    switch (m_eCommunicationState)
                    {
                        case (EnumCommunicationState.NotConnected):
                            // do nothing
                            break;
                        case (EnumCommunicationState.Disconnecting):
                            break;
                        case (EnumCommunicationState.Searching):
                            if (incomingMsg.Command == "BROADCAST_QUESTION")
                            {
                                ShowDebugMsg("UDP Brodacast Frage auf Verbindung erhalten! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    port,
                                    incomingMsg.Command);
                                // The server answers with its own identifier and moves to
                                // Connecting straight away. Further BROADCAST_QUESTIONs, from any
                                // client, are then ignored until it is rejected or closed.
                                MessageIP msgToSend = new MessageIP("BROADCAST_ANSWER", new string[] { m_sIdentifier });
                                m_UdpClient.Send(msgToSend.ToByteArray(),
                                    address,
                                    m_UdpSendPort);
                                CommunicationState = EnumCommunicationState.Connecting;
                                ShowDebugMsg("UDP Antwort auf Verbindungsanfrage senden! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    m_UdpSendPort,
                                    msgToSend.Command);
                            }
                            break;
                        case (EnumCommunicationState.Connecting):
                            // The sender's address is not compared with the client that asked, so
                            // whoever sends AUTORIZE_SELECTED here becomes the peer.
                            if (incomingMsg.Command == "AUTORIZE_SELECTED")
                            {
                                ShowDebugMsg("UDP Frage auf Verbindung erhalten! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    port,
                                    incomingMsg.Command);
                                // The acceptance goes out before the server's TCP listener starts.
                                // The client then starts its own listener and sleeps in the same
                                // way before sending its connection-established message.
                                MessageIP msgToSend = new MessageIP("AUTORIZE_ACCEPTED", new string[] { "" });
                                m_UdpClient.Send(msgToSend.ToByteArray(),
                                    address,
                                    m_UdpSendPort);
                                ShowDebugMsg("UDP Antwort Verbindungsbestätigung senden! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    m_UdpSendPort,
                                    msgToSend.Command);

                                m_actualCommunicationAddress = address;
                                ShowDebugMsg("Starte TCP Kommunikation ! IP: {0}",
                                    address.ToString());

                                m_TcpServer.StartServer(m_actualCommunicationAddress, m_TcpListenPort, m_resDelegateTcp);
                                ShowDebugMsg("Starte TCP Server IP: {0}:{1}",
                                    address.ToString(), m_TcpListenPort);

                                CommunicationState = EnumCommunicationState.Operation;

                                int nDelayTime = 2000;
                                ShowDebugMsg("Warte {0} ms", nDelayTime);
                                System.Threading.Thread.Sleep(nDelayTime);

                                ShowDebugMsg("...beendet");
                                string sError = string.Empty;
                                
                                SendMessageConnectionEstablished(ref sError);
                            }

                            // Checked after the AUTORIZE_SELECTED block. Once accepted, the state
                            // is Operation, and this rejection path only resets a server still in
                            // Connecting.
                            if (incomingMsg.Command == "AUTORIZE_REJECTED")
                            {
                                ShowDebugMsg("UDP Ablehnung auf Verbindung erhalten! IP: {0}:{1}, Inhalt: {2}",
                                    address.ToString(),
                                    port,
                                    incomingMsg.Command);
                                CommunicationState = EnumCommunicationState.Searching;
                                ShowDebugMsg("Warten auf Verbindung wird fortgesetzt");
                            }
                            break;
                        case (EnumCommunicationState.Operation):
                            CheckForConnectionTermination(address, port, incomingMsg);
                            break;
                        default:
                            string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                            ShowDebugMsg(sEM);
                            throw new InvalidOperationException(sEM);
                    }
                    break;
                case (EnumCommunicationMode.Unknown):
                    break;
                default:
                {
                    string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                    ShowDebugMsg(sEM);
                    throw new InvalidOperationException(sEM);
                }
            }
            return null;
        }

        // Delegate TCP Nachricht
        private byte[] IncommingMessageTcp(System.Net.IPAddress address,
                                          int port,
                                          byte[] incMsg)
        {
            // TCP messages are dispatched only in Operation state. In any other state they are
            // parsed and dropped, and the method always returns null.
            MessageIP incomingMsg = new MessageIP(incMsg);
            int nRemotePort = port;
            int nLocalPort = m_TcpListenPort;

            switch (m_eCommunicationMode)
            {
                case (EnumCommunicationMode.Client):
                    switch (m_eCommunicationState)
                    {
                        case (EnumCommunicationState.NotConnected):
                            // do nothing
                            break;
                        case (EnumCommunicationState.Searching):
                            break;
                        case (EnumCommunicationState.Connecting):
                            break;
                        case (EnumCommunicationState.Disconnecting):
                            break;
                        case (EnumCommunicationState.Operation):
                            ProcessTcpMessage(incomingMsg);
                            break;
                        default:
                            string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                            ShowDebugMsg(sEM);
                            throw new InvalidOperationException(sEM);
                    }
                    break;
                case (EnumCommunicationMode.Server):
                    switch (m_eCommunicationState)
                    {
                        case (EnumCommunicationState.NotConnected):
                            // do nothing
                            break;
                        case (EnumCommunicationState.Searching):
                            break;
                        case (EnumCommunicationState.Connecting):
                            break;
                        case (EnumCommunicationState.Disconnecting):
                            break;
                        case (EnumCommunicationState.Operation):
                            ProcessTcpMessage(incomingMsg);
                            break;
                        default:
                            string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                            ShowDebugMsg(sEM);
                            throw new InvalidOperationException(sEM);
                    }
                    break;
                case (EnumCommunicationMode.Unknown):
                    break;
                default:
                {
                    string sEM = string.Format("Invalid value for enum '{0}': {1}", "EnumCommunicationMode", m_eCommunicationMode);
                    ShowDebugMsg(sEM);
                    throw new InvalidOperationException(sEM);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each known command string to its conversion method and event. A null result means
        /// the conversion failed, so no event is raised for it. An unknown command is only logged.
        /// </summary>
        private void ProcessTcpMessage(MessageIP msg)
        {
            string sError = string.Empty;

            switch (msg.Command)
            {
                case "CONNECTION_ESTABLISHED":
                    CmdConnectionEstablishedEventArgs cce = msg.ToCmdConnectionEstablishedEventArgs(ref sError);
                    if (cce == null) break;
                    FireCmdConnectionEstablishedReceivedEvent(cce);
                    break;
                case "LOG_MESSAGE":
                    CmdLogMessageEventArgs lm = msg.ToCmdLogMessageEventArgs(ref sError);
                    if (lm == null) break;
                    FireCmdLogMessageReceivedEvent(lm);
                    break;
                case "ACK_MESSAGE":
                    CmdAcknowledgeFunctionEventArgs cmdAck = msg.ToCmdAcknowledgeFunctionEventArgs(ref sError);
                    if (cmdAck == null) break;
                    FireCmdAckFunctionReceivedEvent(cmdAck);
                    break;
                case "COUNTDEVICES_MESSAGE":
                    CmdCountDevicesEventArgs cmdCountDevices = msg.ToCmdCountDevicesEventArgs(ref sError);
                    if (cmdCountDevices == null) break;
                    FireCmdCountDevicesReceivedEvent(cmdCountDevices);
                    break;
                case "REPORTDEVICES_MESSAGE":
                    CmdReportDevicesEventArgs cmdReportDevices = msg.ToCmdReportDevicesEventArgs(ref sError);
                    if (cmdReportDevices == null) break;
                    FireCmdReportDevicesReceivedEvent(cmdReportDevices);
                    break;
                case "ADVERTISE_BUTTON_COMMAND":
                    CmdAdvertiseButtonEventArgs cmdAdBtn = msg.ToCmdAdvertiseButtonEventArgs(ref sError);
                    if (cmdAdBtn == null) break;
                    FireCmdAdvertiseButtonReceivedEvent(cmdAdBtn);
                    break;
                case "ADVERTISE_COMBOBOX_COMMAND":
                    CmdAdvertiseComboBoxEventArgs cmdAdCb = msg.ToCmdAdvertiseComboBoxEventArgs(ref sError);
                    if (cmdAdCb == null) break;
                    FireCmdAdvertiseComboBoxReceivedEvent(cmdAdCb);
                    break;
                case "EXECUTE_BUTTON_CLICK_COMMAND":
                    CmdExecuteButtonClickEventArgs cmdExBtn = msg.ToCmdExecuteButtonClickEventArgs(ref sError);
                    if (cmdExBtn == null) break;
                    FireCmdExecuteButtonClickReceivedEvent(cmdExBtn);
                    break;
                case "EXECUTE_BUTTON_TEXTCHANGED_COMMAND":
                    CmdExecuteButtonTextChangedEventArgs cmdExBtnTextChanged = msg.ToCmdExecuteButtonTextChangedEventArgs(ref sError);
                    if (cmdExBtnTextChanged == null) break;
                    FireCmdExecuteButtonTextChangedReceivedEvent(cmdExBtnTextChanged);
                    break;
                case "EXECUTE_COMBOBOX_SELINDEXCHANGED_COMMAND":
                    CmdExecuteComboBoxSelIndexChangedEventArgs cmdExCbSelIdx = msg.ToCmdExecuteComboBoxSelIndexChangedEventArgs(ref sError);
                    if (cmdExCbSelIdx == null) break;
                    FireCmdExecuteComboBoxSelIndexChangedReceivedEvent(cmdExCbSelIdx);
                    break;
                case "EXECUTE_COMBOBOX_ITEMSCHANGED_COMMAND":
                    CmdExecuteComboBoxItemsChangedEventArgs cmdExCbItems = msg.ToCmdExecuteComboBoxItemsChangedEventArgs(ref sError);
                    if (cmdExCbItems == null) break;
                    FireCmdExecuteComboBoxItemsChangedReceivedEvent(cmdExCbItems);
                    break;
                default:
                    string sUnknownCmd = string.Format("Unbekanntes Kommando: {0}", msg.Command);
                    ShowDebugMsg(sUnknownCmd);
                    break;
            }
            // Any conversion error is logged with its command name once the switch has finished.
            // An empty sError means nothing is logged.
            if (sError != string.Empty)
            {
                string sErr = string.Format("Fehler bei {0}: {1}", msg.Command, sError);
                ShowDebugMsg(sErr);
            }
        }

        /// <summary>
        /// Compares against the type string that the send methods put into Button messages. The
        /// match is case-sensitive.
        /// </summary>
        public bool IsButton(string _sType)
        {
            return (_sType == "Button");
        }

        /// <summary>
        /// Compares against the "ComboBox" type string written by the ComboBox send methods.
        /// </summary>
        public bool IsComboBox(string _sType)
        {
            return (_sType == "ComboBox");
        }

        #region Private Methods
        /// <summary>
        /// Formats the text and raises DebugMessage. A format with more placeholders than arguments
        /// throws FormatException, as string.Format does.
        /// </summary>
        private void ShowDebugMsg(string _sFormat, params object[] _obj)
        {
            string sMsg = string.Format(_sFormat, _obj);
            FireDebugMessageEvent(new DebugMessageEventArgs(sMsg));
        }
        #endregion Private Methods

    }

    /// <summary>
    /// Carries the client's list of answering servers to ListOfServersComplete handlers.
    /// </summary>
    public class ListOfServersCompleteEventArgs : EventArgs
    {
        public List<ServerInfo> ServerInfoList { get; set; }
        public ListOfServersCompleteEventArgs(List<ServerInfo> _serverInfoList)
        {
            // Stores the list reference itself rather than a copy, so later changes to the
            // client's list show through here.
            ServerInfoList = _serverInfoList;
        }
    }

}
