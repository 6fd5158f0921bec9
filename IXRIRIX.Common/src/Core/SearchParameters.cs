using System.Collections.Generic;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Core
{
    /// <summary>
    /// What a search looks for: an id, a number, an email, name/place/other words or free text,
    /// with Offset and Count paging over the matches.
    /// </summary>
    public class SearchParameters
    {
        public string Id { get; set; }
        public PhoneNumber TelephoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string[] Names { get; set; }
        public string[] Places { get; set; }
        public string[] Others { get; set; }
        public string Query { get; set; }
        public int Offset { get; set; }
        public int Count { get; set; }
        public bool WithPictures { get; set; }

        public string ToLogString()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(Id)) parts.Add($"Id={Id}");
            if (TelephoneNumber != null) parts.Add($"Tel={TelephoneNumber.SearchDigits}");
            if (!string.IsNullOrEmpty(EmailAddress)) parts.Add($"Email={EmailAddress}");
            if (Names != null) parts.Add($"Names=[{string.Join(",", Names)}]");
            if (Places != null) parts.Add($"Places=[{string.Join(",", Places)}]");
            if (Others != null) parts.Add($"Others=[{string.Join(",", Others)}]");
            if (!string.IsNullOrEmpty(Query)) parts.Add($"Query={Query}");
            parts.Add($"Offset={Offset}, Count={Count}, WithPictures={WithPictures}");
            return string.Join(", ", parts);
        }

        public override string ToString() => ToLogString();
    }
}
