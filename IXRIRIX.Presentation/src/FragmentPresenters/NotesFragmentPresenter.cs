/*
 * Ties a notes fragment to the session's notes. Attaching loads the session notes into the
 * fragment and subscribes to edits. An edit asks the event whether to proceed, stores the notes on
 * the session and saves them. Completion, with any exception, is reported through OnFragment, and
 * detaching unsubscribes.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class NotesFragmentPresenter : FragmentPresenter<INotesFragment> {
        private readonly UcSession _session;

        /// <summary>
        /// Notes fragment presenter constructor.
        /// </summary>
        /// <param name="session">SDK session thinier object.</param>
        /// <param name="parent">View presenter parent.</param>
        public NotesFragmentPresenter(UcSession session, IViewPresenter parent ) : base( parent ) {
            _session = session;
        }

		protected override void OnAttachFragment() {
			base.OnAttachFragment();
            Fragment.LoadNotes( _session.Notes );
            Fragment.NotesChanged += FragmentOnNotesChanged;
		}

        private async void FragmentOnNotesChanged(object sender, NotesAsyncEventArgs e) {
            Exception ex = null;
            try {
                // A false result from the starting callback skips the save, but completion is
                // still reported with a null exception.
                if( await e.InvokeStarting().ConfigureAwait( false ) ) {
                    _session.Notes = e.Notes;
                    await _session.SaveNotes();
                }
            }
            catch (Exception exception) {
                ex = exception;
            }
            finally {
                // The caught exception, or null on success, is handed to the fragment's completion
                // callback instead of escaping the async void handler.
                OnFragment( f => e.InvokeCompleted( ex ) );
            }
        }

        protected override void OnDetachFragment() {
			base.OnDetachFragment();
            Fragment.NotesChanged -= FragmentOnNotesChanged;            
		}
	}
}
