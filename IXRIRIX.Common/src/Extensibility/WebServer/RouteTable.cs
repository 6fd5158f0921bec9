using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // Handlers by route; a route is a case-insensitive regular expression matched at the start of the path.
    public class RouteTable<T> where T : class
    {
        private readonly ConcurrentDictionary<string, T> _routes = new ConcurrentDictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public void Add(string route, T handler) => _routes[route] = handler;

        public T Remove(string route) => _routes.TryRemove(route, out var h) ? h : null;

        public T MatchHandlerByPath(string path)
        {
            var p = (path ?? string.Empty).TrimStart('/');
            return _routes
                .OrderByDescending(r => r.Key.Length)
                .FirstOrDefault(r => Regex.IsMatch(p, "^" + r.Key.TrimStart('/'), RegexOptions.IgnoreCase)).Value;
        }

        public T MatchHandlerByUrl(string url) =>
            MatchHandlerByPath(Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : url);
    }
}
