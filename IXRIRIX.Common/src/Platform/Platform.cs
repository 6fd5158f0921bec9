namespace IXRIRIX.Common.Platform
{
    // Process-wide holder of the host platform; Current stays null until Initialize runs.
    public static class Platform
    {
        public static IPlatform Current { get; private set; }

        public static void Initialize(IPlatform platform)
        {
            Current = platform;
        }
    }
}
