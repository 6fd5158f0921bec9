namespace Device.Graph.Client
{
    // The bot's view of the call: the user's part in it (ParticipationMethod: Callee, DialOut, DialIn...) and the other
    // side ("4:<tel>" for a phone, "8:orgid:<user id>" for a user).
    public class BotDataDto
    {
        public UserDto User { get; set; }
        public UserDto OtherSideUser { get; set; }
    }
}
