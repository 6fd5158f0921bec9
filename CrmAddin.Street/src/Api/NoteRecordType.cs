/*
 * Note wrapper: the base gets "Note/" followed by the note id, and the bare id is kept in NoteId.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class NoteRecordType : AddinRecord
    {
        internal string NoteId { get; }
        
        public NoteRecordType(ICrmAddin crmAddin, string noteId) : base(crmAddin, $"Note/{noteId}")
        {
            NoteId = noteId;
        }
    }
}
