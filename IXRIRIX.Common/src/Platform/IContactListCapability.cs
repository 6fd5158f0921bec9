using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Platform
{
    // The operating system's address book.
    public interface IContactListCapability : ICapability
    {
        Task<PlatformContact[]> ReadContacts();

        Task CreateContacts(IEnumerable<PlatformContact> contacts);

        Task UpdateContacts(IEnumerable<PlatformContact> contacts);

        Task DeleteContacts(IEnumerable<string> ids);
    }
}
