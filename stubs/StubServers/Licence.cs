// Stands in for the licence server (LicenceServerString) that Device.Xsi's OciProvider asks over OCI (XML over TLS, port 2209).
// It always refuses: every request gets an OCI ErrorResponse, so no licence is ever issued.
using System.Buffers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace StubServers
{
    public static class Licence
    {
        public const string Host = "licence.ixririx.com";
        private static readonly Regex End = new Regex(@"</(\w+:)?BroadsoftDocument>");
        private static readonly XNamespace C = "C";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static void Listen(KestrelServerOptions k, X509Certificate2 cert)
        {
            k.Listen(System.Net.IPAddress.Loopback, 2209, l => l.UseHttps(cert).Run(Serve));
        }

        private static async Task Serve(ConnectionContext connection)
        {
            var input = connection.Transport.Input;
            var text = new StringBuilder();
            while (true)
            {
                var read = await input.ReadAsync();
                text.Append(Encoding.UTF8.GetString(read.Buffer.ToArray()));
                input.AdvanceTo(read.Buffer.End);
                Match end;
                while ((end = End.Match(text.ToString())).Success)
                {
                    var request = XDocument.Parse(text.ToString(0, end.Index + end.Length).TrimStart('\uFEFF', ' ', '\r', '\n', '\t'));
                    text.Remove(0, end.Index + end.Length);
                    var reply = Refusal(request.Root.Element("sessionId")?.Value);
                    await connection.Transport.Output.WriteAsync(Encoding.UTF8.GetBytes(reply));
                }
                if (read.IsCompleted)
                    return;
            }
        }

        private static string Refusal(string sessionId)
        {
            var root = new XElement(C + "BroadsoftDocument", new XAttribute("protocol", "OCI"), new XAttribute(XNamespace.Xmlns + "C", C), new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XElement("sessionId", sessionId),
                new XElement("command", new XAttribute(Xsi + "type", "c:ErrorResponse"), new XAttribute(XNamespace.Xmlns + "c", C),
                    new XElement("summary", "Licence refused")));
            return new XDeclaration("1.0", "UTF-8", null) + root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
