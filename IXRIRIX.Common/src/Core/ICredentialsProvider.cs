/*
 * Provider that asynchronously produces login credentials from given credentials, a partner id and
 * an auto flag.
 */
namespace IXRIRIX.Common.Core;
using System.Threading.Tasks;

public interface ICredentialsProvider : IProvider
{
    Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto);
}
