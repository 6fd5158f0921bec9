/*
 * Serves requests from other processes to display Act! records. ShowContact is the public entry
 * and runs on a remoting thread. It checks the shared ActShared.App state and the target database,
 * splits the id into a one-letter type prefix and a GUID, and looks the record up through the
 * framework. It then queues the UI work with BeginInvoke, so ShowEntity, PopActivity and the Pop
 * methods run on the Act! UI thread. Results come back as strings: empty when the work was queued,
 * otherwise a reason or the exception text.
 */
using System;
using System.Windows.Forms;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace Daldevan.Act.Plugin
{
	/// <summary>
	/// Provides a remote service allowing COM Addins to invoke Act! Plugin functions.
	/// </summary>
	/// <remarks>
	/// Remoted classes must subclass MarshalByRefObject or be serializable in order to be remote-enabled. 
	/// </remarks>
	public class Remote : MarshalByRefObject 
	{
		/// <summary>Shows the Entity in Act! UI</summary>
		/// <param name="entityType">The type of entity to show. 'c' for company, 'p' for person (contact), 'o' for opportunity.</param>
		/// <param name="entity">The entity to show.</param>
		/// <param name="tabPage">The tab page of the detail view to show.</param>
		/// <param name="itemToCreate">The item to create. 'note' for new note, 'history' to log a history event.</param>
        private void ShowEntity(char entityType, Entity entity, string tabPage, string itemToCreate)
		{
			// The window is raised before dispatching, so even an unrecognised type character
			// still brings Act! to the front.
			this.BringToFront();
			switch (entityType)
			{
				// The 'as' casts match the lookups in ShowContact, which only pair 'c' with a
				// Company, 'p' with a Contact and 'o' with an Opportunity.
				case 'c':
					this.PopCompany(entity as Company, tabPage, itemToCreate);
					break;

				case 'p':
					this.PopContact(entity as Contact, tabPage, itemToCreate);
					break;

				case 'o':
					this.PopOpportunity(entity as Opportunity, tabPage, itemToCreate);
					break;
			}
		}

		/// <summary>
		/// Shows a company, loading the appropriate part of the UI if specified and an action to perform.
        /// </summary>
        /// <remarks> *UI Threading Requirement* This method must be run on the Act! UI thread (call via a WindowsForm Control.BeginInvoke for example).</remarks>
		/// <param name="company">The Company object to show. Set to null to do nothing.</param>
		/// <param name="tabPage">The part of the UI to show. "Summary", "Additional Info", Regarding", "Opportunities" etc. Set to a blank string to leave unchanged.</param>
		/// <param name="itemToCreate">The item to create. "Note" to create a new note, "History" to log a new history event.</param>
        private void PopCompany(Company company, string tabPage, string itemToCreate)
		{
			// The detail view is switched to first, so that ShowCompany and SetTabPageActive act
			// on the detail layout and not a list view.
			ActShared.App.UICompanyManager.ShowDetailView();
			ActShared.App.UICompanyManager.ShowCompany(company);
			if (!string.IsNullOrEmpty(tabPage))
			{
				ActShared.App.UICompanyManager.SetTabPageActive(tabPage);
			}

			if (!string.IsNullOrEmpty(itemToCreate))
			{
				// Matching is case-insensitive, so "note", "Note" and "NOTE" all insert a note.
				// Any other text is ignored after the record is shown.
				switch(itemToCreate.ToUpperInvariant())
				{
					case "NOTE":
						// Only the company path passes the entity to InsertNote. The contact and
						// opportunity paths call the overload with no argument.
						ActShared.App.UINoteManager.InsertNote(company);
						break;
					case "HISTORY":
						ActShared.App.UIHistoryManager.RecordCompanyHistory(company);
						break;
				}
			}
		}

		/// <summary>
		/// Shows a contact (person), loading the appropriate part of the UI if specified and an action to perform.
        /// </summary>
        /// <remarks> *UI Threading Requirement* This method must be run on the Act! UI thread (call via a WindowsForm Control.BeginInvoke for example).</remarks>
		/// <param name="contact">The Contact object (person) to show. Set to null to do nothing.</param>
		/// <param name="tabPage">The part of the UI to show. "Summary", "Additional Info", Regarding", "Opportunities" etc. Set to a blank string to leave unchanged.</param>
		/// <param name="itemToCreate">The item to create. "Note" to create a new note, "History" to log a new history event.</param>
        private void PopContact(Contact contact, string tabPage, string itemToCreate)
		{
			// Same order as PopCompany: detail view, then the record, then the optional tab and
			// action.
			ActShared.App.UIContactManager.ShowDetailView();
			ActShared.App.UIContactManager.ShowContact(contact);
			if (!string.IsNullOrEmpty(tabPage))
			{
				ActShared.App.UIContactManager.SetTabPageActive(tabPage);
			}

			if (!string.IsNullOrEmpty(itemToCreate))
			{
				switch(itemToCreate.ToUpperInvariant())
				{
					case "NOTE":
						ActShared.App.UINoteManager.InsertNote();
						break;
					case "HISTORY":
						ActShared.App.UIHistoryManager.RecordHistory(contact);
						break;
				}
			}
		}

		/// <summary>
		/// Shows an opportunity, loading the appropriate part of the UI if specified and an action to perform.
        /// </summary>
        /// <remarks> *UI Threading Requirement* This method must be run on the Act! UI thread (call via a WindowsForm Control.BeginInvoke for example).</remarks>
		/// <param name="opportunity">The Opportunity object to show. Set to null to do nothing.</param>
		/// <param name="tabPage">The part of the UI to show. "Summary", "Details" etc. Set to a blank string to leave unchanged.</param>
		/// <param name="itemToCreate">The item to create. "Note" to create a new note, "History" to log a new history event.</param>
        private void PopOpportunity(Opportunity opportunity, string tabPage, string itemToCreate)
		{
			ActShared.App.UIOpportunityManager.ShowDetailView();
			ActShared.App.UIOpportunityManager.ShowOpportunity(opportunity);
			if (!string.IsNullOrEmpty(tabPage))
			{
				ActShared.App.UIOpportunityManager.SetTabPageActive(tabPage);
			}

			if (!string.IsNullOrEmpty(itemToCreate))
			{
				switch(itemToCreate.ToUpperInvariant())
				{
					case "NOTE":
						ActShared.App.UINoteManager.InsertNote();
						break;
					case "HISTORY":
						// The cast to MutableEntity selects the RecordHistory overload that takes
						// a MutableEntity.
						ActShared.App.UIHistoryManager.RecordHistory((MutableEntity)opportunity);
						break;
				}
			}
		}		

		/// <summary>
		/// Shows an activity (to-do / meeting etc.)
        /// </summary>
        /// <remarks> *UI Threading Requirement* This method must be run on the Act! UI thread (call via a WindowsForm Control.BeginInvoke for example).</remarks>
		/// <param name="activity">The Activity object to show. Set to null to do nothing.</param>
        private void PopActivity(Activity activity)
		{
			this.BringToFront();
			// The activity opens in Act!'s edit dialog. The false argument is passed through to
			// EditActivity unchanged.
			ActShared.App.UIActivityManager.EditActivity(activity, false);
		}

		/// <summary>
		/// Brings the Act! UI to the front.
        /// </summary>
        /// <remarks> *UI Threading Requirement* This method must be run on the Act! UI thread (call via a WindowsForm Control.BeginInvoke for example).</remarks>
        private void BringToFront()
		{
			// The length field is set before the call because GetWindowPlacement reads it from the
			// structure passed in.
			var wp = new NativeMethods.WINDOWPLACEMENT{length = 44};
			NativeMethods.GetWindowPlacement(ActShared.App.Handle, ref wp);
			// 2 = shown minimised; restore to maximised (3) if flagged (2), otherwise restore (9).
			if (wp.showCmd == 2)
			{
				// For example, a window minimised from a maximised state has flag bit 2 set and
				// returns maximised. Otherwise it goes back to its normal size.
				wp.showCmd = ((wp.flags & 2) != 0) ? 3 : 9;
				NativeMethods.SetWindowPlacement(ActShared.App.Handle, ref wp);
			}

			// Runs whether or not the window was minimised, so an already visible but background
			// Act! window is also activated.
			NativeMethods.SetForegroundWindow(ActShared.App.Handle);
		}

		/// <summary>
		/// Tests if the remote object is running. Never returns false. A SocketException will be thrown if not running.
		/// </summary>
        public bool IsRunning { get { return true; } }

		/// <summary>
		/// Shows the requested contact, optionaly opens the specified UI tab page and executes an action such as inserting a note.
		/// </summary>
		/// <param name="db">The name of the Act! database that this add-in is linked to. Act! will not be shown if the add-in is not running the database specified here.</param>
		/// <param name="id">The Act ID of the entity to show, as a string in format &lt;GEID character prefix>&lt;GEID&gt;</param>
		/// <param name="tab">The name of the UI tab to select. For example for a contact, Summary, Additional Info, Regarding, Activities, Opportunities etc.</param>
		/// <param name="itemToCreate">The item to create such as a note or log a history event in the UI. Set to null or Empty to do nothing.</param>
		/// <returns>"" if contact was shown, an informational or exception message if not.</returns>
        public string ShowContact(string db, string id, string tab, string itemToCreate)
		{
			// Everything inside is caught, so a remote caller always receives a string and never a
			// remoted exception.
			try
			{
				if (ActShared.App == null)
				{
					return "Act! is not loaded.";
				}

				// Only an explicit false produces this message. A null ActFramework makes the
				// comparison null, so the test does not match.
				if (ActShared.App?.ActFramework?.IsLoggedOn == false)
				{
					return "Act! is not logged on to a database.";
				}

				// String inequality here is ordinal and case-sensitive, so the database name must
				// match exactly.
				if(ActShared.App.ActFramework.CurrentDatabase != db)
				{
					return "Act! is logged on to the database " + ActShared.App.ActFramework.CurrentDatabase + ", but the addin is configured to access the database " + db + ".";
				}

				if (string.IsNullOrEmpty(id))
				{
					return "Id not set.";
				}

				Guid guid;
				// The first character is the type prefix and the rest must parse as a GUID. For
				// example, "p" followed by a GUID in its usual hyphenated form gives prefix 'p'
				// and that GUID. A lone prefix character leaves nothing to parse.
				if (id.Length < 2 || !Guid.TryParse(id.Substring(1), out guid))
				{
					return "Id invalid.";
				}

				Entity entity;
				if (id[0] == 'c')
				{
					// A null first argument is passed to the lookup, and only the first match is
					// used when several are returned.
					var companies = ActShared.App.ActFramework.Companies.GetCompaniesByID(null, guid);
					if (companies.Count > 0)
					{
						entity = companies[0];
					}
					else
					{
						return "Company not found.";
					}
				}
				else if (id[0] == 'p')
				{
					var contacts = ActShared.App.ActFramework.Contacts.GetContactsByID(null, guid);
					if (contacts.Count > 0)
					{
						entity = contacts[0];
					}
					else
					{
						return "Contact not found.";
					}
				}
				else if (id[0] == 'o')
				{
					var opportunities = ActShared.App.ActFramework.Opportunities.GetOpportunitiesByID(null, guid);
					if (opportunities.Count > 0)
					{
						entity = opportunities[0];
					}
					else
					{
						return "Opportunity not found.";
					}
				}
				else if (id[0] == 'a')
				{
					// Activities are looked up by activity id and return instances. The first
					// instance is the one edited.
					var activities = ActShared.App.ActFramework.Activities.GetActivityInstancesByActivityId(guid);
					if (activities.Count > 0)
					{
						// BeginInvoke queues PopActivity on the UI thread and returns at once, so
						// the empty result means the request was queued, not that the dialog
						// opened. Errors raised later on the UI thread never reach this caller.
						ActShared.App.BeginInvoke(new Action<Activity>(PopActivity), activities[0]);
						return "";
					}

					return "Activity not found.";
				}
				else
				{
					return "Entity type not supported.";
				}

				// Arguments are boxed into an object array in the delegate's parameter order: type
				// character, entity, tab and action.
				ActShared.App.BeginInvoke(new Action<char, Entity, string, string>(ShowEntity), new object[] { id[0], entity, tab, itemToCreate });

				return "";
			}
			catch(Exception ex)
			{
				// The prefix lets callers tell a caught exception, reported with its full text,
				// apart from the plain informational messages above.
				return "EXCEPTION:"+ex;
			}
		}
	}
}
