namespace ValteRel
{
    // Callbacks from a SIP engine instance to its client.
    public interface IValteRelEvents
    {
    }
}
