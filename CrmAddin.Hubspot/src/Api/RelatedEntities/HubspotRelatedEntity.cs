/*
 * Turns HubSpot objects associated with a record into RelatedDataRecord items. Each derived class
 * supplies an object name, the properties to fetch, and how to build a title, description and date
 * from a record's property JObject. Records are gathered in one of two ways.
 * TwoStepReadAndFilterAsync pages through association ids, batch-reads those objects and checks
 * dates locally. SearchAsync sends the association and date filters to the search endpoint. Both
 * page until count records are collected or no further page exists, and each object passes through
 * GetRelatedDataRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Hubspot.Api.Entities;
using CrmAddin.Hubspot.Api.Types;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal abstract class HubspotRelatedEntity
	{
		protected readonly HubspotAddin _addin;

		/// <summary>
		/// Calls the abstract ObjectName, Singular and Kind before any derived constructor body
		/// runs, so their overrides must not depend on derived fields; RelatedTickets' _pipelines
		/// is still null at this point.
		/// </summary>
		internal HubspotRelatedEntity(HubspotAddin addin)
		{
			_addin = addin;

			RecordType = new RelatedDataRecordType(addin, ObjectName, Singular, Kind);
		}

		internal abstract string ObjectTypeId { get; }

		internal abstract string ObjectName { get; }

		internal abstract string Plural { get; }

		internal abstract string Singular { get; }

		internal abstract RelatedDataKind Kind { get; }

		internal abstract RelatedProperty[] Properties { get; }

		internal abstract string GetTitle(JObject properties);

		internal abstract string GetDescription(JObject properties);

		internal RelatedDataRecordType RecordType { get; }

		internal virtual string DateFieldName => "hs_timestamp";

		internal virtual DateTime GetDateTime(JObject properties) => (DateTime)properties[DateFieldName];

		internal virtual string GetId(HubspotEntity associatedEntity, string associatedId, JObject properties) => (string)properties["hs_object_id"];

		/// <summary>
		/// Title falls back to Singular only when GetTitle returns null, so a call without
		/// hs_call_title gets "Call". The image resource name is "Hubspot" plus Singular, e.g.
		/// "HubspotCall".
		/// </summary>
		internal RelatedDataRecord GetRelatedDataRecord(HubspotEntity associatedEntity, string associatedId, JObject properties) =>
			new RelatedDataRecord(RecordType,
				GetId(associatedEntity, associatedId, properties),
				ImageSet.FromResourcesOfCallingAssembly("Hubspot" + Singular),
				GetDateTime(properties),
				GetTitle(properties) ?? Singular,
				GetDescription(properties),
				GetFields(properties));

		/// <summary>
		/// Keys are display names, so two properties with the same DisplayName make ToDictionary
		/// throw.
		/// </summary>
		internal Dictionary<string, object> GetFields(JObject properties) =>
			Properties.ToDictionary(p => p.DisplayName, p => GetFieldValue(p.ApiName, properties));

		internal virtual object GetFieldValue(string apiName, JObject properties) => properties.Value<object>(apiName);

		/// <summary>
		/// Requests only the API names listed in Properties and returns each result's properties
		/// object.
		/// </summary>
		internal async Task<IEnumerable<JObject>> BatchReadAsync(string[] ids)
		{
			var body = new BatchReadBody
			{
				Properties = Properties.Select(p => p.ApiName).ToArray(),
				Inputs = ids.Select(id => new Input { Id = id }).ToArray()
			};

			var results = await _addin.Client.BatchReadAsync(ObjectName, body)
				.ConfigureAwait(false);

			return results.Results.Select(r => (JObject)r["properties"]);
		}

		/// <summary>
		/// Follows the after cursor page by page, reading each page's objects and applying the date
		/// window on the client. Bounds are inclusive, because a record is skipped only when
		/// strictly earlier or later. With a window set and an empty DateFieldName, every record is
		/// skipped. Returns as soon as count is reached, even mid-page.
		/// </summary>
		internal async Task<IEnumerable<RelatedDataRecord>> TwoStepReadAndFilterAsync(HubspotEntity associatedEntity, string associatedId, DateTimeOffset? notBeforeUtc, DateTimeOffset? notAfterUtc, int count)
		{
			var records = new List<RelatedDataRecord>();
			string after = null;
			while (records.Count < count)
			{
				var batchOfIdsResult = await _addin.Client.BatchReadAssociationsAsync(associatedEntity.ObjectName, ObjectName, associatedId, after)
					.ConfigureAwait(false);

				var ids = batchOfIdsResult.SelectTokens("results[*].to[*].toObjectId").Select(t => (string)t).ToArray();

				var properties = await BatchReadAsync(ids)
					.ConfigureAwait(false);

				foreach (var p in properties)
				{
					if (notBeforeUtc != null || notAfterUtc != null)
					{
						if (string.IsNullOrEmpty(DateFieldName))
						{
							continue;
						}

						var propertyDate = GetDateTime(p);
						if (notBeforeUtc != null && propertyDate < notBeforeUtc)
						{
							continue;
						}

						if (notAfterUtc != null && propertyDate > notAfterUtc)
						{
							continue;
						}
					}

					records.Add(GetRelatedDataRecord(associatedEntity, associatedId, p));
					if (records.Count >= count)
					{
						return records;
					}
				}

				after = (string)batchOfIdsResult.SelectToken("paging.next.after", false);
				if (string.IsNullOrEmpty(after))
				{
					break;
				}
			}

			return records;
		}

		/// <summary>
		/// The single filter group requires every filter to match, and date bounds go out as
		/// inclusive Unix milliseconds. Pages of up to 200 continue while a next cursor exists and
		/// fewer than count records are held. A negative count throws in the List constructor.
		/// Count 0 still yields one record, since the check follows the Add.
		/// </summary>
		internal async Task<IEnumerable<RelatedDataRecord>> SearchAsync(HubspotEntity associatedEntity, string associatedId, DateTimeOffset? notBeforeUtc, DateTimeOffset? notAfterUtc, int count)
		{
			var filters = new List<Filter>
			{
				new Filter("associations." + associatedEntity.AssociationName, "EQ", associatedId),
			};
			if (notBeforeUtc != null)
			{
				filters.Add(new Filter(DateFieldName, "GTE", notBeforeUtc.Value.ToUnixTimeMilliseconds()));
			}

			if (notAfterUtc != null)
			{
				filters.Add(new Filter(DateFieldName, "LTE", notAfterUtc.Value.ToUnixTimeMilliseconds()));
			}

			var searchObject = new SearchBody
			{
				Properties = Properties.Select(p => p.ApiName).ToArray(),
				Limit = 200,
				FilterGroups = new[] { new FilterGroup(filters) },
			};

			var records = new List<RelatedDataRecord>(count);
			do
			{
				var results = await _addin.Client.SearchObjectsAsync(ObjectName, searchObject, System.Threading.CancellationToken.None);
				foreach (var result in results.Results)
				{
					records.Add(GetRelatedDataRecord(associatedEntity, associatedId, (JObject)result["properties"]));
					if (records.Count >= count)
					{
						break;
					}
				}
				searchObject.After = results.Paging?.Next?.After;
			}
			while (!string.IsNullOrEmpty(searchObject.After) && records.Count < count);

			return records;
		}
	}
}
