/*
 * Message handler that passes each request to an inner handler, inspects the response and turns
 * failures into exceptions. SendAsync forwards the request, then CheckResponseAsync either throws
 * or lets the response through unchanged. A 429 with a non-zero Retry-After delta raises
 * RetryAfterException. Any other unsuccessful status raises ZendeskException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Zendesk.Api
{
  internal class ZendeskResponseChecker : DelegatingHandler
  {
    private static async Task CheckResponseAsync(HttpResponseMessage response)
    {
      if ((HttpStatusCode)429 == response.StatusCode)
      {
        // A 429 whose Retry-After is missing, zero or an absolute date has no usable delta and
        // falls through to ZendeskException.
        if (response.Headers.RetryAfter?.Delta is TimeSpan retryDelta && retryDelta != TimeSpan.Zero)
        {
          Logger.Warning($"Zendesk is rate-limiting us. Retry after {retryDelta}");

          // see https://developer.zendesk.com/api-reference/introduction/rate-limits/
          throw new RetryAfterException(retryDelta);
        }
      }

      if (!response.IsSuccessStatusCode)
      {
        throw await ZendeskException.FromResponseAsync(response).ConfigureAwait(false);
      }
    }

    internal ZendeskResponseChecker(HttpMessageHandler innerHandler) : base(innerHandler)
    { }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
      await CheckResponseAsync(response).ConfigureAwait(false);
      return response;
    }
  }
}
