/*
 * Four related-record types whose rows come from the deal, lead, quote and invoice list methods.
 * Each one passes its method, display name and kind to Bitrix24RelatedDataType and declares the
 * columns that the base reads values through. Bitrix24RelatedDataType.GetFieldValue turns each
 * row's Id into "Name:id", for example "Deal:42", and returns an image for the Icon column.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bitrix24.Api {
	/// <summary>
	/// Deals, leads, quotes and invoices share the same four fields and differ only in list method
	/// and name. All are reported as RelatedDataKind.Child.
	/// </summary>
	class Bitrix24RelatedDealRecordType : Bitrix24RelatedDataType {

		/// <summary>
		/// The Icon entry's strings are never read for its value, because GetFieldValue returns the
		/// type's image before any lookup. Title and DateTime go through the base lookup and fall
		/// back to null if it throws.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "TITLE"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "DATE_CREATE"),
		};

		/// <summary>
		/// The name given here is also the Id prefix and, with spaces removed, the key for the
		/// image.
		/// </summary>
		internal Bitrix24RelatedDealRecordType(Bitrix24Addin addin) : base(addin, "crm.deal.list", "Deal", RelatedDataKind.Child) { }

	}

	class Bitrix24RelatedLeadRecordType : Bitrix24RelatedDataType {

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "TITLE"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "DATE_CREATE"),
		};

		/// <summary>
		/// Same columns as deals, so lead Ids come out as "Lead:&lt;id&gt;".
		/// </summary>
		internal Bitrix24RelatedLeadRecordType(Bitrix24Addin addin) : base(addin, "crm.lead.list", "Lead", RelatedDataKind.Child) { }

	}

	class Bitrix24RelatedQuoteRecordType : Bitrix24RelatedDataType {

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "TITLE"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "DATE_CREATE"),
		};

		/// <summary>
		/// Quote Ids come out as "Quote:&lt;id&gt;", and the quote icon is looked up under "Quote".
		/// </summary>
		internal Bitrix24RelatedQuoteRecordType(Bitrix24Addin addin) : base(addin, "crm.quote.list", "Quote", RelatedDataKind.Child) { }

	}

	class Bitrix24RelatedInvoiceRecordType : Bitrix24RelatedDataType {

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "TITLE"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "DATE_CREATE"),
		};

		/// <summary>
		/// Invoice rows follow the same rules: a TITLE or DATE_CREATE whose lookup throws yields
		/// null rather than an error.
		/// </summary>
		internal Bitrix24RelatedInvoiceRecordType(Bitrix24Addin addin) : base(addin, "crm.invoice.list", "Invoice", RelatedDataKind.Child) { }

	}
}
