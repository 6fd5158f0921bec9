/*
 * Wraps an HttpClient to call the CalneTo REST API. Create is the only way to obtain an instance:
 * it authenticates by posting to /auth/verify, stores the returned token, and disposes the
 * instance and rethrows if that fails. Every API call except FetchAvatar goes through SendRequest.
 * SendRequest places the path under /api/1, appends the API key as a query parameter, form-encodes
 * bodies for POST and PUT, and turns JSON error bodies from 400 and 500 responses into
 * CalneToClientException. The underlying HttpClient is disposed only when this class created it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Device.CalneTo.Client.Exceptions;
using Device.CalneTo.Client.RestDTO;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;

namespace Device.CalneTo.Client
{
	public sealed class RestClient : IDisposable
	{
		public string BaseUrl { get; }
		public string ApiKey { get; }

		private readonly HttpClient _httpClient;
		private readonly bool _disposeHttpClient;

		public static async Task<RestClient> Create(string apiKey, string baseUrl, string userAgent = null,
			HttpClient httpClient = null)
		{
			var client = new RestClient(baseUrl, apiKey, userAgent, httpClient);
			try
			{
				await client.Authenticate();
			}
			catch
			{
				client.Dispose();
				throw;
			}


			return client;
		}

		private RestClient(string baseUrl, string apiKey, string userAgent = null, HttpClient httpClient = null)
		{
			BaseUrl = baseUrl.AddPrefix("https://", StringComparison.OrdinalIgnoreCase);
			ApiKey = apiKey;
			// Records ownership: an HttpClient supplied by the caller is left for the caller to
			// dispose.
			_disposeHttpClient = httpClient == null;
			_httpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
			if (!userAgent.IsNullOrEmpty())
			{
				// The header goes into the client's defaults, so with a caller-supplied HttpClient
				// it also applies to that client's other requests.
				_httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
			}
		}
		private async Task Authenticate()
		{
			// A response without Data throws here, which makes Create dispose the client and
			// rethrow.
			Token = (await PostRequest<VerifyResponseDto>("/auth/verify", null)).Data.Token;
		}

		public string Token { get; private set; }

		public async Task<UserDto> GetUserData()
		{
			return (await GetRequest<UsersProfileResponseDto>("/users/profile")).Data.User;
		}

		public async Task<RawImage> FetchAvatar(string path)
		{
			var fullUrl = new Uri(new Uri(BaseUrl), path);
			using (var response = await _httpClient.GetAsync(fullUrl))
			{
				// A failed download yields null instead of an exception.
				if (!response.IsSuccessStatusCode)
					return null;
				return new RawImage(await response.Content.ReadAsByteArrayAsync(),
					response.Content.Headers.ContentType.MediaType);
			}
		}

		public Task<ContactDto> DeleteContact(string contactId)
		{
			// contactId is concatenated into the path as given, without escaping.
			return SendRequest<ContactDto>(HttpMethod.Delete, "/contacts/" + contactId);
		}

		public Task<GetNumbersDto> GetNumbers(string contactId)
		{
			return GetRequest<GetNumbersDto>("/contacts/" + contactId + "/numbers");
		}

		public Task<GetAddressesDto> GetAddresses(string contactId)
		{
			return GetRequest<GetAddressesDto>("/contacts/" + contactId + "/addresses");
		}

		public Task<GetEmailsDto> GetEmails(string contactId)
		{
			return GetRequest<GetEmailsDto>("/contacts/" + contactId + "/emails");
		}

		public Task<ContactDto> AddEmail(string contactId, string type, string email)
		{
			var payload = new Dictionary<string, string> { { "type", type }, { "email", email } };
			return SendRequest<ContactDto>(HttpMethod.Post, "/contacts/" + contactId + "/emails", body: payload);
		}

		public Task<ContactDto> UpdateEmail(string contactId, int index, string type, string email)
		{
			var payload = new Dictionary<string, string> { { "type", type }, { "email", email } };
			// index selects the entry by its position in the contact's email list, as placed in
			// the URL.
			return SendRequest<ContactDto>(HttpMethod.Put, $"/contacts/{contactId}/emails/{index}", body: payload);
		}

		public Task<ContactDto> UpdateNumber(string contactId, int index, string type, string number)
		{
			var payload = new Dictionary<string, string> { { "type", type }, { "number", number } };
			return SendRequest<ContactDto>(HttpMethod.Put, $"/contacts/{contactId}/numbers/{index}", body: payload);
		}

		public Task<ContactDto> DeleteAddress(string contactId, int index)
		{
			return SendRequest<ContactDto>(HttpMethod.Delete, $"/contacts/{contactId}/addresses/{index}");
		}

		public Task<ContactDto> DeleteNumber(string contactId, int index)
		{
			return SendRequest<ContactDto>(HttpMethod.Delete, $"/contacts/{contactId}/numbers/{index}");
		}

		public Task<ContactDto> DeleteEmail(string contactId, int index)
		{
			return SendRequest<ContactDto>(HttpMethod.Delete, $"/contacts/{contactId}/emails/{index}");
		}

		public Task<ContactDto> UpdateAddress(string contactId, int index, string number, string street, string city,
			string county, string postcode, string country)
		{
			var payload = new Dictionary<string, string>
			{
				{ "number", number },
				{ "street", street },
				{ "city", city },
				{ "county", county },
				{ "postcode", postcode },
				{ "country", country }
			};
			return SendRequest<ContactDto>(HttpMethod.Put, $"/contacts/{contactId}/addresses/{index}",
				body: payload);
		}

		public Task<ContactDto> AddAddress(string contactId, string number, string street, string city, string county,
			string postcode, string country)
		{
			var payload = new Dictionary<string, string>
			{
				{ "number", number },
				{ "street", street },
				{ "city", city },
				{ "county", county },
				{ "postcode", postcode },
				{ "country", country }
			};
			return SendRequest<ContactDto>(HttpMethod.Post, "/contacts/" + contactId + "/addresses",
				body: payload);
		}

		public Task<ContactDto> AddNumber(string contactId, string type, string number)
		{
			var payload = new Dictionary<string, string> { { "type", type }, { "number", number } };
			return SendRequest<ContactDto>(HttpMethod.Post, "/contacts/" + contactId + "/numbers", body: payload);
		}

		public Task<ContactDto> CreateOrUpdateContact(string integrationId, string title, string firstName,
			string prep, string lastName, string displayName, string jobTitle, string dept, string skype,
			string twitter, string facebook, string website, string company, string contactId = null)
		{
			// Without a contactId, the contact is created with POST /contacts; with one, it is
			// updated with PUT /contacts/{id}/, including the trailing slash.
			var path = contactId.IsNullOrEmpty() ? "/contacts" : "/contacts/" + contactId + "/";
			var payload = new Dictionary<string, string>
			{
				{ "title", title },
				{ "first_name", firstName },
				{ "last_name", lastName },
				{ "display_name", displayName },
				{ "job_title", jobTitle },
				{ "department", dept },
				{ "website", website },
				{ "company", company }
			};
			var method = contactId.IsNullOrEmpty() ? HttpMethod.Post : HttpMethod.Put;
			return SendRequest<ContactDto>(method, path, body: payload);
		}

		public async Task<GetCallsDto> GetCalls(int? page = null, int? perPage = null)
		{
			// Only the parameters that are given are sent; the page size goes in the "per-page"
			// key.
			var nvc = new NameValueCollection();
			if (page != null)
				nvc["page"] = page.ToString();
			if (perPage != null)
				nvc["per-page"] = perPage.ToString();

			return await GetRequest<GetCallsDto>("/calls", nvc);
		}


		public async Task<GetContactsDto> GetContacts(int? page = null, int? perPage = null)
		{
			var nvc = new NameValueCollection();
			if (page != null)
				nvc["page"] = page.ToString();
			if (perPage != null)
				nvc["per-page"] = perPage.ToString();

			return await GetRequest<GetContactsDto>("/contacts", nvc);
		}

		public async Task<GetUsersDto> GetUsers()
		{
			return await GetRequest<GetUsersDto>("/users");
		}

		private async Task<T> SendRequest<T>(HttpMethod method, string path, NameValueCollection urlParams = null,
			Dictionary<string, string> body = null)
		{
			var requestUri = new Uri(new Uri(BaseUrl), $"/api/1" + path).ToString();
			var builder = new UriBuilder(requestUri);
			// The collection from ParseQueryString URL-encodes its values when converted with
			// ToString.
			var nvc = System.Web.HttpUtility.ParseQueryString(string.Empty);
			if (urlParams != null)
			{
				foreach (var key in urlParams.AllKeys)
				{
					nvc[key] = urlParams[key];
				}
			}

			// Set after copying urlParams, so it overrides any api_key passed in those parameters.
			nvc["api_key"] = this.ApiKey;
			builder.Query = nvc.ToString();
			requestUri = builder.ToString();

			HttpContent content = null;
			if (body != null)
			{
				// A body is ignored for GET and DELETE; only POST and PUT send form-encoded
				// content.
				if (method == HttpMethod.Post || method == HttpMethod.Put)
					content = new FormUrlEncodedContent(body);
			}

			try
			{
				return await this._httpClient.SendContentForResultAs<T>(method, requestUri, content);
			}
			catch (HttpResponseException respEx)
			{
				// Only 400 and 500 responses with a JSON body become CalneToClientException
				// carrying the parsed ErrorDto; all other HTTP failures are rethrown as they are.
				if (respEx.StatusCode == HttpStatusCode.InternalServerError ||
					respEx.StatusCode == HttpStatusCode.BadRequest)
				{
					if (respEx.Content.IsValidJson())
					{
						throw new CalneToClientException(respEx.Content.DeserializeFromJson<ErrorDto>(), respEx);
					}
				}
				throw;
			}
			finally
			{
				// The request content is disposed whether the send succeeds or fails.
				content?.Dispose();
			}
		}

		private Task<T> GetRequest<T>(string path, NameValueCollection urlParams = null)
		{
			return SendRequest<T>(HttpMethod.Get, path, urlParams);
		}

		private Task<T> PostRequest<T>(string path, object payload)
		{
			return SendRequest<T>(HttpMethod.Post, path, body: null);
		}

		public void Dispose()
		{
			if (_disposeHttpClient)
				_httpClient?.Dispose();
		}
		public Task<ContactSearchDto> SearchTerm(string term)
		{
			// The search term is placed in the path as given, without escaping.
			return GetRequest<ContactSearchDto>($"/contacts/search/{term}");
		}
	}
}
