using System;

namespace IXRIRIX.Common.Graphics
{
    public interface IPen : IDisposable
    {
    }
}
