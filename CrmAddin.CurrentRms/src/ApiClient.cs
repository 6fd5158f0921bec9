using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;
#if !NET_STANDARD && !NETSTANDARD2_0
using System.Net.Cache;
#endif

namespace CrmAddin.CurrentRms.Api
{
    class ApiClient
    {
        private readonly System.Net.Http.HttpClient _http;

        internal ApiClient(System.Net.Http.HttpClient http)
        {
            _http = http;
        }

        internal async Task<CustomField[]> GetCustomFieldsAsync()
        {
            var fields = new List<CustomField>();
            int pageNumber = 0;
            var query = HttpUtility.ParseQueryString($"per_page=100");
            while (true)
            {
                query["page"] = pageNumber.ToString(CultureInfo.InvariantCulture);
                var page = await _http.GetForResultAs<GetCustomFieldsResponse>($"custom_fields?{query}").ConfigureAwait(false);
                fields.AddRange(page.CustomFields);
                if (page.Meta.TotalRowCount < 100 || page.CustomFields.Length < 100) break;
                pageNumber++;
            }

            return fields.ToArray();
        }

        internal async Task<Member> GetMemberAsync(long id)
        {
            var response = await _http.GetForResultAs<MemberResponse>($"members/{id}").ConfigureAwait(false);
            return response.Member;
        }

        internal async Task<MembersResponse> GetMembersAsync(int maxRowCount, int page, string query = "")
        {
            var qs = HttpUtility.ParseQueryString(query);
            qs["per_page"] = maxRowCount.ToString(CultureInfo.InvariantCulture);
            qs["page"] = page.ToString(CultureInfo.InvariantCulture);
            return await _http.GetForResultAs<MembersResponse>($"members?{qs.XamarinSafeQueryToString()}").ConfigureAwait(false);
        }

        internal async Task<Activity> PostActivityAsync(Activity activity)
        {
            var envelope = new { activity = activity };
            var response = await _http.PostJsonForResultAs<ActivityResponse>($"activities", envelope).ConfigureAwait(false);
            return response.Activity;
        }

        internal async Task<Member> PostMemberAsync(Member member)
        {
            var envelope = new { member };
            var response = await _http.PostJsonForResultAs<MemberResponse>("members", envelope).ConfigureAwait(false);
            return response.Member;
        }
    }
}
