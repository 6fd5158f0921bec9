/*
 * Error raised for a failed Zendesk response, with the message taken from the response body when
 * it can be read. FromResponseAsync builds it, and Response keeps the originating
 * HttpResponseMessage for callers.
 */
#nullable enable

using System;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Zendesk.Api
{
  /// <summary>Zendesk API wrapper exception.</summary>
  [Serializable]
  public class ZendeskException : Exception
  {
    internal static async Task<ZendeskException> FromResponseAsync(HttpResponseMessage response)
    {
      // Fallback message from the status line, e.g. status 404 with reason Not Found gives "Not
      // Found (error 404).".
      var message = $"{response.ReasonPhrase} (error {(int)response.StatusCode}).";
      try
      {
        string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (response.Content.Headers.ContentType?.MediaType?.StartsWith("text/plain") == true)
        {
          message = content;
        }
        else if (response.Content.Headers.ContentType?.MediaType?.StartsWith("application/json") == true)
        {
          // A body whose error property is an object supplies its title. Other JSON shapes are
          // read as ErrorResponse, whose text is used only if it is non-empty.
          if (JObject.Parse(content).TryGetValue("error", out var valueToken) && valueToken.Type == JTokenType.Object)
          {
            message = ((string)valueToken["title"]).AddSuffix(".", StringComparison.OrdinalIgnoreCase);
          }
          else
          {
            var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
            if (!string.IsNullOrEmpty(errorResponse.ToString()))
              message = errorResponse.ToString();
          }
        }
        else
        {
          // Other media types keep the status-line message and only log the body.
          Logger.Error(content);
        }
      }
      catch (Exception ex)
      {
        // Any read or parse failure, such as invalid JSON or a null deserialization result, is
        // logged and leaves the message as it was.
        Logger.Exception(ex);
      }

      return new ZendeskException(response, message);
    }

    /// <summary>
    /// Set only through FromResponseAsync; the public constructors leave it null.
    /// </summary>
    public HttpResponseMessage Response { get; }


    private ZendeskException(HttpResponseMessage response, string message) : this(message)
    {
      this.Response = response;
    }

    #region boilerplate

    public ZendeskException()
    { }

    public ZendeskException(string message) : base(message)
    { }

    public ZendeskException(string message, Exception innerException) : base(message, innerException)
    { }

    protected ZendeskException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    { }

    #endregion
  }
}
