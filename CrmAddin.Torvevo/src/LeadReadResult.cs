/*
 * Keeps the response element as Lead only when the base result's Code is "0"; otherwise Lead stays
 * null.
 */
using System.Xml.Linq;

namespace CrmAddin.Torvevo
{
    internal class LeadReadResult : TorvevoApiResult
    {
        internal XElement Lead { get; private set; }

        internal LeadReadResult(
            XElement xml
        ) : base(xml)
        {
            if (Code != "0")
            {
                return;
            }

            Lead = xml;
        }
    }
}
