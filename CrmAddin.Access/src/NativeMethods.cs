/*
 * P/Invoke declarations for two ole32 functions: one creates a COM bind context, the other uses it
 * to parse a display name into a moniker and, with PreserveSig false, raises a failing HRESULT as
 * an exception.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace CrmAddin.Access
{
    static class NativeMethods
    {
        [DllImport("ole32.dll")]
        internal static extern void CreateBindCtx(int reserved, out IBindCtx ppbc);

        [DllImport("ole32.dll", PreserveSig = false)]
        internal static extern void MkParseDisplayName(IBindCtx pbc, [MarshalAs(UnmanagedType.LPWStr)] string szUserName, out uint pchEaten, out IMoniker ppmk);

    }
}
