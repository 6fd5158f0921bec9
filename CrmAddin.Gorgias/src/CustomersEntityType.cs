/*
 * Exposes customer records from the add-in's REST client as CRM entities. Search, get and cursor
 * listing all reduce to customer IDs and then fetch each customer individually through
 * LookupCustomerAndDeserialize, which turns the returned JSON into a CustomersEntity via
 * DeserializeFromToken. Every entry point casts the supplied addin to GorgiasAddin to reach its
 * Client.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;


namespace CrmAddin.Gorgias.Api {
	internal class CustomersEntityType : CrmEntityTypeCursor {

		public override string SingularName => "Customer";

		public override string ApiResource => "Customers";
		public override bool SupportsCreatePhoneActivity => true;

		public override bool SupportsCreatePhoneActivityAndShow => false;

		public override bool SupportsCreatePhoneActivityAndEdit => false;


		/// <summary>
		/// A non-empty ID skips the text search and yields a one-element result. Otherwise the data
		/// array of the search response supplies IDs, and every hit is fetched in full
		/// concurrently. So three hits cost one search request plus three customer requests, with
		/// results kept in hit order.
		/// </summary>
		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters) {
			if (!string.IsNullOrEmpty(searchParameters.Id))
				return await SearchByIdAsync(addin, searchParameters.Id).ConfigureAwait(false);
			var searchResult = (JArray)(await (addin as GorgiasAddin).Client.SearchAsync(searchParameters).ConfigureAwait(false))[@"data"];
			return (await Task.WhenAll(searchResult.Select(x => LookupCustomerAndDeserialize(addin, (string)x[@"id"]))).ConfigureAwait(false));
		}

		private static async Task<IEnumerable<CrmEntity>> SearchByIdAsync(ICrmAddin addin, string id) {
			var list = new List<CrmEntity>() {
				await LookupCustomerAndDeserialize(addin, id).ConfigureAwait(false)
			};
			return list;
		}

		public static CrmEntity DeserializeFromToken(JToken detail) {
			var records = new CustomersEntity() {
				email = (string)detail[@"email"],
				firstname = (string)detail[@"firstname"],
				lastname = (string)detail[@"lastname"],
				name = (string)detail[@"name"],
			};
			try {
				// Only phone channels are read; if there are several, the address of the last one
				// wins.
				foreach (var item in (IEnumerable<JToken>)detail[@"channels"]) {
					switch ((string)item[@"type"]) {
						case "email":
							break;
						case "phone":
							records.phone = (string)item[@"address"];
							break;
						default:
							break;
					}
				}
				// The first integration whose first child holds a customer with a non-null
				// default_address supplies all the address fields; the break stops later
				// integrations from overwriting them.
				foreach (var item in (IEnumerable<JToken>)detail[@"integrations"]) {
					if (item.First()[@"customer"] is not null &&
						item.First()[@"customer"][@"default_address"] is var address &&
						address is not null) {
						records.zip = (string)address[@"zip"];
						records.city = (string)address[@"city"];
						records.country = (string)address[@"country"];
						records.address1 = (string)address[@"address1"];
						records.address2 = (string)address[@"address2"];
						records.province = (string)address[@"province"];
						records.country_code = (string)address[@"country_code"];
						records.country_name = (string)address[@"country_name"];
						records.province_code = (string)address[@"province_code"];
						break;
					}
				}
			} catch {

			}
			// The ID is set after the channel and integration parsing, so it is assigned even when
			// that parsing stops partway.
			records.SetId((string)detail[@"id"]);
			return records;
		}
		/// <summary>
		/// Shared by search, get and list, so every returned entity comes from a full customer
		/// fetch rather than from search or list summaries.
		/// </summary>
		public static async Task<CrmEntity> LookupCustomerAndDeserialize(ICrmAddin addin, string id) =>
			DeserializeFromToken(await (addin as GorgiasAddin).Client.GetCustomerAsync(id).ConfigureAwait(false));

		public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) =>
			await LookupCustomerAndDeserialize(addin, id).ConfigureAwait(false);

		public override CrmEntity CreateEmptyEntity() => new CustomersEntity();

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => new CustomersEntity(abr);

		public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, System.DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) => throw new System.NotSupportedException();

		/// <summary>
		/// Returns one page of customers plus the cursor for the next page, read from
		/// meta.next_cursor, which is null when meta holds no next_cursor.
		/// </summary>
		public override async Task<(IEnumerable<CrmEntity>, string)> ListAsync(ICrmAddin addin, 
																					   System.DateTime modifiedAfterUtc,
																					   string cursor,
																					   int count,
																					   CancellationToken cancellationToken) {
			var result = await (addin as GorgiasAddin).Client.ListAsync(cursor, count, cancellationToken).ConfigureAwait(false);
			var customerList = (JArray)result[@"data"];
			var nextCursor = (string)result[@"meta"][@"next_cursor"];
			var records = new List<CrmEntity>();
			// Customers are awaited one after another, so a page of twenty means twenty sequential
			// requests.
			foreach (var id in customerList.Select(x => (string)x[@"id"])) {
				records.Add(await LookupCustomerAndDeserialize(addin, id).ConfigureAwait(false));
			}
			return (records, nextCursor);
		}
	}
}
