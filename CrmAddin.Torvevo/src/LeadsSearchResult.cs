/*
 * Parses a successful lead search page into its counters and record elements. For a non-zero code
 * the counters stay 0 and Records stays null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CrmAddin.Torvevo
{
    internal class LeadsSearchResult : TorvevoApiResult
    {
        internal int Total { get; set; }
        internal int Page { get; set; }
        internal int PerPage { get; set; }

        internal XElement[] Records { get; set; }

        internal LeadsSearchResult(
            XElement xml
        ) : base(xml)
        {
            if (Code != "0")
            {
                return;
            }

            // A missing total, page or perpage element passes null to int.Parse, which throws
            // ArgumentNullException.
            Total = int.Parse(xml.Element("total")?.Value, CultureInfo.InvariantCulture);
            Page = int.Parse(xml.Element("page")?.Value, CultureInfo.InvariantCulture);
            PerPage = int.Parse(xml.Element("perpage")?.Value, CultureInfo.InvariantCulture);

            // A response without a records element yields an empty array.
            Records = xml.Element("records")?.Elements("record")?.ToArray() ?? Array.Empty<XElement>();
        }
    }
}
