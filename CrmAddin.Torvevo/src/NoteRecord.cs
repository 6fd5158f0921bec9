/*
 * Holds a note id and its lead id. The base record id joins them with a pipe, so note n1 on lead
 * L7 becomes n1|L7.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Torvevo
{
    internal class NoteRecord : AddinRecord
    {
        internal string NoteId { get; }
        internal string LeadId { get; }

        public NoteRecord(
            ICrmAddin crmAddin,
            string noteId,
            string leadId
        ) : base(crmAddin, noteId + "|" + leadId)
        {
            NoteId = noteId;
            LeadId = leadId;
        }
    }
}
