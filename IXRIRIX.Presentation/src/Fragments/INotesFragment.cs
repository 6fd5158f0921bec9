/*
 * Notes view: LoadNotes puts text in, and NotesChanged carries the edited text back out.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;

    public interface INotesFragment : IFragment
    {
        void LoadNotes(string notes);

        event EventHandler<NotesAsyncEventArgs> NotesChanged;
    }
}
