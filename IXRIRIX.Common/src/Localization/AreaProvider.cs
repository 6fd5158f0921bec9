namespace IXRIRIX.Common.Localization
{
    public static class AreaProvider
    {
        public static BaseAreaProvider Default { get; private set; } = new NullAreaProvider();

        public static void Initialize(BaseAreaProvider provider)
        {
            Default = provider;
        }
    }
}
