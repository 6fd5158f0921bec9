/*
 * Turns search parameters into a contacts request URL: either a single contact's path or the
 * collection URL with query filters.
 */
using System;
using System.Web;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.CloudContacts.Extensions
{
    public static class SearchParametersExtensions
    {
        public static string ToParametrizedUrl(this IXRIRIX.Common.Core.SearchParameters searchParameters, string baseUrl, bool withImages = true)
        {
            var builder = new UriBuilder(baseUrl);
            // An id short-circuits every other parameter, e.g. base .../contacts with Id 42 gives
            // .../contacts/42 with no query.
            if (!searchParameters.Id.IsNullOrEmpty())
            {
                builder.Path =  builder.Path + "/" + searchParameters.Id;
                return builder.ToString();
            }

            var qs = HttpUtility.ParseQueryString("");
            // Offset and Count are sent only when positive, as skip and limit.
            if (searchParameters.Offset > 0)
            {
                qs["skip"] = searchParameters.Offset.ToString();
            }
            if (withImages)
            {
                qs["images"] = "1";
            }
            if (searchParameters.Count > 0)
            {
                qs["limit"] = searchParameters.Count.ToString();
            }
            if (searchParameters.TelephoneNumber != null)
            {
                qs["number"] = searchParameters.TelephoneNumber.SearchDigits;
            }
            // Email is set through the indexer and Others are added afterwards, so both end up as
            // repeated other values; names and places are likewise sent as repeated who and where
            // values.
            if (searchParameters.EmailAddress != null)
            {
                qs["other"] = searchParameters.EmailAddress;
            }
            foreach (var name in searchParameters.Names.ToEnumerableWithNullCheck())
            {
                qs.Add("who", name);
            }
            foreach (var name in searchParameters.Others.ToEnumerableWithNullCheck())
            {
                qs.Add("other", name);
            }
            foreach (var name in searchParameters.Places.ToEnumerableWithNullCheck())
            {
                qs.Add("where", name);
            }
            builder.Query = qs.XamarinSafeQueryToString();
            return builder.ToString();
        }
    }
}
