/*
 * Makes each implementing type supply a static, read-only reference to a Guid.
 */
namespace Windows.Win32;

internal interface IComIID
{
    internal static abstract ref readonly global::System.Guid Guid { get; }
}
