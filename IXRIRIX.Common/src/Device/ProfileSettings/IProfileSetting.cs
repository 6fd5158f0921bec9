namespace IXRIRIX.Common.Device.ProfileSettings
{
    // Marker for the settings classes a profile-settings feature fetches and updates.
    public interface IProfileSetting
    {
    }
}
