/*
 * Exposes one async operation that forces a contact sync.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Domain.Managers
{
    public interface IPlatformManager
    {
        Task ForceSyncContacts();
    }
}
