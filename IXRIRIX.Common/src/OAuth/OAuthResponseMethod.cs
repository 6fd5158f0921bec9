namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// How the authorization response reaches the client: in the redirect URI's query, seen by a
    /// sign-in window (Query); or sent to a loopback listener at the redirect URI, either in the
    /// query (LocalServer) or as a posted form (FormPost, response_mode=form_post).
    /// </summary>
    public enum OAuthResponseMethod
    {
        Query,
        LocalServer,
        FormPost
    }
}
