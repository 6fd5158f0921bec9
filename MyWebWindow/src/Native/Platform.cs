/*
 * Holds the process-wide IPlatform; Current is null until Initialize runs.
 */
namespace MyWebWindow.Native
{
    public static class Platform
    {
        public static IPlatform Current { get; private set; }

        public static void Initialize(IPlatform p)
        {
            Current = p;
        }
    }
}
