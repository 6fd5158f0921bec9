/*
 * Parses replies to create requests. A single result adds the record and id to the shared code and
 * messages. The batch form holds a status plus one such result for each item element, in document
 * order.
 */
using System.Linq;
using System.Xml.Linq;

namespace CrmAddin.Torvevo
{
    internal class CreateResult : TorvevoApiResult
    {
        internal string Record { get; private set; }
        internal string Id { get; private set; }

        internal CreateResult(XElement xml) : base(xml)
        {
            Record = xml.Element("record")?.Value;
            Id = xml.Element("id")?.Value;
        }
    }

    internal class CreateResults
    {
        internal string Status { get; private set; }
        internal CreateResult[] Items { get; private set; }

        internal CreateResults(XElement xml)
        {
            Status = xml.Element("status")?.Value;
            Items = xml.Elements("item")?.Select(x => new CreateResult(x))?.ToArray();
        }
    }
}
