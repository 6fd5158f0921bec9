// Stand-in for UCClient's dbFilter: the search criteria (Who, Where, What, Email, Telephone, MaxRows...) of a packet.
namespace UCClient
{
    public class dbFilter
    {
        public dbFilter(dbPacket packet)
        {
            Packet = packet;
        }

        public dbPacket Packet { get; }

        public string this[string name] => (string)Packet.get_Value(name, "");
    }
}
