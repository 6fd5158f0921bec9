namespace ValdaRia
{
    using System.ServiceModel;
    using System.Linq;
    using System.Xml.Linq;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    // The two VoipNow 5.2.5 SOAP operations the device uses (user_agent.php GetUserDetails, extension_agent.php
    // GetExtensions), named as the svcutil proxies beside them, with the message and data types they carry.

    [MessageContract(IsWrapped = false)]
    public class GetUserDetailsRequest
    {
        [MessageHeader(Namespace = "http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;

        [MessageBodyMember(Namespace = "http://4psa.com/UserMessages.xsd/5.2.5", Order = 0)]
        public GetUserDetails GetUserDetails;
    }

    [MessageContract(IsWrapped = false)]
    public class GetUserDetailsResponse1
    {
        [MessageBodyMember(Namespace = "http://4psa.com/UserMessages.xsd/5.2.5", Order = 0)]
        public GetUserDetailsResponse GetUserDetailsResponse;
    }

    [MessageContract(IsWrapped = false)]
    public class GetExtensionsRequest
    {
        [MessageHeader(Namespace = "http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;

        [MessageBodyMember(Namespace = "http://4psa.com/ExtensionMessages.xsd/5.2.5", Order = 0)]
        public GetExtensions GetExtensions;
    }

    [MessageContract(IsWrapped = false)]
    public class GetExtensionsResponse1
    {
        [MessageBodyMember(Namespace = "http://4psa.com/ExtensionMessages.xsd/5.2.5", Order = 0)]
        public GetExtensionsResponse GetExtensionsResponse;
    }

    // The signed-in user (no filter: the token names the user).
    [XmlType(AnonymousType = true, Namespace = "http://4psa.com/UserMessages.xsd/5.2.5")]
    public class GetUserDetails
    {
        [XmlElement(Order = 0)]
        public string ID { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://4psa.com/UserMessages.xsd/5.2.5")]
    public class GetUserDetailsResponse
    {
        [XmlElement(Order = 0)] public string ID { get; set; }
        [XmlElement(Order = 1)] public string name { get; set; }
        [XmlElement(Order = 2)] public string firstName { get; set; }
        [XmlElement(Order = 3)] public string lastName { get; set; }
        [XmlElement(Order = 4)] public string email { get; set; }
        [XmlElement(Order = 5)] public string phone { get; set; }
        [XmlElement(Order = 6)] public string country { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public class GetExtensions
    {
        [XmlElement(Order = 0)]
        public string parentID { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public class GetExtensionsResponse
    {
        [XmlElement("extension", Order = 0)]
        public ExtensionInfo[] extension { get; set; }
    }

    [XmlType(Namespace = "http://4psa.com/ExtensionData.xsd/5.2.5")]
    public class ExtensionInfo
    {
        [XmlElement(Order = 0)] public string identifier { get; set; }
        [XmlElement(Order = 1)] public string name { get; set; }
        [XmlElement(Order = 2)] public string firstName { get; set; }
        [XmlElement(Order = 3)] public string lastName { get; set; }
        [XmlElement(Order = 4)] public string email { get; set; }
        [XmlElement(Order = 5)] public string extendedNumber { get; set; }
    }

    [XmlType(Namespace = "http://4psa.com/Common.xsd/5.2.5")]
    public enum CommonPLProvisionManag
    {
        [XmlEnum("0")] Item0,
        [XmlEnum("1")] Item1,
    }

    [XmlType(Namespace = "http://4psa.com/Common.xsd/5.2.5", IncludeInSchema = false)]
    public enum ItemChoiceType11
    {
        decrease,
        increase,
        unlimited,
        value,
    }

    public class UserInterfaceClient
    {
        public enum EndpointConfiguration
        {
            UserPort,
        }

        private readonly System.Uri _address;

        public UserInterfaceClient(EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress)
        {
            _address = remoteAddress.Uri;
        }

        public async Task<GetUserDetailsResponse1> GetUserDetailsAsync(userCredentials userCredentials, GetUserDetails GetUserDetails) => new GetUserDetailsResponse1
        {
            GetUserDetailsResponse = await SoapCall.Invoke<GetUserDetailsResponse>(_address, "http://4psa.com/PBX/5.2.5/UserInterface/GetUserDetails", userCredentials,
                GetUserDetails, "GetUserDetails", "http://4psa.com/UserMessages.xsd/5.2.5")
        };
    }

    public class ExtensionInterfaceClient
    {
        public enum EndpointConfiguration
        {
            ExtensionPort,
        }

        private readonly System.Uri _address;

        public ExtensionInterfaceClient(EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress)
        {
            _address = remoteAddress.Uri;
        }

        public async Task<GetExtensionsResponse1> GetExtensionsAsync(userCredentials userCredentials, GetExtensions GetExtensions) => new GetExtensionsResponse1
        {
            GetExtensionsResponse = await SoapCall.Invoke<GetExtensionsResponse>(_address, "http://4psa.com/PBX/5.2.5/ExtensionInterface/GetExtensions", userCredentials,
                GetExtensions, "GetExtensions", "http://4psa.com/ExtensionMessages.xsd/5.2.5")
        };
    }

    // One SOAP 1.1 request: the credentials in the header, the request element in the body; a fault is thrown.
    internal static class SoapCall
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();

        private static XElement ToElement(object value, string name, string ns)
        {
            var doc = new XDocument();
            using (var w = doc.CreateWriter()) new XmlSerializer(value.GetType(), new XmlRootAttribute(name) { Namespace = ns }).Serialize(w, value);
            return doc.Root;
        }

        public static async Task<T> Invoke<T>(System.Uri address, string action, userCredentials credentials, object request, string name, string ns)
        {
            XNamespace env = Soap;
            var envelope = new XElement(env + "Envelope",
                new XElement(env + "Header", ToElement(credentials, "userCredentials", "http://4psa.com/HeaderData.xsd/5.2.5")),
                new XElement(env + "Body", ToElement(request, name, ns)));
            var content = new System.Net.Http.StringContent(envelope.ToString(SaveOptions.DisableFormatting), System.Text.Encoding.UTF8, "text/xml");
            content.Headers.Add("SOAPAction", "\"" + action + "\"");
            using (var response = await Http.PostAsync(address, content))
            {
                var body = XDocument.Parse(await response.Content.ReadAsStringAsync()).Root.Element(env + "Body").Elements().First();
                if (body.Name == env + "Fault") throw new FaultException(body.Element("faultstring")?.Value);
                using (var r = body.CreateReader()) return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(name + "Response") { Namespace = ns }).Deserialize(r);
            }
        }
    }
}
