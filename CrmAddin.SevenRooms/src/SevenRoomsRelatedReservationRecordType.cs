/*
 * Declares the SevenRooms reservation record type for the CRM add-in by listing its related fields
 * and passing its names and kind to the shared base type.
 */
namespace CrmAddin.SevenRooms.Api
{
	using IXRIRIX.Common.CrmAddin;

    internal class SevenRoomsRelatedReservationRecordType : SevenRoomsRelatedDataType
	{
        /// <summary>
        /// Description is mapped to notes and CreatedAt to real_datetime_of_slot, so these keys
        /// differ from the field names; Placeholder repeats one string in both positions.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "notes"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.CreatedAt, "Created At", "real_datetime_of_slot"),
        };

        internal SevenRoomsRelatedReservationRecordType(SevenRoomsAddin addin)
			: base(addin, "reservations", "Reservation", RelatedDataKind.Custom)
		{
        }
        /// <summary>
        /// Overridden to false for this type.
        /// </summary>
        public override bool SupportsShow => false;
	}
}
