namespace IXRIRIX.AddinHost
{
    // What a sound is played for; it picks the output device from the audio preferences.
    public enum AudioDeviceType
    {
        Telephony
    }
}
