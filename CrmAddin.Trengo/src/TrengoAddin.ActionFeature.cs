/*
 * Offers phone-activity actions for an address-book record and carries them out by posting the
 * call's description as a note on the matching contact. GetActivityActions builds the action list
 * from the capability flags of ContactsEntityType. DoActivityAction maps each action name back to
 * CreatePhoneActivityAsync and decides whether the record is then opened in the browser. The
 * description is HTML-encoded before it is sent, and the record id must parse as an integer
 * contact id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Trengo
{
    public sealed partial class TrengoAddin : CrmAddinBase, IActionFeature
    {
        private IEnumerable<AddinAction> GetActivityActions(AddinRecord record)
        {
            // Each action is added only when its Supports flag is set, so the list can be empty;
            // the names used here must match the strings compared in DoActivityAction.
            var actions = new List<AddinAction>();
            if (ContactsEntityType.Instance.SupportsCreatePhoneActivity)
            {
                actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity note", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TrengoAddin") });
            }
            if (ContactsEntityType.Instance.SupportsCreatePhoneActivityAndShow)
            {
                actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = "Create and show phone activity note", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TrengoAddin") });
            }
            if (ContactsEntityType.Instance.SupportsCreatePhoneActivityAndEdit)
            {
                actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null) { DisplayText = "Create and edit phone activity note", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TrengoAddin") });
            }
            return actions;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both casts must succeed, so a non-call activity or a record that is not an
            // AddressBookRecord is rejected before any action name is checked.
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord record)) throw new NotSupportedException();

            // Every action offered by GetActivityActions has a branch here; any other name falls
            // through to NotSupportedException.
            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivityAsync(record, callActivity, false);
            }
            else if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivityAsync(record, callActivity, true);
            }
            else if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                // Takes the same path as CreatePhoneActivityAndShow: the record is opened in the
                // browser after the note is logged.
                return CreatePhoneActivityAsync(record, callActivity, true);
            }
            else
            {
                throw new NotSupportedException($"Activity action '{addinAction?.Action}' is not supported.");
            }
        }

        internal async Task<AddinRecord> CreatePhoneActivityAsync(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // Parsed as an integer with the invariant culture, so "123" gives contact 123, while
            // an empty or non-numeric id throws before any request is made.
            if (!int.TryParse(record.Id, NumberStyles.Integer, CultureInfo.InvariantCulture, out int contactId))
            {
                throw new ArgumentException("Record id is not an integer");
            }
            // Encoding comes before the line-break replacement so the inserted br tags are not
            // escaped; for example "a<b", a newline and "c" becomes "a&lt;b<br>c". Only exact
            // Environment.NewLine sequences are replaced.
            var note = new StringBuilder(WebUtility.HtmlEncode(call.Description).Replace(Environment.NewLine, "<br>"));

            // The returned note is discarded, and a failing request propagates so the record is
            // not shown.
            await ApiClient.LogNoteAsync(contactId, note.ToString()).ConfigureAwait(false);

            if (showAfterCreate)
            {
                ShowRecord(record);
            }
            return record;
        }
    }
}
