/*
 * Declares the addin's capabilities and its record-level actions. GetActions offers a show action
 * plus the activity actions for address-book records. DoAction handles only the show action, which
 * builds the contact page URL from the record id and opens it in the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Trengo
{
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParametersAttribute(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParametersAttribute(CanAddContact = true, CanEditContact = false)]
    public sealed partial class TrengoAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ISearchFeature, ICursorFeature, IModifyFeature
    {
        private const string AddinDescription = "Trengo";

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // A null record, or one that is not an AddressBookRecord, gets an empty array.
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (ContactsEntityType.Instance.SupportsShowRecord)
                    {
                        // The action carries the pop URL, which is null when the record has no id.
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + abr.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("TrengoContact") });
                    }
                    actions.AddRange(GetActivityActions(record));
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // The comparison is ordinal, so the name must match nameof(ShowRecord) exactly;
            // activity actions go through DoActivityAction instead.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                ShowRecord(addinAction.Record);
                return Task.CompletedTask;
            }
            else
            {
                throw new NotSupportedException($"Action '{addinAction?.Action}' is not supported");
            }
        }

        /// <summary>
        /// Open the contact page of this person in the browser
        /// </summary>
        /// <param name="addinRecord">AddressBookRecord of the person</param>
        public static void ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            // For a record with an empty id the URL is null, and that null is passed on to the
            // platform.
            string popUrl = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(popUrl);
        }

        private static string GetPopUrl(AddinRecord addinRecord)
        {
            if (!string.IsNullOrEmpty(addinRecord?.Id))
            {
                // The id is inserted into the path as given, without escaping.
                return $"https://app.trengo.com/contacts/{addinRecord.Id}";
            }
            else
            {
                return null;
            }
        }
    }
}
