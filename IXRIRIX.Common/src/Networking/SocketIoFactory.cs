/*
 * Holds a settable global ISocketIoFactory, which stays null until assigned.
 */
namespace IXRIRIX.Common.Networking
{
    public static class SocketIoFactory
    {
        public static ISocketIoFactory Default { get; set; } = null;
    }
}
