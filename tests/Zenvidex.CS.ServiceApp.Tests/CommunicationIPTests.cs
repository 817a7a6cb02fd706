using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using Dratalix.CS.DevHelperShared;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The remote-debug IP channel (DevHelperShared/CommunicationIP) with both ends in this process, on the loopback
    /// address only: UDP 45450/45451 for finding each other, TCP 45452/45453 for the commands.
    /// </summary>
    public class CommunicationIPTests
    {
        private static readonly TimeSpan tsWAIT = TimeSpan.FromSeconds(10);
        // The client collects answers for its server wait timer (10 s) before it reports the list.
        private static readonly TimeSpan tsWAIT_SERVER_LIST = TimeSpan.FromSeconds(20);

        /// <summary>
        /// CommunicationIP's events carry Cmd*EventArgs, which derive from WPF's RoutedEventArgs: under Mono
        /// (no PresentationCore) the class cannot load, so the test runs on Windows only.
        /// </summary>
        public sealed class FactWithWpfAttribute : FactAttribute
        {
            public FactWithWpfAttribute()
            {
                if (Type.GetType("Mono.Runtime") != null)
                {
                    Skip = "WPF (PresentationCore) does not exist under Mono";
                }
            }
        }

        [FactWithWpf]
        public void ClientFindsServerOnLoopbackAndItsLogMessageArrivesAtTheServer()
        {
            CommunicationIP server = new CommunicationIP("TestServer");
            CommunicationIP client = new CommunicationIP("TestClient");

            ManualResetEvent mreServerList = new ManualResetEvent(false);
            ManualResetEvent mreEstablished = new ManualResetEvent(false);
            ManualResetEvent mreLogMessage = new ManualResetEvent(false);
            ManualResetEvent mreServerClosed = new ManualResetEvent(false);
            List<ServerInfo> serverList = null;
            CmdConnectionEstablishedEventArgs established = null;
            List<string> receivedMessages = null;

            client.ListOfServersComplete += (s, e) => { serverList = e.ServerInfoList; mreServerList.Set(); };
            server.CmdConnectionEstablished += (s, e) => { established = e; mreEstablished.Set(); };
            server.CmdLogMessage += (s, e) => { receivedMessages = e.Messages; mreLogMessage.Set(); };
            server.CommunicationStateChanged += (s, e) =>
            {
                if (e.CommunicationState == EnumCommunicationState.NotConnected)
                    mreServerClosed.Set();
            };

            try
            {
                server.StartCommunicationAsServer();
                client.StartCommunicationAsClient(true);

                Assert.True(mreServerList.WaitOne(tsWAIT_SERVER_LIST), "the client did not report the servers");
                Assert.Single(serverList);
                ServerInfo serverInfo = serverList[0];
                Assert.Equal(IPAddress.Loopback, serverInfo.IPAddress);

                client.StartConnectionWithDesiredServer(serverInfo);
                Assert.True(mreEstablished.WaitOne(tsWAIT), "the server got no CONNECTION_ESTABLISHED");
                Assert.StartsWith("TestClient", established.Info);
                Assert.Equal(EnumCommunicationState.Operation, client.CommunicationState);
                Assert.Equal(EnumCommunicationState.Operation, server.CommunicationState);

                string sError = string.Empty;
                Assert.True(client.SendMessageLog(ref sError, "first", "second\r\nline"), sError);
                Assert.True(mreLogMessage.WaitOne(tsWAIT), "the server got no LOG_MESSAGE");
                Assert.Equal(new List<string> { "first", "second\r\nline" }, receivedMessages);
            }
            finally
            {
                // A connected client tells the server over UDP, and the server then closes itself.
                bool fConnected = client.CommunicationState == EnumCommunicationState.Operation;
                client.CloseCommunication();
                if (!(fConnected && mreServerClosed.WaitOne(tsWAIT)))
                    server.CloseCommunication();
            }
        }
    }
}
