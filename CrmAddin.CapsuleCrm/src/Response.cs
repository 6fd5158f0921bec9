/*
 * Wraps a JSON response body together with its parsed Link header. The indexer converts a named
 * property to T, giving default when the body is null or lacks it. The constructor splits the
 * header on commas into Link values. Each Link splits on semicolons into a URL without angle
 * brackets and key/value parameters without quotes.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.CapsuleCrm.Api
{
    internal class Response<T>
    {
        private readonly JObject _json;

        internal Link[] Links { get; }

        internal T this[string property] => _json?.TryGetValue(property, out var value) == true ? value.ToObject<T>() : default(T);

        internal Response(string link, JObject json)
        {
            _json = json;
            // A null header gives an empty array, so callers can enumerate Links without a null
            // check.
            Links = link?.Split(',')?.Select(l => new Link(l))?.ToArray() ?? Array.Empty<Link>();
        }
    }

    internal readonly struct Link
    {
        internal readonly string Url;

        internal readonly (string Key, string Value)[] Parameters;

        internal Link(string value)
        {
            var l = value.Split(';');
            Url = l[0].Trim().StripPrefix("<", StringComparison.OrdinalIgnoreCase).StripSuffix(">", StringComparison.OrdinalIgnoreCase);
            Parameters = l.Skip(1).Select(val =>
            {
                var v = val.Split('=');
                // Each parameter splits on '=' with quotes removed from the value, e.g. rel="next"
                // becomes ("rel", "next").
                return (v[0].Trim(), v[1].Trim().StripPrefix("\"", StringComparison.OrdinalIgnoreCase).StripSuffix("\"", StringComparison.OrdinalIgnoreCase));
            }).ToArray();
        }
    }
}
