using System;

namespace IXRIRIX.Common.Networking
{
    public interface ISocketIoFactory
    {
        ISocketIoClient CreateClient(Uri uri, SocketIoParams options);
    }
}
