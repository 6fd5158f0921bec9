// Stand-in for ConnectSDK.AddressBook.AddressBookClient (vendor ConnectSDK): the signed-in user and the company directory.
using System.Net.Http;
using System.Threading.Tasks;
using ConnectSDK.AddressBook.Models.V3;
using ConnectSDK.Common;

namespace ConnectSDK.AddressBook
{
    public class AddressBookClient
    {
        private readonly ApiConnection _connection;

        internal AddressBookClient(ApiConnection connection)
        {
            _connection = connection;
        }

        public Task<Contact> GetUserDetails() => _connection.Send<Contact>(HttpMethod.Get, "/addressbook/v3/me");

        public Task<ContactsResponse> GetContacts() => _connection.Send<ContactsResponse>(HttpMethod.Get, "/addressbook/v3/contacts");
    }
}
