/*
 * Reads the code and message elements shared by every reply; a missing code gives null and no
 * messages give an empty array.
 */
using System.Linq;
using System.Xml.Linq;

namespace CrmAddin.Torvevo
{
    internal class TorvevoApiResult
    {
        internal string Code { get; private set; }
        internal string[] Messages { get; private set; }

        internal TorvevoApiResult(XElement xml)
        {
            Code = xml.Element("code")?.Value;
            Messages = xml.Elements("message")?.Select(e => e.Value)?.ToArray() ?? new string[0];
        }
    }
}
