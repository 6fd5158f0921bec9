/*
 * Wraps the Recruit CRM REST API over a caller-supplied HttpClient, which the constructor points
 * at the v1 base address with a bearer token. The methods create records, page through lists,
 * search a resource, and read sales-pipeline stages, mostly as raw JSON. Search responses come
 * back either as a paged object or as a bare array, and both are normalised into GetResponse. A
 * NextPageUrl from that response is then fetched as is by SearchNextPageAsync.
 */
#region Imports

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

#endregion

namespace CrmAddin.RecruitCrm.Api
{
	internal class RecruitCrmApiClient : BaseJsonApiClient
	{
		#region Constructors

		internal RecruitCrmApiClient( System.Net.Http.HttpClient httpClient, string apiToken )
			: base( httpClient )
		{
			// These settings change the HttpClient passed in, so every other user of that instance
			// gets the same base address and token.
			httpClient.BaseAddress = new Uri( "https://api.recruitcrm.io/v1/" );
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue( "Bearer", apiToken );
		}

		#endregion

		#region Internal Methods

		internal async Task<JObject> CreateRecordAsync( string resource, JObject data )
		{
			return await HttpClient.PostJsonForResultAs<JObject>( resource, data ).ConfigureAwait( false );
		}

		internal async Task<IReadOnlyDictionary<long, string>> GetContactStagesAsync()
		{
			Dictionary<long, string> dict = new Dictionary<long, string>();
			// The pipeline endpoint may answer with an array of stages or with a single stage
			// object; any other token type yields an empty dictionary.
			var ot = await HttpClient.GetForResultAs<JToken>( "sales-pipeline" ).ConfigureAwait( false );

			if ( ot.Type == JTokenType.Array )
			{
				foreach ( JToken t in ( JArray ) ot )
				{
					// Keyed by stage_id, so a repeated id keeps the label of its last occurrence.
					dict[( long ) t["stage_id"]] = ( string ) t["label"];
				}
			}
			else if ( ot.Type == JTokenType.Object )
			{
				return new Dictionary<long, string>()
				{
					[( long ) ot["stage_id"]] = ( string ) ot["label"]
				};
			}

			return dict;
		}

		internal async Task<GetResponse> GetPageAsync( string resource, int limit, int page )
		{
			// Limit and page go straight into the query string, for example
			// "contacts?limit=50&page=2".
			return await HttpClient.GetForResultAs<GetResponse>( resource + $"?limit={limit}&page={page}" ).ConfigureAwait( false );
		}

		internal async Task<JObject[]> ListAsync( string resource )
		{
			return await HttpClient.GetForResultAs<JObject[]>( resource ).ConfigureAwait( false );
		}

		internal async Task<GetResponse> SearchAsync( string resource, bool exactSearch,
			string email = null, string firstName = null, string lastName = null, string companyName = null,
			string state = null, string country = null, string slug = null, string contactNumber = null )
		{
			// An empty parsed query gives a writable collection whose string form is URL-encoded.
			var parameters = HttpUtility.ParseQueryString( string.Empty );
			// A slug lookup takes precedence: all other filters and exact_search are left out.
			if ( !string.IsNullOrEmpty( slug ) )
			{
				// Only add slug when available
				parameters[resource.Substring( 0, resource.Length - 1 ) + "_slug"] = slug;
			}
			else
			{
				if ( !string.IsNullOrEmpty( email ) ) parameters["email"] = email;
				if ( !string.IsNullOrEmpty( firstName ) ) parameters["first_name"] = firstName;
				if ( !string.IsNullOrEmpty( lastName ) ) parameters["last_name"] = lastName;
				if ( !string.IsNullOrEmpty( companyName ) ) parameters["company_name"] = companyName;
				if ( !string.IsNullOrEmpty( state ) ) parameters["state"] = state;
				if ( !string.IsNullOrEmpty( contactNumber ) ) parameters["contact_number"] = contactNumber;
				if ( !string.IsNullOrEmpty( country ) ) parameters["country"] = country;
				parameters["exact_search"] = exactSearch ? "1" : "0";
			}

			var result = await HttpClient.GetForResultAs<JToken>( $"{resource}/search?{parameters.XamarinSafeQueryToString()}" ).ConfigureAwait( false );
			if ( result.Type != JTokenType.Array )
			{
				// A non-array response is deserialised as a paged response, which may carry a
				// NextPageUrl.
				return result.ToObject<GetResponse>();
			}

			// A bare array is wrapped with no NextPageUrl, so callers will not request further
			// pages.
			GetResponse r = new GetResponse
			{
				Data = result.ToObject<JObject[]>()
			};
			return r;
		}

		internal async Task<GetResponse> SearchNextPageAsync( string nextPageUrl )
		{
			return await HttpClient.GetForResultAs<GetResponse>( nextPageUrl ).ConfigureAwait( false );
		}

		#endregion
	}
}
