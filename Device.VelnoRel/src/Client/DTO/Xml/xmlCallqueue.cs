namespace Device.VelnoRel.Client.DTO.Xml
{
    // Call queue record in the ns-api XML format.
    public class xmlCallqueue
    {
        public string queue_name { get; set; }

        public string description { get; set; }
    }
}
