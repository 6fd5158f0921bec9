/*
 * Defines the contact record type for the Recruit CRM add-in, mapping contact JSON properties to
 * address-book fields and searching through the shared base search. The search first returns
 * records whose CompanyName holds the company slug taken from "company_slug". It then looks up
 * each distinct slug once, concurrently, and swaps the slug for the company's display name.
 */
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.RecruitCrm.Api
{
	internal class RecruitContactRecordType : RecruitRecordType
	{
		#region Fields

		/// <summary>
		/// Maps read from contact JSON; "stage_id" fills ContactType and "company_slug" fills
		/// CompanyName with a slug that SearchAsync later replaces.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["first_name"] = AddressBookFieldDescriptor.FirstName,
			["last_name"] = AddressBookFieldDescriptor.LastName,
			["email"] = AddressBookFieldDescriptor.Email,
			["contact_number"] = AddressBookFieldDescriptor.Phone,
			["avatar"] = AddressBookFieldDescriptor.Picture,
			["company_slug"] = AddressBookFieldDescriptor.CompanyName,
			["stage_id"] = AddressBookFieldDescriptor.ContactType,
			["city"] = AddressBookFieldDescriptor.City,
			["locality"] = AddressBookFieldDescriptor.County,
			["address"] = AddressBookFieldDescriptor.Street,
			["designation"] = AddressBookFieldDescriptor.JobTitle,
			["resource_url"] = AddressBookFieldDescriptor.Website,
		};
		/// <summary>
		/// Reverse map, covering only five fields, for turning descriptors back into contact
		/// properties.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[AddressBookFieldDescriptor.FirstName] = "first_name",
			[AddressBookFieldDescriptor.LastName] = "last_name",
			[AddressBookFieldDescriptor.Email] = "email",
			[AddressBookFieldDescriptor.Phone] = "contact_number",
			[AddressBookFieldDescriptor.CompanyName] = "company_slug"
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
		{
			AddressBookFieldDescriptor.FirstName,
			AddressBookFieldDescriptor.LastName
		};

		#endregion

		#region Base Properties

		internal static string SingularName => "Contact";
		internal static string PluralName => SingularName + "s";

		internal override bool SupportsSearch => true;

		#endregion

		public RecruitContactRecordType( RecruitCrmAddin addin )
			: base( addin, "contacts", SingularName )
		{ }

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync( SearchParameters searchParameters )
		{
			var results = await base.SearchAsync( searchParameters ).ConfigureAwait( false );

			// Issues one company lookup per distinct non-empty slug and runs them all at once, so
			// ten contacts at two companies cost two requests.
			var companies = await Task.WhenAll( results
					.Select( abr => abr.CompanyName ).Where( slug => !string.IsNullOrEmpty( slug ) ).Distinct()
					.Select( slug => GetCompanyNameAsync( slug ) ) );

			foreach ( var abr in results )
			{
				var slug = abr.CompanyName;
				// A record with no slug finds no match, so FirstOrDefault yields a default tuple
				// and CompanyName becomes null; a failed lookup also yields null.
				abr.CompanyName = companies.FirstOrDefault( n => n.Slug == slug ).Name;
			}

			return results;
		}

		private async Task<(string Slug, string Name)> GetCompanyNameAsync( string slug )
		{
			try
			{
				// A slug search ignores the exactSearch flag and sends only the slug parameter.
				var resp = await ((RecruitCrmAddin)Addin).Client.SearchAsync( "companies", true, slug: slug ).ConfigureAwait( false );
				if ( resp.Data.Length > 0 )
				{
					return (slug, (string)resp.Data[0]["company_name"]);
				}
			}
			catch ( Exception ex )
			{
				// Errors are logged and swallowed so that one failed lookup does not fail the
				// whole contact search.
				Logger.Error( $"Failed to get name of company with slug {slug}: {ex}" );
			}

			return (slug, null);
		}
	}
}
