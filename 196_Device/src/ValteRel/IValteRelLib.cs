namespace ValteRel
{
    // One SIP engine instance (the SIP device's client drives it).
    public interface IValteRelLib
    {
    }
}
