namespace IXRIRIX.Domain
{
    public static class UcSessionExtensions
    {
        public static SessionMethodChain ConstructSessionMethodChain(this UcSession session) => new SessionMethodChain(session);
    }
}
