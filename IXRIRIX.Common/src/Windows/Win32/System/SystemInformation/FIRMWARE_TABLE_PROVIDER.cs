/*
 * Provider identifiers passed as a uint to the firmware table query functions. Each member is a
 * distinct 32-bit code.
 */
using System.Runtime.CompilerServices;

namespace Windows.Win32.System.SystemInformation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.264+4d6898735f.RR")]
internal enum FIRMWARE_TABLE_PROVIDER : uint
{
    ACPI = 0x41435049,
    FIRM = 0x4649524D,
    RSMB = 0x52534D42,
}
