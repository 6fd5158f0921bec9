using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using SimpleSOAPClient.Models;

namespace CrmAddin.NetSuite
{
    // Sends SuiteTalk SOAP operations with a token passport header and reads their results.
    internal class SuiteTalkClient : IDisposable
    {
        internal const string MessagesNs = "urn:messages_2024_2.platform.webservices.netsuite.com";
        internal const string CoreNs = "urn:core_2024_2.platform.webservices.netsuite.com";
        private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly ConcurrentDictionary<string, XmlSerializer> Serializers = new ConcurrentDictionary<string, XmlSerializer>();
        private readonly HttpClient _http;
        private readonly TokenPassportHelper _passport;
        private readonly string _url;

        internal SuiteTalkClient(HttpClient http, TokenPassportHelper passport, string account)
        {
            _http = http;
            _passport = passport;
            _url = $"https://{account.ToLowerInvariant().Replace('_', '-')}.suitetalk.api.netsuite.com/services/NetSuitePort_2024_2";
        }

        internal static SuiteTalk.SearchColumnStringField[] OneStringField => new[] { new SuiteTalk.SearchColumnStringField() };
        internal static SuiteTalk.SearchColumnSelectField[] OneSelectField => new[] { new SuiteTalk.SearchColumnSelectField() };
        internal static SuiteTalk.SearchColumnDateField[] OneDateField => new[] { new SuiteTalk.SearchColumnDateField() };
        internal static SuiteTalk.SearchColumnEnumSelectField[] OneEnumField => new[] { new SuiteTalk.SearchColumnEnumSelectField() };
        internal static SuiteTalk.SearchColumnLongField[] OneLongField => new[] { new SuiteTalk.SearchColumnLongField() };
        internal static SuiteTalk.SearchColumnBooleanField[] OneBoolField => new[] { new SuiteTalk.SearchColumnBooleanField() };

        // No criterion (null) for an empty value.
        internal static SuiteTalk.SearchStringField Contains(string value) => string.IsNullOrWhiteSpace(value) ? null
            : new SuiteTalk.SearchStringField { searchValue = value, @operator = SuiteTalk.SearchStringFieldOperator.contains, operatorSpecified = true };

        internal static SuiteTalk.SearchLongField StringEqualsLong(string value) => !long.TryParse(value, out long l) ? null
            : new SuiteTalk.SearchLongField { searchValue = l, searchValueSpecified = true, @operator = SuiteTalk.SearchLongFieldOperator.equalTo, operatorSpecified = true };

        internal static string GetCountryFromCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                return null;
            try
            {
                return new RegionInfo(code).EnglishName;
            }
            catch (ArgumentException)
            {
                return code;
            }
        }

        internal async Task<SuiteTalk.SearchRow[]> Search(SuiteTalk.SearchRecord record)
        {
            var body = new XElement(XName.Get("search", MessagesNs), ToXml(record, typeof(SuiteTalk.SearchRecord), "searchRecord"));
            var result = FromXml<SuiteTalk.SearchResult>((await Call("search", body).ConfigureAwait(false)).Elements().First(), typeof(SuiteTalk.SearchRow));
            if (result.status?.isSuccess != true)
                throw new SuiteTalkException(result.status?.statusDetail);
            return result.searchRowList ?? Array.Empty<SuiteTalk.SearchRow>();
        }

        // "add" or "update"; returns the record's internal id.
        internal async Task<string> Write(string operation, SuiteTalk.Record record)
        {
            var body = new XElement(XName.Get(operation, MessagesNs), ToXml(record, typeof(SuiteTalk.Record), "record"));
            var response = FromXml<SuiteTalk.WriteResponse>((await Call(operation, body).ConfigureAwait(false)).Elements().First());
            if (response.status?.isSuccess != true)
                throw new SuiteTalkException(response.status?.statusDetail);
            return (response.baseRef as SuiteTalk.RecordRef)?.internalId;
        }

        private async Task<XElement> Call(string action, XElement body)
        {
            var envelope = new SoapEnvelope
            {
                Header = new SoapEnvelopeHeader { Headers = new[] { ToXml(_passport.GetPassport(), typeof(SuiteTalk.TokenPassport), "tokenPassport") } },
                Body = new SoapEnvelopeBody { Value = body }
            };
            var request = new HttpRequestMessage(HttpMethod.Post, _url)
            {
                Content = new StringContent(MonoSoapEnvelopeSerializationProvider.Instance.ToXmlString(envelope), Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", action);
            using (var response = await _http.SendAsync(request).ConfigureAwait(false))
            {
                var xml = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var value = MonoSoapEnvelopeSerializationProvider.Instance.ToSoapEnvelope(xml)?.Body?.Value;
                if (value == null)
                    throw new SuiteTalkException($"{(int)response.StatusCode} {response.ReasonPhrase}");
                if (value.Name == SoapNs + "Fault")
                    throw new SuiteTalkException((string)value.Element("faultstring"));
                return value;
            }
        }

        private static XElement ToXml(object value, Type declared, string name)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
                GetSerializer(declared, value.GetType(), XName.Get(name, MessagesNs)).Serialize(writer, value);
            return doc.Root;
        }

        private static T FromXml<T>(XElement element, Type rowBase = null)
        {
            using (var reader = element.CreateReader())
                return (T)GetSerializer(typeof(T), rowBase, element.Name).Deserialize(reader);
        }

        // Serializers built with extra types are not cached by the framework, so they are kept here.
        private static XmlSerializer GetSerializer(Type type, Type extra, XName root) => Serializers.GetOrAdd($"{type}|{extra}|{root}", _ =>
            new XmlSerializer(type, null, extra == null || extra == type ? Type.EmptyTypes : extra.Assembly.GetTypes().Where(t => t == extra || t.IsSubclassOf(extra)).ToArray(),
                new XmlRootAttribute(root.LocalName) { Namespace = root.NamespaceName }, null));

        public void Dispose()
        {
            _http.Dispose();
            _passport.Dispose();
        }
    }
}
