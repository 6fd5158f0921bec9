/*
 * Holds a note's id and the id of the record it is attached to; a null record id reaches the base
 * record as an empty string.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.HighLevel.Api
{
    internal class ContactRecordNotes : AddinRecord
    {
        internal string NoteId { get; }
        internal string AssociatedRecordId { get; }
        internal string AssociatedTypeName { get; }

        public ContactRecordNotes(ICrmAddin crmAddin, string noteId, string abrId) : base(crmAddin, abrId ?? "")
        {
            NoteId             = noteId;
            AssociatedRecordId = abrId;
        }
    }
}
