// Stand-in for the EWS Managed API Autodiscover client (Microsoft.Exchange.WebServices.Autodiscover): finds the EWS URL
// for an e-mail address with a POX Autodiscover request to the address's domain, following only approved redirects.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    internal class AutodiscoverService
    {
        private static readonly XNamespace Request = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
        private const string ResponseSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
        private readonly ExchangeService _service;

        public AutodiscoverService(ExchangeService service)
        {
            _service = service;
        }

        public Uri GetEwsUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validate)
        {
            var domain = emailAddress?.Split('@').Skip(1).FirstOrDefault();
            if (string.IsNullOrEmpty(domain))
                throw new AutodiscoverLocalException("The e-mail address has no domain.");
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseDefaultCredentials = _service.UseDefaultCredentials }))
            {
                foreach (var url in new[] { $"https://{domain}/autodiscover/autodiscover.xml", $"https://autodiscover.{domain}/autodiscover/autodiscover.xml" })
                {
                    var target = url;
                    for (var hops = 0; hops < 10 && target != null; hops++)
                    {
                        XElement xml;
                        try
                        {
                            var request = new HttpRequestMessage(HttpMethod.Post, target)
                            {
                                Content = new StringContent(new XElement(Request + "Autodiscover", new XElement(Request + "Request",
                                    new XElement(Request + "EMailAddress", emailAddress), new XElement(Request + "AcceptableResponseSchema", ResponseSchema))).ToString(), Encoding.UTF8, "text/xml")
                            };
                            _service.Credentials?.Apply(request);
                            var response = http.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (response.StatusCode == HttpStatusCode.Redirect || response.StatusCode == HttpStatusCode.MovedPermanently)
                            {
                                target = Approved(response.Headers.Location?.ToString(), validate);
                                continue;
                            }
                            if (!response.IsSuccessStatusCode)
                                break;
                            xml = XElement.Parse(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                        }
                        catch (HttpRequestException)
                        {
                            break;
                        }
                        var account = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "Account");
                        var ewsUrl = account?.Elements().Where(e => e.Name.LocalName == "Protocol")
                            .Select(p => p.Elements().FirstOrDefault(e => e.Name.LocalName == "EwsUrl")?.Value).FirstOrDefault(u => !string.IsNullOrEmpty(u));
                        if (ewsUrl != null)
                            return new Uri(ewsUrl);
                        var redirect = account?.Elements().FirstOrDefault(e => e.Name.LocalName == "RedirectUrl")?.Value;
                        target = Approved(redirect, validate);
                    }
                }
            }
            throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
        }

        private static string Approved(string url, AutodiscoverRedirectionUrlValidationCallback validate) =>
            url != null && validate != null && validate(url) ? url : null;
    }
}
