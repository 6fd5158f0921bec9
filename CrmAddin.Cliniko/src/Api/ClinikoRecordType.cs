/*
 * Shared base for the add-in's record types: it names the API endpoint, builds record ids from it
 * and lists one page of records at a time, turning each JSON object into an address book record.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Cliniko.Api
{

	abstract class ClinikoRecordType : CrmRecordType
	{
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
{
			AddressBookFieldDescriptor.FirstName,
			AddressBookFieldDescriptor.LastName,
		};

		public abstract string EntityApiEndPoint { get; }

		public ClinikoRecordType(ICrmAddin addin, string id, string name, bool canCreate)
			: base(addin, id, name, canCreate)
		{ }

		/// <summary>
		/// Ids take the form endpoint/remote-id, so endpoint "x" and remote id 42 give "x/42";
		/// DecodeId in the add-in splits them again at the first slash.
		/// </summary>
		protected override string IdFormat => EntityApiEndPoint + "/{0}";

		internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
		{
			var json = await ((ClinikoAddin)Addin)
										  .Client.ListAsync(EntityApiEndPoint, pageNumber, pageSize)
											.ConfigureAwait(false);
			// The page's records sit under a property named after the endpoint; if that property
			// is absent or not an array, the page is treated as empty.
			var jobs = json[EntityApiEndPoint] as JArray ?? new JArray();
			using (BlockingCollection<AddressBookRecord> results = new BlockingCollection<AddressBookRecord>())
			{
				foreach (JObject job in jobs.Cast<JObject>())
				{
					var entity = GetAddressBookRecordFromJson(job);
					results.Add(entity);
				}
				return results.ToArray();
			}
		}

		public override Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
		{
			throw new NotSupportedException();
		}

		internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street2");
		internal static AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street3");
	}
}
