using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Device.NewSip.Client.Extras;
using Device.NewSip.Utils;

namespace Device.NewSip.Client
{
    // A SIP request or response as the engine passes it on: start line, headers, body and the parties it names.
    public class SipMessage
    {
        private readonly SipParser.Parsed _parsed;

        public SipMessage(string text)
        {
            _parsed = SipParser.Parse(text ?? string.Empty, true);
        }

        public static implicit operator SipMessage(string text) => new SipMessage(text);

        public NameValueCollection Headers => _parsed.Headers;
        public string Body => _parsed.Body;
        public string UserAgent => Headers["User-Agent"];
        public string Server => Headers["Server"];
        public string CallInfo => Headers["Call-Info"];
        public SipContact FromContact => SipContact.Parse(Headers["From"]);
        public SipContact ToContact => SipContact.Parse(Headers["To"]);
        public SipContact AssertedIdentityContact => SipContact.Parse(Headers["P-Asserted-Identity"]);

        // The parts of a multipart body (e.g. a resource list of dialog-info documents).
        public IEnumerable<SipExtra> Extras
        {
            get
            {
                var boundary = Regex.Match(Headers["Content-Type"] ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
                if (boundary.Length == 0)
                {
                    return Enumerable.Empty<SipExtra>();
                }
                return Body.Split(new[] { "--" + boundary }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim()).Where(w => w.Length > 0 && w != "--")
                    .Select(s => new SipExtra(SipParser.Parse(s, false)));
            }
        }
    }
}
