/*
 * Defines the related-data types listed under a record: conversations, viewings, notes, tags and
 * credit checks. Each one passes a path template, a display name and the Child kind to
 * ArthurRelatedDataType, and supplies a field table that maps well-known slots to JSON paths.
 * GetFieldValue reads those paths for each JSON item, but answers the Icon slot with an image
 * looked up from the name and prefixes the Id with the name and CompanyEntityId. Viewings, tags
 * and credit checks turn off SupportsShow, so their items cannot be opened.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Arthur.Api
{
	/// <summary>
	/// Conversations linked to a record, fetched as a list from the ":id/conversations" path.
	/// </summary>
	internal class ArthurRelatedConversationRecordType : ArthurRelatedDataType
	{
		/// <summary>
		/// The third argument of each descriptor is the JSON path read for that slot, and
		/// "last_comment.message" reaches into a nested object. The Icon path "Placeholder" is
		/// never read, because GetFieldValue returns an image for the Icon slot before it touches
		/// the JSON.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = 
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,"Placeholder","Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"Title","title") ,
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Last Comment", "last_comment.message"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Model", "model"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created"),
		};

		/// <summary>
		/// ":id/conversations" is the path template for the list. The name "Conversation" becomes
		/// the icon key and the first segment of every item id, e.g. "Conversation/7/15".
		/// </summary>
		internal ArthurRelatedConversationRecordType(ArthurAddin addin)
			: base(addin, ":id/conversations", "Conversation", RelatedDataKind.Child)
		{
		}
	}

	/// <summary>
	/// Viewings for a record; they cannot be opened individually.
	/// </summary>
	internal class ArthurRelatedViewingRecordType : ArthurRelatedDataType
	{
		/// <summary>
		/// With show turned off, viewing items are listed but cannot be opened.
		/// </summary>
		public override bool SupportsShow => false;

		/// <summary>
		/// The raw viewing_date fills the Title slot, so the heading is the date as the API sends
		/// it, while created still fills the DateTime slot.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,"Placeholder","Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"Viewing Date","viewing_date"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "notes"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Viewing Status", "viewing_status"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created"),
		};

		internal ArthurRelatedViewingRecordType(ArthurAddin addin)
			: base(addin, ":id/viewings", "Viewing", RelatedDataKind.Child)
		{
		}
	}

	/// <summary>
	/// Notes for a record; the author's full name is shown as the title.
	/// </summary>
	internal class ArthurRelatedNoteRecordType : ArthurRelatedDataType
	{
		/// <summary>
		/// "created_by.full_name" reads a nested author object, and GetFieldValue catches any
		/// failure there and shows an empty title.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,"Placeholder","Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"Note Created By","created_by.full_name") ,
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,"Content","content"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created"),
		};

		/// <summary>
		/// Notes are one of the two related types that EntityRecordType attaches to companies.
		/// </summary>
		internal ArthurRelatedNoteRecordType(ArthurAddin addin)
			: base(addin, ":id/notes", "Note", RelatedDataKind.Child)
		{
		}
	}

	/// <summary>
	/// Tags for a record; only a name is shown and they cannot be opened.
	/// </summary>
	internal class ArthurRelatedTagRecordType : ArthurRelatedDataType
	{
		public override bool SupportsShow => false;
		
		/// <summary>
		/// Only the id, icon and title slots are filled, so tag items show nothing but their name.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,"Placeholder","Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
		};

		/// <summary>
		/// The plural name "Tags" is used as it stands, giving the icon key "Tags" and item ids
		/// such as "Tags/7/3".
		/// </summary>
		internal ArthurRelatedTagRecordType(ArthurAddin addin)
			: base(addin, ":id/tags", "Tags", RelatedDataKind.Child)
		{
		}
	}

	/// <summary>
	/// Credit checks for a record; provider and status both map to the Status slot.
	/// </summary>
	internal class ArthurRelatedCreditCheckRecordType : ArthurRelatedDataType
	{
		public override bool SupportsShow => false;

		/// <summary>
		/// Provider and status both use the Other slot, so this table holds two Other entries.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,"Placeholder","Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Report Type", "report_type"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Credit Description", "credit_description"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Credit Check Provider", "credit_check_provider"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Credit Check Status", "credit_check_status"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created"),
		};

		/// <summary>
		/// "Credit Check" loses its space for the icon lookup, giving "CreditCheck", but item ids
		/// keep the space, e.g. "Credit Check/7/9".
		/// </summary>
		internal ArthurRelatedCreditCheckRecordType(ArthurAddin addin)
			: base(addin, ":id/credit_checks", "Credit Check", RelatedDataKind.Child)
		{
		}
	}
}
