/*
 * Provider that asynchronously fetches OsabDefinition arrays for given credentials and a partner
 * id.
 */
namespace IXRIRIX.Common.Core;
using System.Threading.Tasks;

public interface IOsabProvider : IProvider
{
    Task<OsabDefinition[]> GetOsabDefinitions(LoginCredentials creds, string partnerId);
}
