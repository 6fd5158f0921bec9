/*
 * Creates contacts from address-book records: only records with an empty Id are accepted, and
 * modifying or deleting throws NotSupportedException. Save converts the record to a ContactEntity,
 * posts it, and returns a record built from the server's response, which carries the new id.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Trengo
{
    public sealed partial class TrengoAddin : CrmAddinBase, IModifyFeature
    {
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // typeId is not used, so every empty record is a contact.
            CrmEntity entity = ContactsEntityType.Instance.CreateEmptyEntity();
            return ContactsEntityType.Instance.CreateAbrFromEntity(this, entity);
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                // A record that already has an id exists remotely, and editing is not offered.
                throw new NotSupportedException(); // Modify not supported
            }
            var newContact = ContactsEntityType.Instance.CreateEntityFromAbr(addressBookRecord) as ContactEntity;
            newContact = await ApiClient.CreateContactAsync(newContact).ConfigureAwait(false);
            return GetAbrFromCrmEntity(newContact);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }
    }
}
