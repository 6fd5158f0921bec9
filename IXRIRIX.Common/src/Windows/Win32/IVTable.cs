/*
 * Makes each implementing type supply a static pointer to an IUnknown vtable.
 */
namespace Windows.Win32;

internal interface IVTable
{
    static abstract unsafe Windows.Win32.System.Com.IUnknown.Vtbl* VTable { get; }
}
