using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CrmAddin.UtilityPowerNet;
using Domain.Tests;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch05.Tests
{
    // UtilityPOWERNet (CrmAddin.UtilityPowerNet) sends an "alerting" call packet over TCP to the call handler at Host:Port for every call that
    // starts ringing; a TcpListener on 127.0.0.1 stands in for the call handler and reads what arrives.
    [Collection("App")]
    public class UtilityPowerNetTests
    {
        private readonly App _app;

        public UtilityPowerNetTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void SendsAnAlertingPacketForIncomingAndOutgoingCalls()
        {
            var handler = new TcpListener(IPAddress.Loopback, 0);
            handler.Start();
            var addin = Crm.Create<UtilityPowerNetAddin>(_app, "upn1");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Call Handler Host"] = "127.0.0.1", ["Call Handler Port"] = ((IPEndPoint)handler.LocalEndpoint).Port.ToString() });
            addin.Load(Crm.Storage(_app, "upn1")).Wait();
            var hub = _app.Session.MergedCallHub;
            try
            {
                _app.Demo.SimulateIncomingCall("01632960777");
                var incoming = Packet(handler);
                hub.Hangup(_app.Call("01632960777")).Wait();
                hub.MakeCall("0800500077", null).Wait();
                var outgoing = Packet(handler);
                hub.Hangup(_app.Call("0800500077")).Wait();

                Assert.Contains("<calldata event=\"alerting\">", incoming);
                Assert.Contains("<callingnumber>01632960777</callingnumber>", incoming);
                Assert.Contains("<collectedphone></collectedphone>", incoming);
                Assert.Contains("<collectedphone>0800500077</collectedphone>", outgoing);
                Assert.Contains("<callingnumber></callingnumber>", outgoing);
            }
            finally
            {
                addin.Unload().Wait();
                handler.Stop();
            }
        }

        // One connection per call: reads until the packet's closing tag.
        private static string Packet(TcpListener handler)
        {
            var accept = handler.AcceptTcpClientAsync();
            Assert.True(accept.Wait(15000), "no call packet arrived");
            using (var client = accept.Result)
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 10000;
                var text = new StringBuilder();
                var buffer = new byte[4096];
                while (!text.ToString().Contains("</calldata>"))
                {
                    var n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0)
                        break;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                // The add-in closes its connection once the packet is sent.
                Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
                return text.ToString();
            }
        }
    }
}
