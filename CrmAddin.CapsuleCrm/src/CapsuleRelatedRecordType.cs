/*
 * Describes one kind of Capsule data related to a party, named by Id (such as "entries"), and
 * lists it. Each instance holds JSON selectors for title, description, date and icon, which Fields
 * hands to the base mapping. An id format rewrites each record's id to combine the party id with
 * the item id. ListAsync requests the first page, then keeps following next pages until count
 * records are gathered or no response remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.CapsuleCrm.Api
{
    internal class CapsuleRelatedRecordType : CrmRelatedRecordType
    {
        private readonly string _titleSelector;
        private readonly string _descriptionSelector;
        private readonly string _dateSelector;
        private readonly string _iconSelector;
        private readonly int _maxPerPage;
        private readonly CapsuleCrmAddin _capsule;
        private readonly string _idFormat;

        public override bool SupportsEdit { get; }

        /// <summary>
        /// Selectors default to "name", "description" and "updatedAt". Without an icon field, the
        /// type's Name serves as the icon selector.
        /// </summary>
        internal CapsuleRelatedRecordType(CapsuleCrmAddin addin, string id, string name, RelatedDataKind relationKind, string idFormat,
            string titleField = "name", string descField = "description", string dateField = "updatedAt", string iconField = null, int maxPerPage = 100, bool canPopInEditMode = true)
            : base(addin, id, name, relationKind)
        {
            _capsule = addin;
            _idFormat = idFormat;
            _titleSelector = titleField;
            _descriptionSelector = descField;
            _dateSelector = dateField;
            _maxPerPage = maxPerPage;
            _iconSelector = iconField ?? Name;
            SupportsEdit = canPopInEditMode;
        }

        /// <summary>
        /// A new array is built on each access from the selectors set in the constructor.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields =>
            new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", _titleSelector),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", _descriptionSelector),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Date, "Date", _dateSelector),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", _iconSelector)
            };

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // If the selector finds nothing, the selector text itself becomes the image key,
                // so with the default icon selector a record lacking that property uses Name.
                var iconProperty = (string) json.SelectToken(descriptor.Property) ?? descriptor.Property;
                return CapsuleCrmAddin.GetImage(iconProperty);
            }

            // For the "entries" type, a missing title falls back to the activity type's name.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title && Id == "entries") // it's a history nav
            {
                return (string) json.SelectToken(descriptor.Property) ?? (string) json.SelectToken("activityType.name");
            }

            return base.GetFieldValue(descriptor, json);
        }


        internal async Task<IEnumerable<RelatedDataRecord>> ListAsync(string partyId, int count)
        {
            var records = new List<RelatedDataRecord>();
            // The first request asks for page 1 with at most _maxPerPage items, e.g. count 250
            // with the default of 100 requests 100.
            var response = await _capsule.Client.GetRelatedListAsync(Id, partyId, Math.Min(count, _maxPerPage), 1).ConfigureAwait(false);
            while (response != null)
            {
                var batch = response[Id];
                // A response lacking the Id property yields an empty batch instead of an error.
                foreach (var json in batch ?? Enumerable.Empty<JObject>())
                {
                    records.Add(GetRdrFromJsonWithPartyId(json, partyId));
                    // Stops partway through a page once count is reached, so the result never
                    // exceeds count.
                    if (records.Count >= count) return records;
                }
                
                // The loop ends when GetNextAsync returns null.
                response = await _capsule.Client.GetNextAsync(response, 60000);
            }

            return records;
        }

        internal RelatedDataRecord GetRdrFromJsonWithPartyId(JObject json, string partyId)
        {
            // Rewrites the id in place on the caller's JObject, e.g. format "{0}:{1}" with party
            // 12 and item 7 gives "12:7", so the item's own id is lost.
            json["id"] = string.Format(_idFormat, partyId, (string) json["id"]);
            return GetRelatedDataRecordFromJson(json);
        }
    }
}
