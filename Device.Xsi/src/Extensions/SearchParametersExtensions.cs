/*
 * Turns search parameters into the name/value filter map sent to XSI. The free-text query always
 * fills both the extension and number terms with OR matching. A telephone number, when present,
 * replaces the number term and suppresses the name, email and department terms. Without one, those
 * terms are added as case-insensitive "/i" patterns.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi.Extensions
{
    public static class SearchParametersExtensions
    {
        public static Dictionary<string, string> ToXsiFilter(this SearchParameters p)
        {
            var dic = new Dictionary<string, string>();
            // Everything but letters and digits is stripped before the '*' wrapping, so a query of
            // "10-01" searches for 1001.
            var q = p.Query.LettersAndDigitsOnly().SurroundWith("*");
            dic["extension"] = q;
            dic["number"] = q;
            dic["searchCriteriaModeOr"] = "True";

            if (p.TelephoneNumber != null)
            {
                dic["number"] = p.TelephoneNumber.DialString.SurroundWith("*");
            }
            else
            {
                if (p.Names?.Any() == true)
                {
                    // Picks the longest name. The sort is stable, so among equal lengths the last
                    // one listed wins: ["Ann","Maria","Peter"] yields "Peter".
                    var word = p.Names.OrderBy(o => o.Length).Last();
                    word = word.Replace("/", "\\/"); // xsi re-parses the value + it used operator '/' for regex, so we have to escape it
                    dic["firstName"] = word.SurroundWith("*", "*") + "/i";
                    dic["lastName"] = word.SurroundWith("*", "*") + "/i";
                }
                if (!p.EmailAddress.IsNullOrEmpty())
                {
                    dic["emailAddress"] = p.EmailAddress + "/i";
                }
                if (p.Others?.Any() == true)
                {
                    // Only the first of the other terms is used, and it becomes the department
                    // pattern.
                    var word = p.Others.First();
                    word = word.Replace("/", "\\/"); // xsi re-parses the value + it used operator '/' for regex, so we have to escape it
                    dic["department"] = word.SurroundWith("*", "*") + "/i";
                }
                dic["searchCriteriaModeOr"] = "True";
            }
            return dic;
        }

    }
}
