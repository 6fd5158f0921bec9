using System;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics
{
    public interface IPath : IDisposable
    {
        void AddEllipse(UcRectF rect);
        void AddRectangle(UcRectF rect);
    }
}
