/*
 * Describes tickets linked to a record, listed with their id and summary, details and date, and
 * linked to the ticket page by id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal class HaloRelatedTicketsType : HaloRelatedRecordType
	{
		/// <summary>
		/// A ticket with id 55 links to /ticket?id=55.
		/// </summary>
		protected override string PopFormat { get; } = "/ticket?id={0}";

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id & summary", "idsummary"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Details", "details"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date Occurred", "dateoccurred"),
		};

		/// <summary>
		/// The id "Tickets" is the path that list queries are built on; the display name is
		/// "Ticket".
		/// </summary>
		internal HaloRelatedTicketsType(HaloAddinBase addin)
			: base(addin, "Tickets", "Ticket", "tickets", RelatedDataKind.Child)
		{
		}
	}
}
