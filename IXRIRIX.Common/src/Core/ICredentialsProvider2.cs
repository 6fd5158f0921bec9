/*
 * Provider that asynchronously produces login credentials from a single
 * CredentialsProvider2Options object.
 */
namespace IXRIRIX.Common.Core;
using System.Threading.Tasks;

public interface ICredentialsProvider2 : IProvider
{
    Task<LoginCredentials> ProvideCredentials(CredentialsProvider2Options options);
}
