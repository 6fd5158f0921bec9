namespace IXRIRIX.Common.Platform
{
    public interface IAudioDevice
    {
        string Id { get; }

        // Stable id of the hardware, kept in the audio preferences.
        string EquipmentId { get; }

        string Name { get; }

        AudioDeviceKind Kind { get; }

        bool IsDefault { get; }

        bool IsActive { get; }

        bool IsMuted { get; set; }

        ISound LoadSound(RawSound sound);
    }
}
