/*
 * Address-book record for a customer note, keyed by the note ID and the associated record's ID.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.CargasEnergy.Api
{
    class CustomerNoteRecordType : AddinRecord
    {

        internal string NoteID { get; }

        internal string AssociatedRecordId { get; }


        /// <summary>
        /// The base record ID joins both values, for example note "12" gives "CustomerNote/12/"
        /// followed by abrId.
        /// </summary>
        public CustomerNoteRecordType(ICrmAddin crmAddin, string noteID, string abrId) : base(crmAddin, $"CustomerNote/{noteID}/{abrId}")
        {
            this.NoteID = noteID;
            this.AssociatedRecordId = abrId;
        }

    }
}
