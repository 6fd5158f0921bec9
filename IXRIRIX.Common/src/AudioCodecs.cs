namespace IXRIRIX.Common
{
    public enum AudioCodecs
    {
        PCMU,
        PCMA,
        G722,
        G729,
        GSM,
        Opus
    }
}
