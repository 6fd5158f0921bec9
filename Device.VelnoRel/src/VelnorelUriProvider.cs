/*
 * Supplies RestClient with base URIs from an array built once by Create, which resolves SRV
 * records for dnsResolve and falls back to the original URL alone. A cursor starting at -1 picks
 * the current entry, so BaseUri is null until MoveNext is first called.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Device.VelnoRel.Client;
using Heijden.Dns.Portable;
using IXRIRIX.Common.Extensions;
using Heijden.DNS;

namespace Device.VelnoRel
{
    public class VelnoRelUriProvider : RestClient.IUriProvider
    {
        VelnoRelUriProvider(string[] resolvedUris)
        {
            ResolvedUris = resolvedUris;
        }

        int _cursor = -1;

        /// <summary>
        /// With loop true the cursor wraps to 0 past the end and the method returns true; otherwise
        /// it reports whether the cursor is still in range. With two URIs, non-looping calls from
        /// -1 return true, true, false.
        /// </summary>
        public bool MoveNext(bool loop)
        {
            _cursor++;
            if (loop)
            {
                if (_cursor >= ResolvedUris.Length)
                    _cursor = 0;

                return true;
            }
            else
            {
                return _cursor < ResolvedUris.Length;
            }
        }

        public string BaseUri
        {
            get
            {
                if (_cursor >= 0 && _cursor < ResolvedUris.Length)
                    return ResolvedUris[_cursor];

                return null;
            }
        }

        public string[] ResolvedUris { get; }

        public static Task<VelnoRelUriProvider> CreateFromBranding(string originalUrl)
        {
            return Create(originalUrl, IXRIRIX.Common.Branding.Branding.VelnoRel.ServerLookup.Value);
        }

        public static async Task<VelnoRelUriProvider> Create(string originalUrl, string dnsResolve = null)
        {
            string[] resolved = null;

            if (!string.IsNullOrEmpty(dnsResolve))
            {
                // Uses the branding DNS server on port 53 when one is configured, else the
                // Resolver default.
                Resolver dnsQuery = string.IsNullOrEmpty(IXRIRIX.Common.Branding.Branding.General.DnsServer.Value)
                                        ? new Resolver()
                                        : new Resolver(IXRIRIX.Common.Branding.Branding.General.DnsServer.Value, 53);

                var dnsResponse = await dnsQuery.Query(dnsResolve, QType.SRV, QClass.IN);

                if (string.IsNullOrEmpty(dnsResponse.Error) && dnsResponse.RecordsSRV.Any())
                {
                    var initialUrl = new Uri(originalUrl);

                    var rrs = dnsResponse.RecordsSRV;

                    resolved =
                        rrs.OrderBy(it => it.PRIORITY)
                           .ThenBy(it => it.WEIGHT)
                           .Select(
                                    s =>
                                    {
                                        // Strips a trailing dot from the target; the port comes
                                        // from originalUrl, not from the record.
                                        if (s.TARGET.EndsWith("."))
                                            s.TARGET = s.TARGET.Remove(s.TARGET.Length - 1);

                                        return new UriBuilder(initialUrl.Scheme, s.TARGET, initialUrl.Port).ToString();
                                    })
                           .ToArray();
                }
            }

            // With no lookup or no usable records, originalUrl becomes the only candidate.
            if (resolved == null || !resolved.Any())
                resolved = new[] {originalUrl};

            return new VelnoRelUriProvider(resolved);
        }
    }
}
