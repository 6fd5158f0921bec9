/*
 * Serves fixed sample data as both profile and license provider: every call returns the same user
 * profile, no device profiles and three licenses, whatever credentials are given.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Sample
{
  public class SampleProvider : IProfileProvider, ILicenseProvider
  {
    public const string ProviderId = "SampleProvider";

    public string Id { get; } = ProviderId;

    public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
    {
      return Task.FromResult(new UserProfile()
      {
        Department = "IT",
        UserId = "sample_user"
      });
    }

    public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
    {
      return Task.FromResult(new DeviceProfile[] { });
    }

    public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
    {
      // The exception is thrown synchronously rather than returned as a faulted task.
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// The providerId argument is ignored.
    /// </summary>
    public Task<License[]> GetLicences(LoginCredentials credentials, string providerId)
    {
      return Task.FromResult(new[]
      {
        new License("SampleProvider_L1", "SampleProvider_L1", 1, null),
        new License("SampleProvider_L2", "SampleProvider_L2", 1, null),
        new License("SampleProvider_L3", "SampleProvider_L3", 1, null)
      });
    }
  }
}
