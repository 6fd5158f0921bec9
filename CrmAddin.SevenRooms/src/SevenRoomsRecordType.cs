/*
 * Shared base for SevenRooms record types. It passes fixed flags to the CRM base constructor,
 * declares extra descriptors for subclasses, and turns picture values into photo downloads.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SevenRooms.Api
{
    internal abstract class SevenRoomsRecordType : CrmRecordType
    {
        /// <summary>
        /// A renamed copy of the Phone descriptor, used by the client property maps.
        /// </summary>
        public static AddressBookFieldDescriptor PhoneAlt = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone Alt");
        public static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Street 2");

        public SevenRoomsRecordType(ICrmAddin addin, string id, string name, bool canCreate, RelatedDataRecordType[] relatedDataRecordTypes) : base(addin, id, name, canCreate, false, relatedDataRecordTypes, false)
        { }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            var addin = (SevenRoomsAddin) Addin;
            // A non-null picture value is appended to PopUrl after "/.h/download/". The field then
            // holds the pending download task rather than image data. A null picture falls through
            // to the base handling.
            if (descriptor == AddressBookFieldDescriptor.Picture && value != null)
            {
                var photoUrl = $"{addin.Settings.PopUrl}/.h/download/{value}";
                return new AddressBookField(descriptor, addin.Client.DownloadPhotoAsync(photoUrl));
            }
            return base.GetAddressBookField(descriptor, value);
        }
    }
}
