namespace Device.Graph.Client
{
    // One message of the call events websocket, e.g. {"eventName":"CallUpdated","call":{...}}.
    public class EventDto
    {
        public string EventName { get; set; }
        public CallDto Call { get; set; }
    }
}
