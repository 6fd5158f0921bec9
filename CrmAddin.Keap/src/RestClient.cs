/*
 * Typed wrapper over a caller-supplied HttpClient for the CRM REST API. The constructor fixes the
 * client's base address. Each method then builds a relative path plus a query string and passes it
 * to the GetForResultAs or PostJsonForResultAs extensions. List methods either take the fixed
 * paging query from GetQueryParams or add each filter only when it differs from zero, null or
 * default(DateTime). InitializeAsync loads UserInfo into Me, which stays null until that call
 * completes.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Keap.Api
{
	internal class RestClient
	{
		/// <summary>
		/// Supplied by the caller and changed in the constructor. Every request path below is
		/// relative to the base address set there.
		/// </summary>
		private readonly HttpClient _httpClient;

		internal RestClient(HttpClient http)
		{
			_httpClient = http;
			// The trailing slash matters: relative paths such as account/profile are appended
			// after v1/, whereas without it the last segment would be replaced. HttpClient refuses
			// a BaseAddress change once it has sent a request, so the instance passed in must not
			// have been used yet.
			_httpClient.BaseAddress = new Uri("https://api.infusionsoft.com/crm/rest/v1/");
		}

		internal async Task<AccountProfile> GetAccountProfileAsync()
		{
			return await _httpClient.GetForResultAs<AccountProfile>("account/profile").ConfigureAwait(false);
		}

		internal async Task<ListCompaniesResponse> ListCompaniesAsync(int limit, int offset)
		{
			// Passing null skips the since filter, so the query holds only order, limit and offset
			// before optional_properties is added.
			var queryString = GetQueryParams(limit, offset, null);
			queryString["optional_properties"] = "notes,fax_number";
			// The collection from ParseQueryString renders as an encoded key=value&key=value
			// string when interpolated, which is what makes this path valid.
			return await _httpClient.GetForResultAs<ListCompaniesResponse>($"companies?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListCompaniesResponse> FindCompanyAsync(string companyName)
		{
			// Seeded with limit=1 and no order or offset, so at most one company is asked for. The
			// collection URL-encodes companyName, so spaces or ampersands stay inside the value.
			var queryString = HttpUtility.ParseQueryString("limit=1");
			queryString["optional_properties"] = "notes,fax_number";
			queryString["company_name"] = companyName;
			return await _httpClient.GetForResultAs<ListCompaniesResponse>($"companies?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListContactsResponse> ListContactsAsync(int limit, int offset, DateTime lastUpdatedUtc)
		{
			// lastUpdatedUtc is a non-nullable DateTime, so since is always sent, even when the
			// value is default(DateTime).
			var queryString = GetQueryParams(limit, offset, lastUpdatedUtc);
			queryString["optional_properties"] = "job_title,contact_type,fax_numbers,website,notes";
			return await _httpClient.GetForResultAs<ListContactsResponse>($"contacts?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListUsersResponse> ListUsersAsync(int limit, int offset)
		{
			var queryString = GetQueryParams(limit, offset, null);
			return await _httpClient.GetForResultAs<ListUsersResponse>($"users?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListAppointmentsResponse> ListAppointmentsAsync(long contactId, DateTime since, DateTime until, int offset, int limit)
		{
			// Starts empty and adds each filter only when it is set; zero ids, default dates and
			// zero paging values are left out. For example, contactId 42 with limit 10 and the
			// rest unset yields contact_id=42&limit=10.
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (since != default(DateTime))
				queryString["since"] = since.ToString("O", CultureInfo.InvariantCulture);
			if (until != default(DateTime))
				queryString["until"] = until.ToString("O", CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListAppointmentsResponse>($"appointments?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListOrdersResponse> ListOrdersAsync(long contactId, DateTime since, DateTime until, int offset, int limit)
		{
			// Uses the same optional-filter scheme as ListAppointmentsAsync. Here limit is added
			// before offset, which changes only the key order in the query string.
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (since != default(DateTime))
				queryString["since"] = since.ToString("O", CultureInfo.InvariantCulture);
			if (until != default(DateTime))
				queryString["until"] = until.ToString("O", CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListOrdersResponse>($"orders?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListTasksResponse> ListTasksAsync(long contactId, long userId, DateTime since, DateTime until, int offset, int limit)
		{
			// Like the orders query, but it also has a user_id filter; a zero contactId or userId
			// leaves that filter off.
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (userId != 0)
				queryString["user_id"] = userId.ToString(CultureInfo.InvariantCulture);
			if (since != default(DateTime))
				queryString["since"] = since.ToString("O", CultureInfo.InvariantCulture);
			if (until != default(DateTime))
				queryString["until"] = until.ToString("O", CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListTasksResponse>($"tasks?{queryString}").ConfigureAwait(false);
		}

		/// <summary>
		/// Null until InitializeAsync finishes. The private setter is used only there, so any code
		/// reading Me must run after that call.
		/// </summary>
		internal UserInfo Me { get; private set; }

		internal async Task InitializeAsync()
		{
			var userInfo = await GetUserInfoAsync().ConfigureAwait(false);
			Me = userInfo;
		}

		internal async Task<ListEmailsResponse> ListEmailsAsync(string emailAddress, long contactId, DateTime since, DateTime until, int offset, int limit)
		{
			// The dates map to since_sent_date and until_sent_date rather than since and until. A
			// null emailAddress is skipped, but an empty string is still sent as an empty email
			// value.
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (emailAddress != null)
				queryString["email"] = emailAddress;
			if (since != default(DateTime))
				queryString["since_sent_date"] = since.ToString("O", CultureInfo.InvariantCulture);
			if (until != default(DateTime))
				queryString["until_sent_date"] = until.ToString("O", CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListEmailsResponse>($"emails?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListFilesResponse> ListFilesAsync(long contactId, int offset, int limit)
		{
			// Files take only contact and paging filters, with no date range.
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListFilesResponse>($"files?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListNotesResponse> ListNotesAsync(long contactId, long userId, int offset, int limit)
		{
			var queryString = HttpUtility.ParseQueryString("");
			if (contactId != 0)
				queryString["contact_id"] = contactId.ToString(CultureInfo.InvariantCulture);
			if (userId != 0)
				queryString["user_id"] = userId.ToString(CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			return await _httpClient.GetForResultAs<ListNotesResponse>($"notes?{queryString}").ConfigureAwait(false);
		}

		internal async Task<ListOpportunitiesResponse> ListOpportunitiesAsync(long userId, string searchTerm, int offset, int limit)
		{
			// searchTerm is omitted only when null; a userId of 0 drops the user filter.
			var queryString = HttpUtility.ParseQueryString("");
			if (userId != 0)
				queryString["user_id"] = userId.ToString(CultureInfo.InvariantCulture);
			if (limit != 0)
				queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			if (offset != 0)
				queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			if (searchTerm != null)
				queryString["search_term"] = searchTerm;
			return await _httpClient.GetForResultAs<ListOpportunitiesResponse>($"opportunities?{queryString}").ConfigureAwait(false);
		}

		internal async Task<UserInfo> GetUserInfoAsync()
		{
			// Resolved against the base address like every other path, so it sits under the REST
			// base rather than the host root.
			return await _httpClient.GetForResultAs<UserInfo>($"oauth/connect/userinfo").ConfigureAwait(false);
		}

		internal async Task<AppConfigSettings> GetAppConfigAsync()
		{
			return await _httpClient.GetForResultAs<AppConfigSettings>($"setting/application/configuration").ConfigureAwait(false);
		}

		private static NameValueCollection GetQueryParams(int limit, int offset, DateTime? lastUpdatedUtc)
		{
			// Unlike the per-endpoint builders, this seeds order=id and always writes limit and
			// offset, zeros included. For example, limit 50, offset 100 and no date give
			// order=id&limit=50&offset=100.
			var queryString = HttpUtility.ParseQueryString("order=id");
			queryString["limit"] = limit.ToString(CultureInfo.InvariantCulture);
			queryString["offset"] = offset.ToString(CultureInfo.InvariantCulture);
			if (lastUpdatedUtc != null)
			{
				queryString["since"] = lastUpdatedUtc?.ToString("O", CultureInfo.InvariantCulture);
			}
			return queryString;
		}

		internal async Task<Company> CreateCompanyAsync(Company company)
		{
			// Asks for the same optional_properties as ListCompaniesAsync and FindCompanyAsync, so
			// created and listed companies request the same extra fields.
			return await _httpClient.PostJsonForResultAs<Company>("companies?optional_properties=notes,fax_number", company).ConfigureAwait(false);
		}

		internal async Task<Contact> CreateContactAsync(Contact contact)
		{
			// Requests the same five optional properties as ListContactsAsync, listed in a
			// different order.
			return await _httpClient.PostJsonForResultAs<Contact>("contacts?optional_properties=notes,fax_numbers,job_title,contact_type,website", contact).ConfigureAwait(false);
		}

		internal async Task<KeapTask> CreateTaskAsync(KeapTask task)
		{
			// Has no query string. KeapTask's ignore-default attributes keep a zero Id, a null
			// Contact, an unset CreationDate, a zero Priority, a null Url and a zero UserId out of
			// the JSON when Json.NET writes it.
			return await _httpClient.PostJsonForResultAs<KeapTask>("tasks", task).ConfigureAwait(false);
		}

		internal async Task<Contact> GetContactAsync(long contactId)
		{
			// Fetches one contact by id without optional_properties, unlike CreateContactAsync and
			// ListContactsAsync.
			return await _httpClient.GetForResultAs<Contact>($"contacts/{contactId}").ConfigureAwait(false);
		}
	}
}
