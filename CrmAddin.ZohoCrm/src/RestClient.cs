/*
 * Calls the Zoho CRM v2 REST API for one add-in. Each request from an instance passes through a
 * handler that logs traffic and attaches an OAuth token from the add-in, and its relative path
 * resolves against the base address given at construction. Record reads go through
 * GetRecordsAsync, which pages by page number and turns each data item into an AddressBookRecord
 * using the module's field list. Events instead page through a COQL query with a row offset.
 * Inserts, call activities and related-record reads build their own bodies or queries, while the
 * static GetServersAsync uses a separate client that only logs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ZohoCrm
{
	class RestClient
	{
		private readonly HttpClient _http;
		private readonly ZohoCrmAddin _addin;

		internal RestClient(ZohoCrmAddin addin, Uri uri)
		{
			_addin = addin;
			// The AuthorizingHandler wraps the add-in's logging handler, which wraps the factory's
			// handler, and it receives the add-in's OAuth retry check and token getter.
			_http = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(addin.CreateLoggingHttpHandler(hch), addin.OAuth.RetryRequired, addin.OAuth.GetAccessTokenAsync));
			// Every request path below is relative, such as crm/v2/org, and resolves against this
			// base address.
			_http.BaseAddress = uri;
		}

		internal async Task<JObject> DescribeFieldsAsync(string moduleApiName)
		{
			var result = JObject.Parse(await _http.GetStringAsync("crm/v2/settings/fields?module=" + moduleApiName).ConfigureAwait(false));
			// Tags the parsed field description with the module it was fetched for, so the caller
			// gets the module name along with the fields.
			result["module"] = moduleApiName;
			return result;
		}

		internal async Task<AddressBookRecord> GetRecordAsync(ZohoCrmModule module, string id)
		{
			// The path ends with the id rather than /search, so GetRecordsAsync also adds sorting,
			// the field list and page=1. FirstOrDefault gives null when the response is empty or
			// holds no record.
			return (await GetRecordsAsync("crm/v2/" + module.ApiName +  "/"  + id, HttpUtility.ParseQueryString("per_page=1"), module).ConfigureAwait(false)).FirstOrDefault();
		}

		internal async Task<IEnumerable<AddressBookRecord>> ListRecordsAsync(ZohoCrmModule module)
		{
			// Starts from an empty query, which GetRecordsAsync fills with sorting, fields and the
			// page number.
			var query = HttpUtility.ParseQueryString("");
			return await GetRecordsAsync("crm/v2/" + module.ApiName, query, module).ConfigureAwait(false);
		}

		internal async Task<IEnumerable<AddressBookRecord>> SearchRecordsAsync(ZohoCrmModule module, System.Collections.Specialized.NameValueCollection query)
		{
			// Because the path ends in /search, GetRecordsAsync keeps the caller's criteria as
			// they are and adds only the page number, writing it into this same collection.
			return await GetRecordsAsync("crm/v2/" + module.ApiName + "/search", query, module).ConfigureAwait(false);
		}

		internal async Task<IEnumerable<AppointmentRecord>> GetEventsAsync(DateTimeOffset start, DateTimeOffset end)
		{
			const string misoFormat = "yyyy-MM-ddTHH:mm:sszzz";
			// Selects only events that start at or after start and end at or before end. Both
			// bounds are rendered with the format above, which writes local time with its offset,
			// such as 13:05:00+02:00.
			const string soql = "select Start_DateTime, End_DateTime, Event_Title from Events "
				+ "where Start_DateTime >= '{0:" + misoFormat + "}' and End_DateTime <= '{1:" + misoFormat + "}' ";
			var query = string.Format(CultureInfo.InvariantCulture, soql, start, end);
			IEnumerable<AppointmentRecord> results = Enumerable.Empty<AppointmentRecord>();
			// Row offset into the COQL result, moving in steps of 200: the first request sends
			// limit 0,200 and the second sends 200,200.
			int offset = 0;
			while (true)
			{
				var body = new { select_query = query + $" limit {offset},200" };
				var response = await _http.PostJsonForResultAsString("crm/v2/coql", body).ConfigureAwait(false);
				// An empty body ends paging and keeps whatever was gathered so far.
				if (string.IsNullOrEmpty(response))
					break;
				var records = JObject.Parse(response);
				// Concat and the projection are deferred, so the AppointmentRecords are built only
				// when the caller enumerates the result, and built again on each enumeration.
				results = results.Concat(from o in records["data"].Values<JObject>()
										 select new AppointmentRecord(_addin, (string)o["id"])
										 {
											 Availability = AvailabilityState.Unknown,
											 Start = (DateTimeOffset)o["Start_DateTime"],
											 Subject = (string)o["Event_Title"],
											 End = o["End_DateTime"]?.ToObject<DateTimeOffset>() ?? DateTimeOffset.MaxValue
										 });
				var more = records.SelectToken("info.more_records");
				// Paging goes on only while info.more_records is present and is the boolean true;
				// a string "true" also stops it.
				if (more == null || more.Type != JTokenType.Boolean || !more.Value<bool>())
					break;
				offset += 200;
			}
			return results;
		}

		private async Task<IEnumerable<AddressBookRecord>> GetRecordsAsync(string path, System.Collections.Specialized.NameValueCollection query, ZohoCrmModule module)
		{
			// Pages are 1-based: the counter is raised before each request, so the first request
			// asks for page 1.
			int page = 0;
			if (!path.EndsWith("/search"))
			{
				// We need a consistently sorted record set to avoid duplicates/missing records.
				query["sort_by"] = "id";
				query["sort_order"] = "asc";
				// By default Zoho returns a limited number of fields.
				// We want the rest of the fields needed to fill the address book record.
				query["fields"] = string.Join(",", module.Fields.Select(f => f.ApiName));
			}
			IEnumerable<AddressBookRecord> results = Enumerable.Empty<AddressBookRecord>();
			while (true)
			{
				page++;
				// The page key is written into the collection passed in, so this call changes the
				// caller's query.
				query["page"] = page.ToString(CultureInfo.InvariantCulture);
				var response = await _http.GetStringAsync(path + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
				if (string.IsNullOrEmpty(response))
					break;
				var records = JObject.Parse(response);
				results = results.Concat(from o in records["data"].Values<JObject>()
										 select AddressBookRecordFromJObject(module, o));
				var more = records.SelectToken("info.more_records");
				if (more == null || more.Type != JTokenType.Boolean || !more.Value<bool>())
					break;
			}
			return results;
		}

		internal static object GetValue(JObject o, string property)
		{
			// An empty or null property name gives null without any lookup.
			if (!string.IsNullOrEmpty(property))
			{
				// SelectToken takes a JSON path, so a dotted name reads a nested property, and
				// with errorWhenNoMatch false a missing path yields null instead of throwing. A
				// JSON null also gives null; otherwise the JValue's raw value is returned.
				var val = o.SelectToken(property, false);
				if (val != null && val.Type != JTokenType.Null)
					return ((JValue)val).Value;
			}
			return null;
		}

		private AddressBookRecord AddressBookRecordFromJObject(ZohoCrmModule module, JObject record)
		{
			// Each module field becomes one AddressBookField. The value is read under the field's
			// API name, except for the company-name field of Contacts, which reads the name
			// property nested under that field.
			var v = from f in module.Fields
					select f.Descriptor.WellKnownName != FieldWellKnownName.CompanyName || !"Contacts".Equals(module.ApiName, StringComparison.OrdinalIgnoreCase) ?
						new AddressBookField(f.Descriptor, GetValue(record, f.ApiName)) :
						new AddressBookField(f.Descriptor, GetValue(record, f.ApiName + ".name"));
			// The record type is the one whose Id equals the module API name, ignoring case; First
			// throws if the add-in has none. The id is converted to a string with invariant
			// culture.
			return new AddressBookRecord(_addin.RecordTypes.First(rt => rt.Id.Equals(module.ApiName, StringComparison.OrdinalIgnoreCase)), Convert.ToString(record["id"], CultureInfo.InvariantCulture), v.ToArray());
		}

		internal async Task<AddressBookRecord> InsertAsync(AddressBookRecord addressBookRecord)
		{
			JObject jo = new JObject();
			// The module is matched to the record type's Id ignoring case, and First throws when
			// no module matches.
			var fields = _addin.Modules.First(m => m.ApiName.Equals(addressBookRecord.Type.Id, StringComparison.OrdinalIgnoreCase)).Fields;
			foreach (var field in addressBookRecord.Fields)
			{
				// Null values are left out of the body, and fields whose descriptor Id matches no
				// module field are dropped.
				if (field.Value != null)
				{
					var match = fields.FirstOrDefault(mf => mf.Descriptor.Id == field.Descriptor.Id);
					if (match != null)
					{
						// Full_Name is never sent itself: it is split at its last space, so "A B
						// C" gives First_Name "A B" and Last_Name "C". A name with no space goes
						// entirely into Last_Name, and empty or non-string values are skipped.
						if ("Full_Name".Equals(match.ApiName, StringComparison.Ordinal))
						{
							if (field.Value is string full && !string.IsNullOrEmpty(full))
							{
								var n = full.LastIndexOf(' ');
								if (-1 == n)
								{
									if (!jo.ContainsKey("Last_Name"))
									{
										jo.Add("Last_Name", full);
									}
									else
									{
										Logger.Warning($"Replacing Last_Name with '{field.Value}' for Full_Name.");
										jo["Last_Name"] = full;
									}
								}
								else
								{
									if (!jo.ContainsKey("First_Name"))
									{
										jo.Add("First_Name", full.Substring(0, n));
									}
									else
									{
										Logger.Warning($"Replacing First_Name with '{field.Value}' for Full_Name.");
										jo["First_Name"] = full.Substring(0, n);
									}
									if (!jo.ContainsKey("Last_Name"))
									{
										// A trailing space leaves an empty Last_Name, because
										// Substring(n + 1) starts at the end of the string.
										jo.Add("Last_Name", full.Substring(n + 1));
									}
									else
									{
										Logger.Warning($"Replacing Last_Name with '{field.Value}' for Full_Name.");
										jo["Last_Name"] = full.Substring(n + 1);
									}
								}
							}
						}
						else
						{
							// When an earlier field already set this key, the later value replaces
							// it with a warning, so among fields that map to one key the last one
							// in the record wins.
							if (!jo.ContainsKey(match.ApiName))
							{
								jo.Add(match.ApiName, JToken.FromObject(field.Value));
							}
							else
							{
								Logger.Warning($"Replacing {match.ApiName} with [{field.Value}].");
								jo[match.ApiName] = JToken.FromObject(field.Value);
							}
						}
					}
				}
			}

			// The record goes out as the only element of a data array.
			JObject createObject = new JObject(new JProperty("data", new JArray(jo)));

			using (var content = new StringContent(createObject.ToString(), Encoding.UTF8, "application/json"))
			{
				var response = await _http.PostAsync("crm/v2/" + addressBookRecord.Type.Id, content).ConfigureAwait(false);

				var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				var jObject = JObject.Parse(responseString);
				// The new id is read from the first data entry and assigned before the status
				// check; an absent path passes a null id.
				addressBookRecord = addressBookRecord.AssignId((string)jObject.SelectToken("data[0].details.id"));
				// Failure is read from each data entry's status field, not from the HTTP status
				// code. The first entry marked error is logged with the whole response and thrown
				// as an ArgumentException carrying its message.
				foreach (var status in ((JArray)jObject["data"]) ?? Enumerable.Empty<JToken>())
					if ("error".Equals((string)status["status"], StringComparison.Ordinal))
					{
						Logger.Error("Insert failed: " + jObject.ToString());
						throw new ArgumentException("Error: " + (string)status["message"]);
					}
			}
			
			return addressBookRecord;
		}

		internal async Task<RawImage> GetPictureAsync(string moduleName, string id)
		{
			var picture = await _http.GetAsync("crm/v2/" + moduleName + "/" + id + "/photo").ConfigureAwait(false);
			// A non-success status throws HttpRequestException rather than returning null.
			picture.EnsureSuccessStatusCode();
			// A response without a Content-Type header carries no image, so null is returned.
			if (picture.Content?.Headers.ContentType == null)
				return null;
			return new RawImage(await picture.Content.ReadAsByteArrayAsync().ConfigureAwait(false), picture.Content.Headers.ContentType.MediaType);
		}

		internal async Task<String> GetOrganizationId()
		{
			var info = JObject.Parse(await _http.GetStringAsync("crm/v2/org").ConfigureAwait(false));
			// Takes the zgid of the first org entry; a response without it gives null.
			var id = (string)info.SelectToken("org[0].zgid");
			return id;
		}

		internal static async Task<JObject> GetServersAsync()
		{
			// Uses its own short-lived client that logs under ZohoCrmServerInfoClient but has no
			// authorizing handler, and disposes it after the single request.
			using (var http = HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler, requestLog => DataLogger.Log("ZohoCrmServerInfoClient", DataDirection.Sent, requestLog), responseLog => DataLogger.Log("ZohoCrmServerInfoClient", DataDirection.Received, responseLog))))
			{
				var serverInfo = await http.GetStringAsync("https://accounts.zoho.com/oauth/serverinfo").ConfigureAwait(false);
				return JObject.Parse(serverInfo);
			}
		}

		internal async Task<JObject> AddActivityAsync(CallActivity activity)
		{
			// The activity is sent as the only element of a data array, and the parsed response is
			// returned without checking any status.
			var body = new { data = new CallActivity[] { activity } };
			var response = await _http.PostJsonForResultAsString("crm/v2/Calls", body).ConfigureAwait(false);
			return JObject.Parse(response);
		}

		internal async Task<IEnumerable<JObject>> GetRelatedRecordsAsync(string moduleName, string id, string relationName, string[] fields, int count)
		{
			var query = HttpUtility.ParseQueryString("");
			// Only one page is fetched, with count capped at 200: a count of 50 asks for 50, and a
			// count of 500 still asks for 200.
			query["per_page"] = Math.Min(200, count).ToString(CultureInfo.InvariantCulture);
			query["fields"] = String.Join(",", fields);

			var retn = await _http.GetForResultAs<JObject>("crm/v2/" + moduleName + "/" + id + "/" + relationName + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
			// For the Emails relation the list is read from email_related_list, and for every
			// other relation from data. A null response gives an empty sequence.
			var propertyName = relationName == "Emails" ? "email_related_list" : "data";

			return retn?[propertyName].Values<JObject>() ?? Enumerable.Empty<JObject>();
		}
	}
}
