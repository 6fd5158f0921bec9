/*
 * Resolves an SRV name into A-record address strings through a branded DNS server, and splits an
 * XSI URL into host, port, TLS flag and the actions and events path names. Both read
 * Branding.Current settings, so branding must be available first.
 */
namespace Device.Xsi;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Heijden.Dns.Portable;
using Heijden.DNS;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

public static class CtiHelper
{
	public static async Task<string[]> ResolveDns(string lookup)
	{
        var res = new Resolver(Branding.Current.GetString("GeneralDnsServerString"), 53);
        
        // Yields null rather than an empty array if the SRV query errors or finds nothing.
        var srv = await res.Query(lookup, QType.SRV, QClass.IN).ConfigureAwait(false);
        if (srv.Error.IsNullOrEmpty() && srv.RecordsSRV.Any())
        {
            var lst = new List<string>();
            
            // Targets go by ascending priority, then weight, with trailing dots stripped before
            // lookup.
            foreach (var item in srv.RecordsSRV.OrderBy(it => it.PRIORITY).ThenBy(it => it.WEIGHT).Select(s => s.TARGET.StripSuffix(".")))
            {
                var ip = await res.Query(item, QType.A, QClass.IN).ConfigureAwait(false);
                if (srv.Error.IsNullOrEmpty() && ip.RecordsA.Any())
                {
                    lst.AddRange(ip.RecordsA.Select(s => s.Address.ToString()));
                }
            }
            return lst.ToArray();
        }
        return null;
    }

    
	public static void ParseUrl(string url, out string host, out int port, out bool isSecure, out string actions, out string events)
	{
		var uri = new Uri(url);
		actions = uri.AbsolutePath.StripPrefix("/");

		if (string.IsNullOrEmpty(actions))
			actions = "com.broadsoft.xsi-actions";

		// both services share same API version.
		events = actions.Replace("actions", "events");

		isSecure = Branding.Current.TryGetStringOrDefault("XsiCtiTlsBoolean", bool.FalseString).To<bool>();
		
		host = uri.Host;
		// Override first, then an explicit port in the URL, else 8012 with TLS or 8011 without.
		port = UcEnvironment.Port ?? (CtiXsiProvider.UrlWithPort.IsMatch(url) ? uri.Port : isSecure ? 8012 : 8011);
	}	
}
