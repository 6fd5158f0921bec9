using System;

namespace IXRIRIX.Common.Graphics
{
    public interface IBrush : IDisposable
    {
    }
}
