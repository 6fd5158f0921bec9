// Stands in for the Sellelio client-authentication SOAP service (Device.Xsi's SellelioProvider, WelneTo.ClientAuthenticationClient)
// at https://auth.sellelio.example/ClientAuthentication.svc: processRequest(username, password) answers the subscriber's
// SIP account (subscriberId, licenseType and the SIP password, encrypted as the provider decrypts it: PBKDF2-derived AES key
// and IV, UTF-16 text, base64, each character as two hex digits); a wrong user name or password is a SOAP fault.
// Subscribers come from stubs/data/sellelio.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class Sellelio
    {
        public const string Host = "auth.sellelio.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var subscribers = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "sellelio.json")))["subscribers"].AsArray().Select(s => s.AsObject()).ToArray();
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace tns = "http://tempuri.org/";
            XNamespace dc = "http://schemas.datacontract.org/2004/07/";
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            IResult Envelope(XElement body, int status = 200) =>
                Results.Text(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", body)).ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", statusCode: status);

            // The key and salt are the ones SellelioProvider decrypts with.
            string Encrypt(string text)
            {
                var bytes = Rfc2898DeriveBytes.Pbkdf2("DECRYPT_PASSWORD_PLACEHOLDER", Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), 1000, HashAlgorithmName.SHA1, 48);
                using var aes = Aes.Create();
                aes.Key = bytes[..32];
                aes.IV = bytes[32..];
                var cipher = aes.EncryptCbc(Encoding.Unicode.GetBytes(text), aes.IV);
                return Convert.ToHexString(Encoding.ASCII.GetBytes(Convert.ToBase64String(cipher)));
            }

            app.MapPost("/ClientAuthentication.svc", async (HttpRequest rq) =>
            {
                var op = XDocument.Parse(await new StreamReader(rq.Body).ReadToEndAsync()).Descendants(tns + "processRequest").Single();
                var s = subscribers.FirstOrDefault(x => (string)x["username"] == (string)op.Element(tns + "username") && (string)x["password"] == (string)op.Element(tns + "password"));
                if (s == null)
                    return Envelope(new XElement(soap + "Fault", new XElement("faultcode", new XAttribute(XNamespace.Xmlns + "a", soap), "a:Client"),
                        new XElement("faultstring", "The user name or password is incorrect.")), 500);
                return Envelope(new XElement(tns + "processRequestResponse", new XElement(tns + "processRequestResult",
                    new XAttribute(XNamespace.Xmlns + "a", dc), new XAttribute(XNamespace.Xmlns + "i", xsi),
                    new XElement(dc + "licenseType", (string)s["licenseType"]), new XElement(dc + "sipPassword", Encrypt((string)s["sipPassword"])),
                    new XElement(dc + "subscriberId", (string)s["subscriberId"]))));
            }).RequireHost(Host);
        }
    }
}
