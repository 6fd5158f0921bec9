namespace ValteRel
{
    // The audio route the engine reports on a device change.
    public enum AUDIO_DEVICE
    {
    }
}
