namespace Device.Graph.Client
{
    public class ChatInfoDto
    {
        public string ThreadId { get; set; }
    }
}
