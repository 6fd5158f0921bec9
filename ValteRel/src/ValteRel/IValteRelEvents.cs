namespace ValteRel
{
    // Callbacks from a SIP engine instance to its client.
    public interface IValteRelEvents
    {
        void onRegisterSuccess(string statusText, int statusCode, string sipMessage);
        void onRegisterFailure(string statusText, int statusCode, string sipMessage);
        void onInviteIncoming(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage);
        void onInviteTrying(long sessionId);
        void onInviteRinging(long sessionId, string statusText, int statusCode, string sipMessage);
        void onInviteAnswered(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage);
        void onInviteConnected(long sessionId);
        void onInviteClosed(long sessionId, string sipMessage);
    }
}
