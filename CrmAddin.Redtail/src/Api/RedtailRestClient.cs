/*
 * Wraps a remote CRM contacts API over a shared HttpClient whose base address is set once in the
 * constructor, so every relative path below resolves against it. GetUserKey trades an API key,
 * username and password for a user key, which the caller stores in UserKey. Every later call
 * builds its Authorization value from both keys, so UserKey must be set first. Reads, searches and
 * creates pass JSON through the base client's GetAsync, GetBytes and PostAsync helpers. The photo
 * upload builds its multipart request by hand and sends it on HttpClient directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using IXRIRIX.Common.Addin.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace CrmAddin.Redtail.Api
{
	internal class RedtailRestClient : BaseJsonApiClient
	{
		/// <summary>
		/// Rebuilt on every read from the current keys, so a change to UserKey takes effect on the
		/// next call. For example, API key "A" and user key "U" encode "A:U" and give "UserkeyAuth
		/// QTpV". While UserKey is still empty, the value encodes only the API key and a colon.
		/// </summary>
		private string authHeaderValue => "UserkeyAuth " + Convert.ToBase64String(Encoding.Default.GetBytes(_ApiKey + ":" + _UserKey));
		public string UserKey
		{
			get { return _UserKey; }
			set { _UserKey = value; }
		}
		private string _UserKey = "";
		private string _ApiKey = "";

		/// <summary>
		/// UriBuilder gives the base string a default scheme if it has none. The later relative
		/// paths such as "contacts/5" are resolved against this address under the normal URI rules.
		/// </summary>
		internal RedtailRestClient(HttpClient http, string apiBase, string apiKey) : base(http)
		{
			_ApiKey = apiKey;
			HttpClient.BaseAddress = new UriBuilder(apiBase).Uri;
		}

		/// <summary>
		/// Uses Basic credentials made of all three values joined by colons instead of the user key
		/// header, since no user key exists yet. The response is returned as is and UserKey is not
		/// set here.
		/// </summary>
		internal async Task<JObject> GetUserKey(string Username, string Password)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(_ApiKey + ":" + Username + ":" + Password)))
			};
			return await GetAsync<JObject>("authentication", parameters).ConfigureAwait(false);
		}

		internal async Task<JObject> GetPopData(string endpoint,string id)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			// The endpoint and id are inserted into the query as given, with no escaping, so they
			// must already be URL-safe.
			return await GetAsync<JObject>("authentication/sso?endpoint="+endpoint+"&id="+id, parameters).ConfigureAwait(false);
		}

		internal async Task<JObject> GetAsync(String id)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue),
				new KeyValuePair<string, string>("include","addresses,phones,emails")
			};
			return await GetAsync<JObject>("contacts/"+id, parameters).ConfigureAwait(false);
		}

		internal async Task<JObject> GetList(int pageNo,int pageSize)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue),
				new KeyValuePair<string,string>("include","addresses,phones,emails")
			};
			// Only the page number goes into the query, so page 2 requests "contacts?page=2".
			return await GetAsync<JObject>($"contacts?page={pageNo}", parameters).ConfigureAwait(false);
		}


		/// <summary>
		/// Returns null instead of throwing for any failure, so callers must treat null as "no
		/// photo".
		/// </summary>
		internal async Task<RawImage> DownloadPhotoAsync(String contactId)
		{
			try
			{
				var parameters = new[]
				{
					new KeyValuePair<string, string>("Authorization", authHeaderValue)
				};

				var imageBytes = await GetBytes("contacts/" + contactId + "/photo", parameters).ConfigureAwait(false);
				return new RawImage(imageBytes);
			}
			catch (WebException)
			{
				// Ignore - probably failed to find image
				return null;
			}
			catch (Exception)
			{
				// Ignore - probably failed to find image
				return null;
			}
		}


		/// <summary>
		/// Adds one term for each search field that is present: phone digits, names joined by
		/// spaces, and email. A null field counts as absent, because a null ?.Length compared with
		/// 0 is false.
		/// </summary>
		internal async Task<JObject> SearchAsync(SearchParameters searchParameters)
		{
			var terms = new JArray();
			
			JObject term = new JObject();
			if (searchParameters.TelephoneNumber?.SearchDigits.Length > 0)
			{
				term =
					new JObject(
						new JProperty("Field", "phone_number"),
						new JProperty("Operand", "="),
						new JProperty("Value", string.Join(" ", searchParameters.TelephoneNumber.SearchDigits))
					);
				terms.Add(term);
			}
			if (searchParameters.Names?.Length > 0)
			{
				term = new JObject(
					new JProperty("Field", "name"),
					new JProperty("Operand", "="),
					new JProperty("Value", string.Join(" ", searchParameters.Names))
				);
				terms.Add(term);
			}
			if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
			{
				 term = new JObject(
					new JProperty("Field", "email"),
					new JProperty("Operand", "="),
					new JProperty("Value", searchParameters.EmailAddress)
				);
				terms.Add(term);
			}

			string uri = "contacts/search";
			//as it is a GET request; the terms are added as url parameters
			foreach (JToken token in terms)
			{
				if (!uri.Contains("?"))
				{
					uri += "?";
				}
				else
				{
					uri += "&";
				}
				uri += token["Field"]?.ToString() + "=" + Uri.EscapeDataString(token["Value"]?.ToString() ?? "");
			}

			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue),
				new KeyValuePair<string, string>("include", "addresses,phones,emails")
			};
			return await GetAsync<JObject>(uri, parameters).ConfigureAwait(false);
		}
		
		/// <summary>
		/// Turns a 422 response into an Exception whose message is the "message" property of the
		/// JSON body, with the original exception kept as inner. Any other status returns false so
		/// the base client handles it.
		/// </summary>
		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			if (hrx.StatusCode == (HttpStatusCode) 422)
			{
				// Redtail user error
				apiException = new Exception((string) JObject.Parse(hrx.Content)["message"], hrx);
				return true;
			}

			apiException = null;
			return false;
		}


		/// <summary>
		/// The contact JSON is posted as the body. The phone, email and address creators below post
		/// to sub-paths under an existing contact id.
		/// </summary>
		internal async Task<JObject> CreateContact(JObject contact)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			return await PostAsync<JObject>("contacts", contact,parameters).ConfigureAwait(false);
		}
		internal async Task<JObject> CreatePhone(string ContactId, JObject phone)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			return await PostAsync<JObject>("contacts/"+ ContactId + "/phones", phone, parameters).ConfigureAwait(false);
		}
		internal async Task<JObject> CreateEmail(string ContactId, JObject email)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			return await PostAsync<JObject>("contacts/" + ContactId + "/emails", email, parameters).ConfigureAwait(false);
		}
		internal async Task<JObject> CreateAddress(string ContactId, JObject address)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			return await PostAsync<JObject>("contacts/" + ContactId + "/addresses", address, parameters).ConfigureAwait(false);
		}

		internal async Task<JObject> CreateActivity(JObject activity)
		{
			var parameters = new[]
			{
				new KeyValuePair<string, string>("Authorization", authHeaderValue)
			};
			return await PostAsync<JObject>("activities", activity, parameters).ConfigureAwait(false);
		}



		/// <summary>
		/// Stretches the whole source to exactly width by height without keeping the aspect ratio.
		/// The source DPI is copied, and the caller owns the returned bitmap.
		/// </summary>
		public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
		{
			var destRect = new System.Drawing.Rectangle(0, 0, width, height);
			var destImage = new System.Drawing.Bitmap(width, height);

			destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using (var graphics = System.Drawing.Graphics.FromImage(destImage))
			{
				// SourceCopy overwrites destination pixels instead of blending them, so
				// transparency in the source is kept.
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
				{
					// Mirrored wrapping stops bicubic sampling at the borders from pulling in
					// empty pixels, which would leave faint edges.
					wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
				}
			}

			return destImage;
		}

		internal async Task UploadPhoto(string recordId, RawImage picture)
		{
			RawImage thumbnail;
			// The source is fitted within 200x200 on a transparent fill, and the image objects are
			// released once the bytes are copied out.
			using (var orgImage = GraphicsEngine.Default.CreateImage(picture))
			using(var resizedImage = orgImage.ResizeToFit(200,200,UcColor.Transparent))
			{
				thumbnail = resizedImage.ToRawImage();
			}

			MultipartFormDataContent multipart = null;
			StringContent format = null;
			ByteArrayContent imageBytes = null;
			ByteArrayContent thumbnailBytes = null;

			try
			{
				// The request is built by hand because it sends multipart content, so
				// Authorization is added to the request headers directly below.
				using (var request = new HttpRequestMessage(HttpMethod.Post,"contacts/"+recordId+"/photo"))
				{
					thumbnailBytes = new ByteArrayContent(thumbnail.Buffer);

					imageBytes = new ByteArrayContent(picture.Buffer);
					imageBytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(picture.MimeType);
					thumbnailBytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(picture.MimeType);

					multipart = new MultipartFormDataContent();
					// The parts named "original" and "thumbnail" carry the full picture and the
					// resized copy, with file names prefixed by the record id.
					multipart.Add(imageBytes, "original", recordId+ "original_.png");
					multipart.Add(thumbnailBytes, "thumbnail", recordId+ "thumbnail.png");

					request.Content = multipart;
					request.Headers.Add("Authorization", authHeaderValue);

					var response = await this.HttpClient.SendAsync(request).ConfigureAwait(false);

					// A failed upload is logged with its reason and body but not thrown, so
					// callers get no signal of failure.
					if (!response.IsSuccessStatusCode)
					{
						Logger.Error("Failed to write picture: "+response.ReasonPhrase + " - " + await response.Content.ReadAsStringAsync().ConfigureAwait(false));
					}
				}
			}
			finally
			{
				multipart?.Dispose();
				format?.Dispose();
				imageBytes?.Dispose();
			}
		}
	}
}
