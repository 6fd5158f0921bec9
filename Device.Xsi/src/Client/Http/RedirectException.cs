/*
 * Exception holding the old and new URL of a redirect, with a message of the form "Redirect: old
 * -> new".
 */
using System;

namespace Device.Xsi.Client.Http
{
    public class RedirectException : Exception
    {
        public string OldUrl { get; }
        public string NewUrl { get; }

        public RedirectException(string oldUrl, string newUrl) : base($"Redirect: {oldUrl} -> {newUrl}")
        {
            OldUrl = oldUrl;
            NewUrl = newUrl;
        }
    }
}
