namespace IXRIRIX.Common
{
    // Call-centre agent states; NotReady and SignedOut are the names some callers give Unavailable and SigningOut.
    public enum AgentState
    {
        Unknown,
        None,
        Available,
        Unavailable,
        SigningIn,
        SigningOut,
        Inactive,
        NotReady = Unavailable,
        SignedOut = SigningOut
    }
}
