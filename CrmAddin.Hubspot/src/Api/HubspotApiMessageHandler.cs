using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Hubspot.Api
{
	/// <summary>
	/// Manages load balancing for the Hubspot API to ensure the rate limits are not exceeded.
	/// A single instance is sufficient for every <see cref="HubspotClient"/>.
	/// </summary>
	internal class HubspotApiMessageHandler : DelegatingHandler
	{
		// https://developers.hubspot.com/beta-docs/guides/api/app-management/rate-limits
		private readonly string? _apiKey;
		/// <summary>
		/// Null when no app token was given, so an API-key-only handler clears the Authorization
		/// header on every request.
		/// </summary>
		private readonly AuthenticationHeaderValue? _authHeader;
		/// <summary>
		/// Null until the first non-search response reports a burst max; until then non-search
		/// requests are not paced.
		/// </summary>
		private SemaphoreSlim? _burstBucket;
		private readonly Timer _burstBucketFiller;
		internal HubSpotRateLimitHeaders LastRateLimitValues { get; } = new();

		// Search is limited to 5 requests per second. With "burst" being disabled this is a
		// straight up limit so we can't count from when the response was received as is with
		// the other limits.
		private readonly SemaphoreSlim _searchLock = new(initialCount: 1, maxCount: 1);
		/// <summary>
		/// Each entry is the moment one search slot frees up, one second after that search was
		/// started; at most 5 are counted.
		/// </summary>
		private readonly ConcurrentQueue<DateTimeOffset> _searchExpiryTimes = new();

		private readonly object _burstBucketLock = new();

		#region Lifecycle

		internal HubspotApiMessageHandler(HttpMessageHandler innerHandler, string? apiKey = null, string? appToken = null) : base(innerHandler)
		{
			_apiKey = apiKey;
			if (!string.IsNullOrEmpty(appToken))
			{
				_authHeader = new AuthenticationHeaderValue(scheme: "Bearer", parameter: appToken);
			}
			// Created stopped; it only starts ticking once a response reports a burst interval.
			_burstBucketFiller = new(_ => AddTokensToBucket(fill: true), _burstBucket, dueTime: Timeout.Infinite, period: Timeout.Infinite);
		}

		#endregion Lifecycle
		#region Methods

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var lockTaken = false;
			try
			{
				AuthorizeRequest(request);
				// Only the path is checked, so a query string ending in "/search" does not count
				// as a search.
				var requestIsSearch = (request.RequestUri?.PathAndQuery.Split(separator: '?')[0]).EndsWith("/search");
				if (requestIsSearch)
				{
					await WaitForSearchSlotAsync(cancellationToken).ConfigureAwait(false);
				}
				else
				{
					// False means no token was taken, so the finally block must not return one.
					lockTaken = await TryTakeFromBucketAsync(cancellationToken).ConfigureAwait(false);
				}
				var result = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
				if (!requestIsSearch)
				{
					// Search responses skip this, so their headers never resize the bucket or
					// change the refill interval.
					LastRateLimitValues.Set(result.Headers);
					UpdateBurstLimit();
				}
				return result;
			}
			finally
			{
				// We always refill the bucket regardless of whether the request succeeds to mitigate
				// an edge case where the requests close together gives a 429 response.
				if (lockTaken)
				{
					// Returns the single token taken for this request, even when the send throws.
					AddTokensToBucket(fill: false);
				}
			}
		}

		private void AuthorizeRequest(HttpRequestMessage request)
		{
			// This is here rather than in the client to pick up other changes to request.RequestUri e.g.
			// paging tokens.
			if (!string.IsNullOrEmpty(_apiKey))
			{
				// Rebuilding the query keeps any paging parameters and replaces an existing
				// hapikey rather than adding a second one.
				var uriBuilder = new UriBuilder(request.RequestUri!);
				var query = HttpUtility.ParseQueryString(uriBuilder.Query);
				query[name: "hapikey"] = _apiKey;
				uriBuilder.Query = query.ToString();
				request.RequestUri = uriBuilder.Uri;
			}
			else
			{
				request.Headers.Authorization = _authHeader;
			}
		}

		/// <summary>
		/// Wait for a slot to make a request to the search API. Search limits are a straight up rate
		/// limit so we can't count "back" for spread requests as with the other endponts.
		/// </summary>
		private async Task WaitForSearchSlotAsync(CancellationToken cancel = default)
		{
			// Serialises searches so two callers cannot both see a free slot and exceed 5 per
			// second.
			await _searchLock.WaitAsync(cancel).ConfigureAwait(false);
			try
			{
				// Five recorded starts within the last second means the limit is reached; wait for
				// the oldest to expire.
				while (_searchExpiryTimes.Count >= 5)
				{
					_searchExpiryTimes.TryPeek(out var earliestExpiryTime);
					var waitTimeRemaining = earliestExpiryTime - DateTime.UtcNow;

					// If the wait time is - (or 0) we're "at" or overdue than the recorded time when the
					// time the earliest slot remaining, so we can just clear that and loop round to recheck
					// that we can actually make a call.
					if (waitTimeRemaining <= TimeSpan.Zero)
					{
						_searchExpiryTimes.TryDequeue(out _);
						continue;
					}

					Logger.Debug($"Delaying search by {waitTimeRemaining} to stay within the rate limit");
					await Task.Delay(waitTimeRemaining, cancel).ConfigureAwait(false);
				}

				// Recorded after any wait, so the slot counts from when this search actually
				// starts.
				_searchExpiryTimes.Enqueue(DateTime.UtcNow.AddSeconds(1));
			}
			finally
			{
				_searchLock.Release();
			}
		}

		private async Task<bool> TryTakeFromBucketAsync(CancellationToken cancellationToken)
		{
			var bucket = _burstBucket;
			if (bucket == null)
			{
				// No bucket yet, so the request goes out unpaced.
				return false;
			}

			try
			{
				await bucket.WaitAsync(cancellationToken).ConfigureAwait(false);
				// A token from a bucket that has since been replaced is not counted as taken.
				return bucket == _burstBucket;
			}
			catch (ObjectDisposedException)
			{
				// Occurs if this runs before we manage to receive rate limit headers
				// from the initial unsaturated bucket. In this case nothing will be
				// filling the bucket anyway so make the request without taking a token.
				return false;
			}
		}

		private void AddTokensToBucket(bool fill)
		{
			if (_burstBucket == null)
			{
				return;
			}

			// Serialises refills so the timer tick and a returning request do not both release
			// into the same empty spots.
			lock (_burstBucketLock)
			{
				try
				{
					// Example: BurstMax 100 with 97 tokens left gives 3 empty spots; a fill
					// releases all 3, a return releases 1.
					var emptySpots = LastRateLimitValues.BurstMax - _burstBucket.CurrentCount;
					if (emptySpots < 1)
					{
						return;
					}
					_burstBucket.Release(fill ? emptySpots : 1);
				}
				catch (SemaphoreFullException)
				{
					// Occurs when another call recently (since the timer tick) filled the bucket.
					// This is rare and fine to swallow, but trace it should we ever need to reconsider.
					Logger.Trace("Bucket is full.");
				}
				catch (ObjectDisposedException)
				{
					// Occurs if this runs before we manage to receive rate limit headers
					// from the initial unsaturated bucket. In this case nothing will be
					// draining the bucket anyway so ignore it.
					Logger.Trace("Bucket is disposed.");
				}
			}
		}

		/// <summary>
		/// This method make any changes to the burst limits of the client based on the rate limit
		/// headers in a response. They will only change where we have not made a request with the
		/// bucket completely full.
		/// </summary>
		private void UpdateBurstLimit()
		{
			if (LastRateLimitValues.BurstMaxChanged)
			{
				// Waiters on the old bucket are woken by filling it before it is disposed; seeing it
				// replaced, the take path treats them as having no token.
				var oldBucket = _burstBucket;
				// Starts with the server's remaining count, so the new bucket matches what the
				// server still allows.
				_burstBucket = new(LastRateLimitValues.BurstRemaining, LastRateLimitValues.BurstMax);
				if (oldBucket != null)
				{
					try
					{
						while (true)
						{
							oldBucket.Release();
						}
					}
					catch (SemaphoreFullException)
					{
					}
					catch (ObjectDisposedException)
					{
					}
					oldBucket.Dispose();
				}
			}

			if (LastRateLimitValues.BurstIntervalChanged)
			{
				// Below about 15ms the timer may not fire as often as the server refills.
				if (LastRateLimitValues.BurstIntervalMs < 15)
				{
					Logger.Warning($"Server adding to burst bucket every {LastRateLimitValues.BurstIntervalMs}ms which may be faster than the client.");
				}
				// Interval is used as both the first delay and the period.
				_burstBucketFiller.Change(LastRateLimitValues.BurstIntervalMs, LastRateLimitValues.BurstIntervalMs);
			}
		}
		#endregion Methods
	}

	internal class HubSpotRateLimitHeaders
	{
		internal bool BurstMaxChanged { get; private set; }
		internal bool BurstIntervalChanged { get; private set; }
		internal int DailyMax { get; private set; }
		internal int DailyRemaining { get; private set; }
		internal int BurstIntervalMs { get; private set; }
		internal int BurstMax { get; private set; }
		internal int BurstRemaining { get; private set; }

		internal void Set(HttpResponseHeaders headers)
		{
			// A missing or unparsable header keeps the previous value.
			DailyRemaining = GetIntHeaderValue(headers, "X-HubSpot-RateLimit-Daily-Remaining", DailyRemaining);
			DailyMax = GetIntHeaderValue(headers, "X-HubSpot-RateLimit-Daily", DailyMax);

			BurstRemaining = GetIntHeaderValue(headers, "X-HubSpot-RateLimit-Remaining", BurstRemaining);

			var max = GetIntHeaderValue(headers, "X-HubSpot-RateLimit-Max", BurstMax);
			// The changed flags report only a change in this response, so the bucket is rebuilt
			// only when the values differ.
			BurstMaxChanged = BurstMax != max;
			BurstMax = max;

			var interval = GetIntHeaderValue(headers, "X-HubSpot-RateLimit-Interval-Milliseconds", BurstIntervalMs);
			BurstIntervalChanged = BurstIntervalMs != interval;
			BurstIntervalMs = interval;
		}

		private static int GetIntHeaderValue(HttpResponseHeaders headers, string name, int defaultValue)
		{
			return !headers.TryGetValues(name, out var values)
				|| !values.Any()
				|| !int.TryParse(values.First(), out var result)
				? defaultValue
				: result;
		}
	}
}
