namespace ValteRel
{
    // Holds the platform's SIP engine factory, set once at start-up (Windows or Mac).
    public static class ValteRelLibFactory
    {
        public static IValteRelLibFactory Default { get; private set; }

        public static void Initialize(IValteRelLibFactory factory)
        {
            Default = factory;
        }
    }
}
