using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Arthur.Api
{
	/// <summary>
	/// Applicants have the tenants' field layout; they can be created and take notes of calls.
	/// </summary>
	internal class ApplicantRecordType : TenantRecordType
	{
		internal static new string SingularName => "Applicant";
		internal static new string PluralName => $"{SingularName}s";

		public override string EntityApiEndPoint => "applicants";

		public override bool SupportsCreatePhoneActivity => true;

		internal ApplicantRecordType(ArthurAddin addin)
			: base(addin, "Applicant", SingularName, true, new RelatedDataRecordType[]
			{
				new ArthurRelatedNoteRecordType(addin),
				new ArthurRelatedConversationRecordType(addin),
				new ArthurRelatedViewingRecordType(addin),
				new ArthurRelatedCreditCheckRecordType(addin),
				new ArthurRelatedTagRecordType(addin),
			})
		{
		}

		/// <summary>
		/// A new applicant needs only a name.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			AddressBookFieldDescriptor.ContactName
		};
	}

	/// <summary>
	/// The people who look after applicants; they are read only and have no page of their own.
	/// </summary>
	internal class ApplicantManagerRecordType : ArthurRecordType
	{
		internal static string SingularName => "Applicant Manager";
		internal static string PluralName => $"{SingularName}s";

		public override string EntityApiEndPoint => "applicant_managers";

		internal ApplicantManagerRecordType(ArthurAddin addin)
			: base(addin, "ApplicantManager", SingularName, false, null)
		{
		}

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				{ "Id", IdField },
				{ "DisplayName", AddressBookFieldDescriptor.ContactName },
				{ "PrimaryEmailAddress", AddressBookFieldDescriptor.Email },
				{ "MobilePhoneNumber", PhoneMobile },
				{ "CreatedAt", CreatedAt }
			};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
			PropertyToDescriptorMap.InvertDictionary();
	}

	/// <summary>
	/// The note a call was logged as; never returned by a query.
	/// </summary>
	internal class ActivityRecordType : AddinRecord
	{
		public ActivityRecordType(ICrmAddin crmAddin, string noteId) : base(crmAddin, noteId)
		{
		}
	}
}
