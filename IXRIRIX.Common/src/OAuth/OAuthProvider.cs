namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// The application-wide OAuth implementation; each program installs its own (with its sign-in
    /// window) at start-up.
    /// </summary>
    public static class OAuthProvider
    {
        public static DefaultOAuthProvider Default { get; private set; } = new DefaultOAuthProvider();

        public static void Initialize(DefaultOAuthProvider provider)
        {
            Default = provider;
        }
    }
}
