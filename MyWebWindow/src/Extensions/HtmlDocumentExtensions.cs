/*
 * Rewrites every src and href attribute in a parsed HTML document through a callback, leaving an
 * attribute untouched when the callback returns null.
 */
using System;
using System.Linq;
using HtmlAgilityPack;

namespace MyWebWindow.Extensions
{
    public static class HtmlDocumentExtensions
    {
        static readonly string[] UrlAttribs = {"src", "href"};

        public static void FixUrls(this HtmlDocument doc, Func<string, string> callback)
        {
            foreach (var node in doc.DocumentNode.Descendants())
            {
                foreach (var urlAttrib in UrlAttribs)
                {
                    // Only the first attribute matching the name on each node is passed to the
                    // callback.
                    var attr = node.Attributes.FirstOrDefault(f => f.Name == urlAttrib);
                    if (attr == null) continue;

                    var fixedUrl = callback(attr.Value);
                    if (fixedUrl != null)
                        attr.Value = fixedUrl;
                }
            }
        }
    }
}
