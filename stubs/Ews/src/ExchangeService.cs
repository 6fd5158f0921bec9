// Stand-in for the EWS Managed API client (Microsoft.Exchange.WebServices.Data.ExchangeService): sends EWS SOAP
// (FindItem, GetItem, CreateItem, UpdateItem, DeleteItem, CreateAttachment, GetAttachment, DeleteAttachment) to Url.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Autodiscover;

namespace Microsoft.Exchange.WebServices.Data
{
    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public class ExchangeService
    {
        private HttpClient _http;

        public ExchangeService(TimeZoneInfo timeZone)
        {
            TimeZone = timeZone;
        }

        public TimeZoneInfo TimeZone { get; }
        public ExchangeCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public Uri Url { get; set; }

        public void AutodiscoverUrl(string emailAddress) => AutodiscoverUrl(emailAddress, null);

        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrl)
        {
            Url = new AutodiscoverService(this).GetEwsUrl(emailAddress, validateRedirectionUrl);
        }

        public async Task<FindItemsResults<Item>> FindItems(WellKnownFolderName folder, SearchFilter filter, ItemView view)
        {
            var request = new XElement(Ews.M + "FindItem", new XAttribute("Traversal", "Shallow"),
                (view.PropertySet ?? new PropertySet(BasePropertySet.FirstClassProperties)).ToShape("ItemShape"),
                new XElement(Ews.M + "IndexedPageItemView", new XAttribute("MaxEntriesReturned", view.PageSize), new XAttribute("Offset", view.Offset), new XAttribute("BasePoint", "Beginning")),
                filter == null ? null : new XElement(Ews.M + "Restriction", filter.ToXml()),
                new XElement(Ews.M + "ParentFolderIds", new XElement(Ews.T + "DistinguishedFolderId", new XAttribute("Id", folder.ToString().ToLowerInvariant()))));
            var root = Ews.ThrowOnError(await Call(request).ConfigureAwait(false)).Single().Element(Ews.M + "RootFolder");
            var results = new FindItemsResults<Item>
            {
                MoreAvailable = !(bool)root.Attribute("IncludesLastItemInRange"),
                TotalCount = (int)root.Attribute("TotalItemsInView"),
                NextPageOffset = (int?)root.Attribute("IndexedPagingOffset"),
            };
            results.Items.AddRange(root.Element(Ews.T + "Items").Elements().Select(e => Item.FromXml(this, e)));
            return results;
        }

        public async Task<ServiceResponseCollection<ServiceResponse>> LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet)
        {
            var list = items.ToList();
            var messages = (await GetItems(list.Select(i => i.Id.UniqueId), propertySet).ConfigureAwait(false)).ToList();
            var result = new ServiceResponseCollection<ServiceResponse>();
            for (var i = 0; i < list.Count; i++)
            {
                var item = messages[i].Element(Ews.M + "Items")?.Elements().FirstOrDefault();
                if (item != null)
                    list[i].ReadXml(item);
                result.Responses.Add(new ServiceResponse { ErrorCode = (string)messages[i].Element(Ews.M + "ResponseCode"), ErrorMessage = (string)messages[i].Element(Ews.M + "MessageText") });
            }
            return result;
        }

        internal Task<IEnumerable<XElement>> GetItems(IEnumerable<string> ids, PropertySet propertySet) =>
            Call(new XElement(Ews.M + "GetItem", (propertySet ?? new PropertySet(BasePropertySet.FirstClassProperties)).ToShape("ItemShape"),
                new XElement(Ews.M + "ItemIds", ids.Select(id => new XElement(Ews.T + "ItemId", new XAttribute("Id", id))))));

        // Posts one SOAP request and returns its response messages.
        internal async Task<IEnumerable<XElement>> Call(XElement body)
        {
            if (Url == null)
                throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
            if (_http == null)
                _http = new HttpClient(new HttpClientHandler { UseDefaultCredentials = UseDefaultCredentials });
            var envelope = new XDocument(new XElement(Ews.S + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Ews.S), new XAttribute(XNamespace.Xmlns + "t", Ews.T), new XAttribute(XNamespace.Xmlns + "m", Ews.M),
                new XElement(Ews.S + "Header", new XElement(Ews.T + "RequestServerVersion", new XAttribute("Version", "Exchange2013_SP1"))),
                new XElement(Ews.S + "Body", body)));
            var request = new HttpRequestMessage(HttpMethod.Post, Url) { Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml") };
            Credentials?.Apply(request);
            using (var response = await _http.SendAsync(request).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.InternalServerError)
                    throw new ServiceRequestException($"The request failed. The remote server returned an error: ({(int)response.StatusCode}) {response.ReasonPhrase}.");
                var doc = XDocument.Parse(text);
                var fault = doc.Descendants(Ews.S + "Fault").FirstOrDefault();
                if (fault != null)
                    throw new ServiceResponseException((string)fault.Element("faultstring"), null);
                return doc.Root.Element(Ews.S + "Body").Elements().Single().Element(Ews.M + "ResponseMessages").Elements();
            }
        }
    }

    public abstract class ExchangeCredentials
    {
        internal abstract void Apply(HttpRequestMessage request);

        public static implicit operator ExchangeCredentials(NetworkCredential credentials) => new WebCredentials(credentials);
    }

    public class WebCredentials : ExchangeCredentials
    {
        private readonly NetworkCredential _credentials;

        public WebCredentials(NetworkCredential credentials)
        {
            _credentials = credentials;
        }

        internal override void Apply(HttpRequestMessage request) => request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(_credentials.UserName + ":" + _credentials.Password)));
    }

    public class OAuthCredentials : ExchangeCredentials
    {
        private readonly string _token;

        public OAuthCredentials(string token)
        {
            _token = token;
        }

        internal override void Apply(HttpRequestMessage request) => request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
    }

    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message) { }
    }

    public class AutodiscoverLocalException : ServiceLocalException
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message, string errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    internal static class Ews
    {
        public static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        public static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";

        // A single failed response message becomes a ServiceResponseException, as the library throws for one-item calls.
        public static IEnumerable<XElement> ThrowOnError(IEnumerable<XElement> messages)
        {
            foreach (var m in messages)
            {
                if ((string)m.Attribute("ResponseClass") == "Error")
                    throw new ServiceResponseException((string)m.Element(M + "MessageText"), (string)m.Element(M + "ResponseCode"));
            }
            return messages;
        }
    }
}
