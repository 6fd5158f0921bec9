/*
 * Converts CRM company records to and from address book records and searches the company list API.
 * A search with an Id fetches one company, but only when the parsed resource matches ApiResource.
 * Otherwise one search term is chosen, pages are requested, and each result is filtered locally
 * with MatchesSearchParameters. CustomPhoneFieldDescriptors links address book phone fields to
 * company custom field definitions in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.IO;
using IXRIRIX.Common.Localization;

namespace CrmAddin.Teamleader.Api
{
	class CompanyEntityType : CrmEntityType
	{
		/// <summary>
		/// The part of each descriptor Id after its first '-' is compared with a custom field
		/// definition id; if the Id has no '-', IndexOf returns -1 and the whole Id is used.
		/// </summary>
		internal List<AddressBookFieldDescriptor> CustomPhoneFieldDescriptors { get; } = new List<AddressBookFieldDescriptor>();

		public override string SingularName => "Company";

		public override string PluralName => "Companies";

		public override string ApiResource => "company";

		public override bool SupportsCreatePhoneActivity => true;

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
		{
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				var (_, resource, id) = TeamleaderAddin.ParseId(searchParameters.Id);

				// GetAsync may yield null; the Where filter turns that into an empty result
				// instead of a one-element array holding null.
				return resource == ApiResource
					? (new[] { await GetAsync(addin, id, searchParameters.WithPictures).ConfigureAwait(false) }).Where(r => r != null).ToArray()
					: Array.Empty<CrmEntity>();
			}

			// Email wins over telephone, and telephone wins over names; only one of them becomes
			// the server-side search term.
			string searchTerm = searchParameters.EmailAddress;

			if (string.IsNullOrEmpty(searchTerm) && searchParameters.TelephoneNumber != null)
				searchTerm = TeamleaderAddin.FixTel(searchParameters.TelephoneNumber.DisplayTel);

			if (string.IsNullOrEmpty(searchTerm) && searchParameters.Names != null)
				searchTerm = string.Join(" ", searchParameters.Names).Trim();

			var results = new List<CompanyEntity>();
			int page = 1;
			// Pages are fetched until the locally matched results cover Offset + Count, because
			// filtering can reject server hits. For example, Offset 10 and Count 5 need 15
			// matches. When Offset + Count is 0, no request is made.
			while (results.Count < searchParameters.Offset + searchParameters.Count)
			{
				var result = await ((TeamleaderAddin)addin).Client.ListCompanies(searchParameters.Others, searchTerm, page++, ApiClient.MAX_PAGE_SIZE).ConfigureAwait(false);
				results.AddRange(result.Where(r => r.MatchesSearchParameters(searchParameters)));

				// A page shorter than the maximum size is taken to be the last one.
				if (result.Length < ApiClient.MAX_PAGE_SIZE)
					break;
			}

			return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
		}

		public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
			=> await ((TeamleaderAddin)addin).Client.ListCompanies(null, null, start / count + 1, count).ConfigureAwait(false);

		public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
		{
			var company = (CompanyEntity)entity;

			// A company without an id gets a null record id.
			string abrId = !string.IsNullOrEmpty(company.GetId()) ? TeamleaderAddin.ConstructId(company.WebUrl, ApiResource, company.GetId()) : null;

			// Add custom phone values into AB
			var customFieldList = CustomPhoneFieldDescriptors.Select(desc =>
			{
				// Only JObject entries convert to DefinitionValueTuple; other entries are dropped.
				// A descriptor with no matching value still yields a field, with a null value.
				var cfValue = (company.CustomFields?.Select(o => (o as Newtonsoft.Json.Linq.JObject)?.ToObject<DefinitionValueTuple>()).Where(cf => cf != null) ?? Enumerable.Empty<DefinitionValueTuple>()).FirstOrDefault(def => def.Definition.Id == desc.Id.Substring(desc.Id.IndexOf('-') + 1));
				return new AddressBookField(desc, cfValue?.Value);
			});

			return new AddressBookRecord(addin.FindAddressBookRecordTypeById(ApiResource), abrId, company.GetABFields().Concat(customFieldList).ToArray());
		}

		public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
			=> await ((TeamleaderAddin)addin).Client.GetCompanyAsync(id).ConfigureAwait(false);

		public override CrmEntity CreateEmptyEntity()
			=> new CompanyEntity();

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
		{
			var entity = new CompanyEntity(abr);

			// Only phone fields whose descriptor is in CustomPhoneFieldDescriptors survive, since
			// the others get a null Id and are filtered out. Survivors carry the stripped
			// definition id and a number passed through FixTel.
			var customFieldValues = abr
				.GetFields(new[] { FieldWellKnownName.Phone })
				.Select(f => new IdValueTuple
				{
					Id = CustomPhoneFieldDescriptors.Any(cfd => cfd.Id == f.Descriptor.Id) ? f.Descriptor.Id.Substring(f.Descriptor.Id.IndexOf('-') + 1) : null,
					Value = TeamleaderAddin.FixTel((string)f.Value)
				})
				.Where(v => v.Id != null)
				.ToArray();

			// With no custom phone values, CustomFields keeps whatever the CompanyEntity
			// constructor set.
			if (customFieldValues.Length > 0)
				entity.CustomFields = customFieldValues;

			return entity;
		}
	}
}
