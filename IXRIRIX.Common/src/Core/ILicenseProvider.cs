/*
 * Provider that asynchronously fetches an array of licenses for given credentials and a partner
 * id.
 */
namespace IXRIRIX.Common.Core;
using System.Threading.Tasks;

public interface ILicenseProvider : IProvider
{
    Task<License[]> GetLicences(LoginCredentials credentials, string partnerId);
}
