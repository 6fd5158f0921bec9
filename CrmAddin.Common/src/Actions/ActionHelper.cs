/*
 * Builds the actions an add-in offers for a CRM record and carries them out. GetActions checks
 * whether the record is an address book record with a CRM record type or an activity record, and
 * adds one action per capability flag that is set. DoAction then performs the show and edit
 * actions by opening a URL in the browser. DoActivityActionAsync checks a create-activity action
 * and hands creation to a caller-supplied function. The action name strings, such as "ShowRecord"
 * or "CreatePhoneActivityAndEdit", are what tie the three methods together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Platform;

namespace CrmAddin.Common.Actions {
	public static class ActionHelper {
		/// <summary>
		/// Actions are added in the order the flags are checked. A record that is neither an
		/// AddressBookRecord nor an ActivityRecord, or whose Type is not a CrmRecordType, gets an
		/// empty list.
		/// </summary>
		public static IEnumerable<AddinAction> GetActions(AddinRecord record, Func<AddinRecord, bool /*edit*/, string> GetPopUrl, Func<string /*entity type name*/, ImageSet> GetImage) { 
			List<AddinAction> actions = new List<AddinAction>();

			AddressBookRecord abRecord = record as AddressBookRecord;
			if (abRecord != null) {
				// The capability flags are read from CrmRecordType, while the display text and
				// image key use the name read through a cast to AddressBookRecordType.
				CrmRecordType recordType = abRecord.Type as CrmRecordType;

				if (recordType != null) {
					if (recordType.SupportsShowRecord) {
						// The pop URL is computed here, when the list is built, with edit set to
						// false, and stored on the action.
						actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false)) {
							DisplayText = "Show " + ((AddressBookRecordType)recordType).Name,
							ImageSet = GetImage(((AddressBookRecordType)recordType).Name)
						});
					}
					if (recordType.SupportsShowRecordInEditMode) {
						actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true)) {
							DisplayText = "Edit " + ((AddressBookRecordType)recordType).Name,
							ImageSet = GetImage(((AddressBookRecordType)recordType).Name)
						});
					}
					if (recordType.SupportsCreatePhoneActivity) {
						// Create-activity actions carry a null URL and are of kind CallAction,
						// which DoActivityActionAsync requires.
						actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) {
							DisplayText = "Create call activity",
							ImageSet = GetImage("Activity")
						});
					}
					if (recordType.SupportsCreatePhoneActivityAndShow) {
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) {
							DisplayText = "Create and show call activity",
							ImageSet = GetImage("Activity")
						});
					}
					if (recordType.SupportsCreatePhoneActivityAndEdit) {
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null) {
							DisplayText = "Create and edit call activity",
							ImageSet = GetImage("Activity")
						});
					}
				}
			}

			ActivityRecord activityRecord = record as ActivityRecord;
			if (activityRecord != null) {
				// Activity records carry their own capability flags, and both of their actions use
				// the "Activity" image.
				if (activityRecord.SupportsShowRecord) {
					actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false)) {
						DisplayText = "Show call activity",
						ImageSet = GetImage("Activity")
					});
				}
				if (activityRecord.SupportsShowRecordInEditMode) {
					actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true)) {
						DisplayText = "Show call activity in edit mode",
						ImageSet = GetImage("Activity")
					});
				}
			}

			return actions;
		}

		/// <summary>
		/// Returns true only when a browser was opened. getPopUrl is called again here rather than
		/// reading a URL stored on the action. A null or empty URL, an ApplicationToPerform action,
		/// or any other action name all give false, which leaves the action for the caller to
		/// handle.
		/// </summary>
		public static bool DoAction(AddinAction action, Func<AddinRecord, bool /*edit*/, string> getPopUrl) {
			if (action.SpecialKind == AddinActionKind.ApplicationToPerform) {
				return false;
			}
			if (action.Action == "ShowRecord" || action.Action == "ShowRecordInEditMode") {
				string url = getPopUrl(action.Record, action.Action == "ShowRecordInEditMode");
				if (!string.IsNullOrEmpty(url)) {
					Platform.Current.OpenUrlInBrowser(url);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates a phone activity for the record of the action.
		/// </summary>
		/// <param name="addinAction">
		/// The action to perform.
		/// This needs to have this property:
		/// SpecialKind = AddinActionKind.CallAction (otherwise a NotSupportedException is thrown, because this will happen only if you have a bug)
		/// This needs to have one of these actions:
		/// 1. CreatePhoneActivity
		/// 2. CreatePhoneActivityAndShow
		/// 3. CreatePhoneActivityAndEdit
		/// (otherwise a NotSupportedException is thrown, because this will happen only if you have a bug)
		/// </param>
		/// <param name="activityObject">The activity data. This must be a CallActivityObject (otherwise an ArgumentException is thrown).</param>
		public static async Task<ActivityRecord> DoActivityActionAsync(AddinAction addinAction, ActivityObject activityObject, Func<AddressBookRecord, CallActivityObject, string /*action*/, Task<ActivityRecord>> createActivityAsync) {
			if (addinAction == null) {
				throw new ArgumentNullException("addinAction");
			}
			if (activityObject == null) {
				throw new ArgumentNullException("activityObject");
			}
			if (createActivityAsync == null) {
				throw new ArgumentNullException("createActivityAsync");
			}
			if (addinAction.SpecialKind != AddinActionKind.CallAction) {
				// The message says CallAction, but the only kind accepted is
				// AddinActionKind.CallAction, which is what GetActions gives the
				// create-activity actions.
				throw new NotSupportedException(string.Format("The only SpecialKind supported is CallAction. {0} is not supported.", addinAction.SpecialKind));
			}

			CallActivityObject callActivityObject = activityObject as CallActivityObject;
			if (callActivityObject == null) {
				throw new ArgumentException("Expected: CallActivityObject. Given: " + activityObject.GetType().Name, "activityObject");
			}

			// Only address book records can take a call activity, so an ActivityRecord on the
			// action is rejected.
			AddressBookRecord record = addinAction.Record as AddressBookRecord;
			if (record == null) {
				throw new NotSupportedException("The only Record type supported is AddressBookRecord. " + addinAction.Record.GetType().Name + " is not supported.");
			}
			// This prefix test lets through any name beginning with CreatePhoneActivity. The three
			// exact names are matched below only when the type is a CrmRecordType; for any other
			// type, the flag check is skipped.
			if (!addinAction.Action.StartsWith("CreatePhoneActivity")) {
				throw new NotSupportedException("Action " + addinAction.Action + " is not supported.");
			}
			CrmRecordType recordType = record.Type as CrmRecordType;
			if (recordType != null) {
				// For example, "CreatePhoneActivityAndEdit" on a type whose
				// SupportsCreatePhoneActivityAndEdit is false throws, even though the prefix
				// matched.
				if ((addinAction.Action == "CreatePhoneActivity" && !recordType.SupportsCreatePhoneActivity)
					|| (addinAction.Action == "CreatePhoneActivityAndShow" && !recordType.SupportsCreatePhoneActivityAndShow)
					|| (addinAction.Action == "CreatePhoneActivityAndEdit" && !recordType.SupportsCreatePhoneActivityAndEdit)) {
					throw new NotSupportedException("Record type " + ((AddressBookRecordType)recordType).Name + " does not support " + addinAction.Action + " action.");
				}
			}
			// The action name is passed on, so the callback decides whether to also show or edit
			// the new activity. ConfigureAwait(false) means the rest of the method does not resume
			// on the caller's context.
			return await createActivityAsync(record, callActivityObject, addinAction.Action).ConfigureAwait(false);
		}
	}
}
