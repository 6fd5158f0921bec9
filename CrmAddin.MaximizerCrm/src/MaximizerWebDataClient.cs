/*
 * Connects to a CRM's JSON data service over HTTP and runs address-book lookups, note creation and
 * record inserts against it. After construction, InitializeAsync resolves the service base
 * address, reads the API version, gets or checks an auth token and reads the address-book schema
 * into the field projection `_fields`. Every service call goes through PerformRequestAsync, which
 * adds the token and retries once after re-authenticating when the reply reports error -20003. It
 * then passes the reply to GetJObjectOrThrowAsync, which checks the content type and result code.
 * The schema step replaces the default field-name lists, and those lists drive the two search
 * builders; InitializeAsync must finish before any search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Utils;

namespace CrmAddin.MaximizerCrm
{
	/// <summary>
	/// Holds one HttpClient and per-session state (version, token, field lists, projection), with
	/// no locking of its own.
	/// </summary>
	internal class MaximizerWebDataClient
	{
	#region Properties
		/// <summary>Third-party app client id</summary>
		internal const string ClientId = @"CLIENT_ID_PLACEHOLDER";

		/// <summary>Third-party app client secret</summary>
		internal const string ClientSecret = @"CLIENT_SECRET_PLACEHOLDER";

		/// <summary>
		/// Stays 1.0 if GetSystemInfo cannot be parsed, which makes
		/// AbEntryReadAsync(SearchParameters) use the search-string form.
		/// </summary>
		internal Version ApiVersion { get; private set; } = new Version(1, 0);

		/// <summary>
		/// Wraps whichever list is current when called; InitializeFieldsAsync assigns new lists, so
		/// a view taken before it keeps showing the old defaults.
		/// </summary>
		internal ReadOnlyCollection<string> PhoneFields
		{
			get { return _phoneFields.AsReadOnly(); }
		}

		/// <summary>
		/// Defaults used until the schema is read, and kept if the schema reply has no data.
		/// </summary>
		private List<string> _phoneFields = new List<string>
		{
			"Phone1",
			"Phone2",
			"Phone3",
			"Phone4",
		};

		internal ReadOnlyCollection<string> EmailFields
		{
			get { return _emailFields.AsReadOnly(); }
		}

		private List<string> _emailFields = new List<string>
		{
			"Email1",
			"Email2",
			"Email3",
		};

		internal ReadOnlyCollection<string> NameFields
		{
			get { return _nameFields.AsReadOnly(); }
		}

		private List<string> _nameFields = new List<string>
		{
			"FullName",
			"CompanyName",
		};

		internal ReadOnlyCollection<string> AddressFields
		{
			get { return _addressFields.AsReadOnly(); }
		}

		/// <summary>
		/// Empty by default, so place terms add no query clauses unless the schema supplies
		/// AddressObject fields.
		/// </summary>
		private List<string> _addressFields = new List<string>
		{
		};

		internal ReadOnlyCollection<string> WordFields
		{
			get { return _wordFields.AsReadOnly(); }
		}

		/// <summary>
		/// Fields matched against the free-text "Others" search terms.
		/// </summary>
		private List<string> _wordFields = new List<string>
		{
			"WebSite",
			"Type"
		};

		/// <summary>
		/// Per-region vendor credentials; InitializeAsync picks one by the first host label, so
		/// "caw.example.com" gives "caw", matching "CAW" case-insensitively, and First throws
		/// InvalidOperationException when nothing matches.
		/// </summary>
		private static readonly CloudVendorAuthInfo[] CloudVendorAuthInfos = new[]
		{
			new CloudVendorAuthInfo("CAW", "VENDOR_ID_PLACEHOLDER", "APP_KEY_PLACEHOLDER"),
			new CloudVendorAuthInfo("UKW", "VENDOR_ID_PLACEHOLDER", "APP_KEY_PLACEHOLDER")
		};

		internal CloudVendorAuthInfo CloudVendor { get; set; }

		internal string AppUrl { get; private set; }

		internal string UID { get; set; }

		internal string Password { get; set; }

		internal string Database { get; set; }

		internal OAuthClient OAuth { get; set; }

		/// <summary>
		/// With an OAuth client the current access token is used; otherwise it is the token stored
		/// by ReAuthenticateAsync, which is null until that runs.
		/// </summary>
		private string AuthToken
		{
			get
			{
				if (null != OAuth)
					return OAuth.Tokens.AccessToken;
				return _authToken;
			}
		}

		private string _authToken;
		private HttpClient _http;
		private JObject _fields;
		/// <summary>
		/// Kept so the HttpClient can be rebuilt with the same handler pipeline once the cloud
		/// service address is known.
		/// </summary>
		private readonly Func<HttpClientHandler, HttpMessageHandler> _httpHandlerCreator;
	#endregion

	#region Initialization
		/// <summary>
		/// The initial client has no base address; InitializeAsync sets one or replaces the client.
		/// </summary>
		internal MaximizerWebDataClient(Func<HttpClientHandler, HttpMessageHandler> createHttpHandler)
		{
			_httpHandlerCreator = createHttpHandler;

			_http = HttpClientFactory.Default.CreateHttpClient(inner => _httpHandlerCreator(inner));
			_http.DefaultRequestHeaders.Accept.Clear();
			_http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
		}

		/// <summary>
		/// Throws ArgumentException for a non-absolute URL and AuthenticationException when the
		/// token still fails TokenValid after the auth steps.
		/// </summary>
		internal async Task InitializeAsync(string fromUrl, bool maxCloud)
		{
			if (!Uri.TryCreate(fromUrl, UriKind.Absolute, out var configuredUri))
			{
				throw new ArgumentException("Invalid url", nameof(fromUrl));
			}

			if (maxCloud)
			{
				// The cloud entry point answers "?request=ab" with the database name used later in
				// the Authenticate request.
				var response = await _http.GetStringAsync($"{configuredUri}?request=ab").ConfigureAwait(false);
				Database = response;
				CloudVendor = CloudVendorAuthInfos.First(v => v.Region.Equals(configuredUri.Host.Split('.')[0], StringComparison.OrdinalIgnoreCase));

				var service = await _http.GetStringAsync($"{configuredUri}?request=api").ConfigureAwait(false);
				// A new client is built because HttpClient rejects a BaseAddress change once it
				// has sent a request, and the two GETs above already used it.
				if (Uri.IsWellFormedUriString(service, UriKind.Absolute))
				{
					_http.Dispose();
					_http = HttpClientFactory.Default.CreateHttpClient(inner => _httpHandlerCreator(inner));
					_http.BaseAddress = new Uri(service + "/Data.svc/json/");
					_http.DefaultRequestHeaders.Accept.Clear();
					_http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
				}
				response = await GetCloudAppUrlAsync(configuredUri).ConfigureAwait(false);
				AppUrl = response;
			}
			else
			{
				var builder = new UriBuilder(configuredUri);
				builder.Path = "MaximizerWebData/Data.svc/json/";
				_http.BaseAddress = builder.Uri;
				AppUrl = configuredUri.ToString();
				if (!AppUrl.EndsWith("/", StringComparison.Ordinal))
					AppUrl += "/";
			}

			// first call needs to get API version
			await InitializeVersionAsync().ConfigureAwait(false);

			// With OAuth the tokens come from the OAuth client, so only the credential login is
			// done here.
			if (null == OAuth)
			{
				await ReAuthenticateAsync().ConfigureAwait(false);
			}

			// PerformRequestAsync may itself re-authenticate once inside this check before it
			// reports failure.
			if (await IsTokenValidAsync().ConfigureAwait(false))
			{
				await InitializeFieldsAsync().ConfigureAwait(false);
				return;
			}

			// exhausted other attempts
			throw new AuthenticationException();
		}

		private async Task<string> GetCloudAppUrlAsync(Uri configuredUri)
		{
			string authority = configuredUri.GetLeftPart(UriPartial.Authority);
			var request = WebRequest.CreateHttp(configuredUri);
			request.AllowAutoRedirect = false;
			using (HttpWebResponse response = await request.GetResponseAsync().ConfigureAwait(false) as HttpWebResponse)
			{
				if (Uri.TryCreate(response.Headers[HttpResponseHeader.Location], UriKind.Absolute, out var location))
				{
					authority = location.GetLeftPart(UriPartial.Authority);
				}
			}

			var appUrl = await _http.GetStringAsync($"{configuredUri}?request=url").ConfigureAwait(false);
			var appPath = Uri.TryCreate(appUrl, UriKind.Absolute, out var f) ? f.AbsolutePath : "/web20/";

			var result = $"{authority}{appPath}";
			if (!result.EndsWith("/", StringComparison.Ordinal))
				result += "/";
			return result;
		}

		/// <summary>
		/// Returns true only for a failed reply whose first message carries ErrorCode -20003 or is
		/// text with one of the two authentication failures. The content was buffered by PostAsync,
		/// so GetJObjectOrThrowAsync can still read it afterwards. Parse failures are logged and
		/// give false.
		/// </summary>
		private static async Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response)
		{
			try
			{
				var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				var o = JObject.Parse(json);
				// A missing "Code" reads as null, which also counts as non-zero here.
				if (0 != (int?)o["Code"] && o["Msg"] is JArray messages && 0 < messages.Count)
				{

					// A message object without "ErrorCode" sets this to null, which is not treated
					// as an auth failure.
					int? errorCode = 0;
					if (messages[0] is JObject m)
					{
						errorCode = (int?)m["ErrorCode"];
					}
					else if (messages[0].ToString().Contains(" Failed to authenticate\r\n") ||
						messages[0].ToString().Contains(" Invalid Token\r\n"))
					{
						errorCode = -20003;
					}

					if (-20003 == errorCode)
					{
						Logger.Info("Re-authenticating before trying again");
						return true;
					}
					Logger.Error($"Cannot handle error: {messages}");
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
			return false;
		}

		/// <summary>
		/// Parse failures are logged and leave ApiVersion at its previous value; request failures
		/// propagate.
		/// </summary>
		private async Task InitializeVersionAsync()
		{
			var result = await PerformRequestAsync("GetSystemInfo", new { Token = AuthToken }, true).ConfigureAwait(false);
			try
			{
				ApiVersion = new Version((int)result["Data"]["VersionMajor"], (int)result["Data"]["VersionMinor"]);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}
	#endregion

		/// <summary>
		/// The request content is disposed once the response arrives; the caller owns and disposes
		/// the returned response.
		/// </summary>
		private async Task<HttpResponseMessage> PostJsonAsync(string request, string content)
		{
			using (var json = new StringContent(content))
			{
				return await _http.PostAsync(request, json).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Posts the body to the named operation and returns the parsed success object or throws
		/// MaximizerException. When auth is required and the first reply asks for
		/// re-authentication, it logs in again (no OAuth) or refreshes OAuth tokens, then resends
		/// once with the new token. A failed OAuth refresh is only logged, so the original error
		/// reply is what gets thrown.
		/// </summary>
		internal async Task<JObject> PerformRequestAsync(string request, object requestBody, bool requiresAuth)
		{
			var jsonBody = JObject.FromObject(requestBody);
			// A Token the caller already set is kept, which lets GetSessionInfoAsync send an
			// object instead of the token string.
			if (requiresAuth && null == jsonBody["Token"])
				jsonBody.Add("Token", AuthToken);

			HttpResponseMessage response = null;
			try
			{
				response = await PostJsonAsync(request, jsonBody.ToString()).ConfigureAwait(false);

				if (requiresAuth)
				{
					var refreshed = false;
					if (await IsRefreshRequiredAsync(response).ConfigureAwait(false))
					{
						if (null == OAuth)
						{
							await ReAuthenticateAsync().ConfigureAwait(false);
							refreshed = true;
						}
						else
						{
							try
							{
								await OAuth.RefreshTokensAsync(System.Threading.CancellationToken.None).ConfigureAwait(false);
								refreshed = true;
							}
							catch (Exception ex)
							{
								Logger.Error("Could not refresh tokens. Exception: " + ex.ToString());
							}
						}
					}

					if (refreshed)
					{
						jsonBody["Token"] = AuthToken;
						// The first response is disposed here because the variable is reassigned
						// and the finally block disposes only the last one.
						response.Dispose();
						response = await PostJsonAsync(request, jsonBody.ToString()).ConfigureAwait(false);
					}
				}
				return await GetJObjectOrThrowAsync(response).ConfigureAwait(false);
			}
			finally
			{
				response?.Dispose();
			}
		}


		/// <summary>
		/// Accepts only replies typed application/octet-stream and with Code 0. On success a deep
		/// copy is logged with every Token property, at any depth, replaced by "***". On failure
		/// the message is "Error N", with ": text" appended only when exactly one error is present,
		/// e.g. Code 5 with one message gives "Error 5: text"; a missing Msg gives an empty error
		/// array.
		/// </summary>
		private static async Task<JObject> GetJObjectOrThrowAsync(HttpResponseMessage response)
		{
			if (null == response?.Content)
				throw new MaximizerException("No response");

			if (!"application/octet-stream".Equals(response.Content?.Headers?.ContentType?.MediaType, StringComparison.OrdinalIgnoreCase))
				throw new MaximizerException("Unexpected response content type: " + response.Content?.Headers?.ContentType?.MediaType);

			var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			var o = JObject.Parse(json);

			if (0 == (int?)o["Code"])
			{
				var logged = o.DeepClone();
				foreach (var token in logged.SelectTokens("..Token").ToList())
					token.Replace("***");
				Logger.Trace(logged.ToString());
				return o;
			}
			else
			{
				Logger.Error(o.ToString());
				var message = $"Error {(int?)o["Code"]}";
				var errors = ((JArray)o["Msg"])?.Select(m =>
					new MaximizerError(m)).ToArray() ?? new MaximizerError[] { };
				if (1 == errors.Length)
				{
					message += ": " + errors[0].Message;
				}

				throw new MaximizerException(message, errors);
			}
		}

		/// <summary>
		/// Wraps the note as {"Note":{"Data":note}} for the NoteCreate operation.
		/// </summary>
		internal async Task<JObject> NoteCreateAsync(JObject note)
		{
			var json = new
			{
				Note = new
				{
					Data = note
				}
			};
			return await PerformRequestAsync("NoteCreate", json, true).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends Authenticate without a token; a non-zero reply throws from PerformRequestAsync,
		/// and a success without Data.Token stores an empty string.
		/// </summary>
		private async Task ReAuthenticateAsync()
		{
			if (null == OAuth)
			{
				var r = new AuthenticateRequest
				{
					Database = Database,
					UID = UID,
					Password = Password,
					VendorId = CloudVendor.VendorId,
					AppKey = CloudVendor.AppKey,
				};
				var json = await PerformRequestAsync("Authenticate", r, false).ConfigureAwait(false);
				_authToken = (string)json?["Data"]?["Token"] ?? "";
			}
		}

		/// <summary>
		/// Only MaximizerException maps to false; network and parse exceptions propagate to the
		/// caller.
		/// </summary>
		internal async Task<bool> IsTokenValidAsync()
		{
			try
			{
				await PerformRequestAsync("TokenValid", new { Token = AuthToken }, true).ConfigureAwait(false);
				return true;
			}
			catch (MaximizerException)
			{
			}
			return false;
		}

		/// <summary>
		/// Fetched from the web application under AppUrl, not the JSON service; when the reply has
		/// no content type, the type is detected from the image bytes.
		/// </summary>
		internal async Task<RawImage> GetImageAsync(string id)
		{
			var response = await _http.GetAsync(AppUrl + "services/GetImage.aspx?for=AbPhoto&key=" + id).ConfigureAwait(false);
			var bin = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			var contentType = response.Content.Headers?.ContentType?.MediaType ??
				MimeTypeUtils.GetImageMimeType(bin);
			return new RawImage(bin, contentType);
		}

		/// <summary>
		/// Reads the address-book entry whose Key equals the given key with only the Key field
		/// projected, and returns the first match's Key as JSON text.
		/// </summary>
		internal async Task<string> GetLatestKeyValueAsync(JObject key)
		{
			var query = new JObject()
			{
				{
					"AbEntry",
					new JObject()
					{
						{
							"Criteria",
							new JObject()
							{
								{
									"SearchQuery",
									new JObject()
									{
										{
											"$EQ",
											new JObject()
											{
												{ "Key", key }
											}
										}
									}
								}
							}
						},
						{
							"Scope",
							new JObject()
							{
								{
									"Fields",
									new JObject()
									{
										{ "Key", 1 }
									}
								}
							}
						}
					}
				}
			};
			var response = await PerformRequestAsync("AbEntryRead", query, true).ConfigureAwait(false);
			return response.SelectToken("AbEntry.Data[0].Key").ToString();
		}

		/// <summary>
		/// The operation name is the type plus "Create", e.g. "AbEntry" gives "AbEntryCreate". A
		/// record without "Key" gets one with null ID and Number, and this modifies the caller's
		/// object.
		/// </summary>
		internal async Task<JObject> InsertAsync(string type, JObject data)
		{
			var request = new JObject(
				new JProperty(type,
					new JObject(
						new JProperty("Data", data)
					)
				)
			);
			if (!data.ContainsKey("Key"))
			{
				data.Add("Key", new JObject()
				{
					{ "ID", null },
					{ "Number", null },
				});
			}
			return await PerformRequestAsync($"{type}Create", request, true).ConfigureAwait(false);
		}

		/// <summary>
		/// Token is an object here, so PerformRequestAsync leaves it in place and adds no access
		/// token.
		/// </summary>
		internal async Task<JObject> GetSessionInfoAsync()
		{
			var request = new
			{
				Token = new
				{
					AllTokens = 1,
				}
			};
			return await PerformRequestAsync("GetSessionInfo", request, true).ConfigureAwait(false);
		}



		#region Fields
		/// <summary>
		/// Reads the active AbEntry schema fields (Key and Type only) and rebuilds `_fields` and
		/// the field-name lists from it. `_fields` always starts with Key.ID and Key.Number, and a
		/// reply without Schema.Data falls back to the default lists, each projected as 1.
		/// </summary>
		private async Task InitializeFieldsAsync()
		{
			var request = new JObject
			(
				new JProperty("Token", AuthToken),
				new JProperty("Schema",
					new JObject(
						new JProperty("Scope",
							new JObject(
								new JProperty("Fields",
									new JObject(
										new JProperty("Key", 1),
										new JProperty("Type", 1)
									)
								)
							)
						),
						new JProperty("Criteria",
							new JObject(
								new JProperty("SearchQuery",
									new JObject(
										new JProperty("$AND",
											new JArray(
												new JObject(
													new JProperty("$EQ",
														new JObject(
															new JProperty("AppliesTo", "AbEntry")
														)
													)
												),
												new JObject(
													new JProperty("$EQ",
														new JObject(
															new JProperty("Inactive", false)
														)
													)
												)
											)
										)
									)
								)
							)
						)
					)
				)
			);
			var response = await PerformRequestAsync("SchemaRead", request, true).ConfigureAwait(false);
			var schema = response.SelectToken("Schema.Data");
			_fields = new JObject
			{
				{
					"Key", new JObject
					{
						{ "ID", 1 },
						{ "Number", 1 }
					}
				}
			};
			if (null == schema)
			{
				Logger.Error("Schema contains no data: " + response.ToString());
				_fields.Add(_phoneFields.Select(f => new JProperty(f, 1)));
				_fields.Add(_emailFields.Select(f => new JProperty(f, 1)));
				_fields.Add(_nameFields.Select(f => new JProperty(f, 1)));
				_fields.Add(_addressFields.Select(f => new JProperty(f, 1)));
				_fields.Add(_wordFields.Select(f => new JProperty(f, 1)));
			}
			else
			{
				// Deferred query, enumerated by both the Add and the ToList below; both read the
				// same schema, so they agree. A field named "Email" is left out.
				var emails = schema.Where(f => "EmailField".Equals((string)f["Type"], StringComparison.Ordinal))
					.Select(f => new JProperty((string)f["Key"], 1))
					.Where(f => !"Email".Equals(f.Name, StringComparison.OrdinalIgnoreCase));
				_fields.Add(emails);
				_emailFields = emails.Select(e => e.Name).ToList();
				if (null != schema.FirstOrDefault(f => "Emails".Equals((string)f["Key"], StringComparison.OrdinalIgnoreCase)))
				{
					// also ask for the semi-colon-separated list if it exists in schema so we can fall back to it
					_fields.Add(new JProperty("Emails", 1));
					_emailFields.Add("Emails");
				}

				// Phone fields are projected as objects with Description and Number, and a field
				// named "Phone" is left out.
				var phones = schema.Where(f => "PhoneField".Equals((string)f["Type"], StringComparison.Ordinal))
					.Select(f => new JProperty((string)f["Key"], new JObject
					{
						{ "Description", 1 },
						{ "Number", 1 }
					}))
					.Where(f => !"Phone".Equals(f.Name, StringComparison.OrdinalIgnoreCase));
				_fields.Add(phones);
				_phoneFields = phones.Select(p => p.Name).ToList();
				if (null != schema.FirstOrDefault(f => "Phones".Equals((string)f["Key"], StringComparison.OrdinalIgnoreCase)))
				{
					// also ask for the semi-colon-separated list if it exists in schema so we can fall back to it
					_fields.Add(new JProperty("Phones", 1));
					_phoneFields.Add("Phones");
				}

				// Only these five keys count as name fields, and only where the schema has them,
				// so FirstName appears only if the schema lists it.
				var names = schema.Where(f => new[] { "CompanyName", "FullName", "FirstName", "MiddleName", "LastName", }
					.Contains((string)f["Key"]))
					.Select(f => new JProperty((string)f["Key"], 1));
				_fields.Add(names);
				_nameFields = names.Select(n => n.Name).ToList();

				var addresses = schema.Where(f => "AddressObject" == (string)f["Type"])
					.Select(f => new JProperty((string)f["Key"], new JObject
					{
						{ "Description", 1 },
						{ "AddressLine1", 1 },
						{ "AddressLine2", 1 },
						{ "City", 1 },
						{ "Country", 1 },
						{ "StateProvince", 1 },
						{ "ZipCode", 1 }
					}));
				_fields.Add(addresses);
				_addressFields = addresses.Select(a => a.Name).ToList();
				if (null != schema.FirstOrDefault(f => "Addresses".Equals((string)f["Key"], StringComparison.OrdinalIgnoreCase)))
				{
					// also ask for the semi-colon-separated list if it exists in schema so we can fall back to it
					_fields.Add(new JProperty("Addresses", 1));
					_addressFields.Add("Addresses");
				}

				// Rebuilt from the fixed candidates, so a candidate absent from the schema is
				// never projected or searched.
				_wordFields = new List<string>();
				var fields = new[]
				{
					"WebSite",
					"Department",
					"Division",
					"Position",
					"Type",
				};
				foreach(var field in fields)
				{
					if (null != schema.FirstOrDefault(f => field.Equals((string)f["Key"], StringComparison.OrdinalIgnoreCase)))
					{
						_fields.Add(new JProperty(field, 1));
						_wordFields.Add(field);
					}
				}
			}
			Logger.Info($"Using schema: {_fields}");
		}
		#endregion

		#region Lookups

		/// <summary>
		/// Removes double quotes so a value cannot end the quoted literal in the search string;
		/// null stays null.
		/// </summary>
		private static string EscapeSearchValue(string value)
		{
			return value?.Replace("\"", "");
		}

		/// <summary>
		/// Builds the search string for APIs before 2.7. Names ["Ann"] with name fields FullName
		/// and CompanyName give AND(OR(LIKE(FullName, "%Ann%"),LIKE(CompanyName, "%Ann%"))). With
		/// no terms the result is empty, and AbEntryReadAsync(string) then returns an empty object
		/// without a request.
		/// </summary>
		private string MakeSearchString(SearchParameters search)
		{
			string q = "AND(";

			// Phone search runs only against the combined "Phones" field, which exists only when
			// the schema had it; the digits are joined by "%" without outer wildcards.
			if ((null != search?.TelephoneNumber) && PhoneFields.Contains("Phones"))
			{
				var telephoneNumber = string.Join("%", search.TelephoneNumber.SearchDigits.AsEnumerable());
				q += $"LIKE(Phones,\"{telephoneNumber}\"),";
			}

			if (null != search?.Names && search.Names.Any(n => !string.IsNullOrEmpty(n)))
			{
				foreach (var name in search.Names.Where(n => !string.IsNullOrEmpty(n)))
				{
					q += "OR(";
					foreach (var field in _nameFields)
					{
						q += $"LIKE({field}, \"%{EscapeSearchValue(name)}%\"),";
					}
					// Drops the trailing comma of the last LIKE and closes the OR group.
					q = q.Substring(0, q.Length - 1) + "),";
				}
			}

			if (!string.IsNullOrEmpty(search.EmailAddress))
			{
				q += "OR(";
				foreach (var field in EmailFields)
				{
					q += $"LIKE({field},\"%{EscapeSearchValue(search.EmailAddress)}%\"),";
				}
				q = q.Substring(0, q.Length - 1) + "),";
			}

			if (null != search?.Others && search.Others.Any(o => !string.IsNullOrEmpty(o)))
			{
				foreach (var other in search.Others.Where(o => !string.IsNullOrEmpty(o)))
				{
					q += "OR(";
					foreach (var field in _wordFields)
					{
						q += $"LIKE({field}, \"%{EscapeSearchValue(other)}%\"),";
					}
					q = q.Substring(0, q.Length - 1) + "),";
				}
			}

			// Places excluded
			if (q.EndsWith("AND(", StringComparison.Ordinal))
			{
				q = "";
			}
			else if (q.EndsWith("),", StringComparison.Ordinal))
			{
				q = q.Substring(0, q.Length - 1) + ")";
			}

			return q;
		}

		/// <summary>
		/// Builds the JSON query for API 2.7 and later as one $AND of clauses. Phone digits
		/// "1","2","3" become "%1%2%3%" matched against every phone field. Each name becomes a
		/// $PHRASE, and each place adds one $OR per address field over six sub-fields. The result
		/// always has the $AND property, even when no clause was added.
		/// </summary>
		private JObject MakeSearchQuery(SearchParameters search)
		{
			var and = new JArray();

			if (!string.IsNullOrEmpty(search.Id))
			{
				// Id must be JSON with an "ID" and an integer "Number", or parsing and the casts
				// throw.
				var key = JObject.Parse(search.Id);
				and.Add(new JObject(new JProperty("$EQ", new JObject(new JProperty("Key", new JObject(new[]
				{
					new JProperty ("ID", (string)key["ID"]),
					new JProperty ("Number", (int)key["Number"])
				}))))));
			}

			if (null != search?.TelephoneNumber)
			{
				var telephoneNumber = $"%{string.Join("%", search.TelephoneNumber.SearchDigits.AsEnumerable())}%";
				var or = new JArray();
				foreach (var field in PhoneFields)
				{
					or.Add(new JObject(new JProperty(field, new JObject(new JProperty("$LIKE", telephoneNumber)))));
				}
				and.Add(new JObject(new JProperty("$OR", or)));
			}

			if (null != search?.Names && search.Names.Any(n => !string.IsNullOrEmpty(n)))
			{
				foreach (var name in search.Names.Where(n => !string.IsNullOrEmpty(n)))
				{
					and.Add(new JObject(new JProperty("$PHRASE", $"%{name}%")));
				}
			}

			if (null != search?.Places && search.Places.Any(n => !string.IsNullOrEmpty(n)))
			{
				foreach (var place in search.Places.Where(n => !string.IsNullOrEmpty(n)))
				{
					foreach (var field in _addressFields)
					{
						and.Add(new JObject(new JProperty("$OR", new JArray()
						{
							new JObject(new JProperty(field, new JObject(new JProperty("AddressLine1", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
							new JObject(new JProperty(field, new JObject(new JProperty("AddressLine2", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
							new JObject(new JProperty(field, new JObject(new JProperty("City", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
							new JObject(new JProperty(field, new JObject(new JProperty("Country", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
							new JObject(new JProperty(field, new JObject(new JProperty("StateProvince", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
							new JObject(new JProperty(field, new JObject(new JProperty("ZipCode", new JObject(new JProperty("$LIKE", $"%{place}%")))))),
						})));
					}
				}
			}

			if (!string.IsNullOrEmpty(search.EmailAddress))
			{
				var or = new JArray();
				foreach (var email in EmailFields)
				{
					or.Add(new JObject(new JProperty(email, new JObject(new JProperty("$LIKE", $"%{search.EmailAddress}%")))));
				}
				and.Add(new JObject(new JProperty("$OR", or)));
			}

			if (null != search?.Others && search.Others.Any(n => !string.IsNullOrEmpty(n)))
			{
				foreach (var name in search.Others.Where(n => !string.IsNullOrEmpty(n)))
				{
					var or = new JArray();
					// "Type" is left out of free-text matching here, though the search-string form
					// includes it.
					foreach (var wordField in _wordFields.Where(wf => !"Type".Equals(wf, StringComparison.Ordinal)))
					{
						or.Add(new JObject(new JProperty(wordField, new JObject(new JProperty("$LIKE", $"%{name}%")))));
					}
					and.Add(new JObject(new JProperty("$OR", or)));
				}
			}

			return new JObject(new JProperty("$AND", and));
		}

		/// <summary>
		/// The version picks the form: 2.6 uses the search string, while 2.7 and later use the JSON
		/// query.
		/// </summary>
		internal async Task<JObject> AbEntryReadAsync(SearchParameters search)
		{
			if (ApiVersion < new Version(2, 7))
			{
				return await AbEntryReadAsync(MakeSearchString(search)).ConfigureAwait(false);
			}
			else
			{
				return await AbEntryReadAsync(MakeSearchQuery(search)).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// A null or empty query returns an empty object without calling the service; results are
		/// projected with `_fields`, which InitializeFieldsAsync sets.
		/// </summary>
		internal async Task<JObject> AbEntryReadAsync(JObject query)
		{
			if (null == query || 0 == query.Count)
				return new JObject();

			var request = new
			{
				AbEntry = new
				{
					Criteria = new
					{
						SearchQuery = query,
					},
					Scope = new
					{
						Fields = _fields,
					}
				}
			};
			return await PerformRequestAsync("AbEntryRead", request, true).ConfigureAwait(false);
		}

		/// <summary>
		/// Same request as the JSON overload, but the criteria carry a SearchString instead of a
		/// SearchQuery.
		/// </summary>
		internal async Task<JObject> AbEntryReadAsync(string query)
		{
			if (string.IsNullOrEmpty(query))
				return new JObject();
			var request = new
			{
				AbEntry = new
				{
					Criteria = new
					{
						SearchString = query,
					},
					Scope = new
					{
						Fields = _fields,
					}
				}
			};
			return await PerformRequestAsync("AbEntryRead", request, true).ConfigureAwait(false);
		}
		#endregion
	}
}
