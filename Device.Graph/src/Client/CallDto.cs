namespace Device.Graph.Client
{
    // A Teams call as the bot reports it: the Graph call resource, the bot's view of the user and the participants.
    public class CallDto
    {
        public string Id { get; set; }
        public CallResourceDto Resource { get; set; }
        public BotDataDto BotData { get; set; }
        public IdentityDto[] Participants { get; set; }
    }
}
