using System;

namespace IXRIRIX.Domain.Managers
{
    public interface IExtensibilityManager : IDisposable
    {
    }
}
