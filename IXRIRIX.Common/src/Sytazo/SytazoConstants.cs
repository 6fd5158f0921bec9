/*
 * Shared USB vendor id and two HID usage pages in the vendor-defined range.
 */
namespace IXRIRIX.Common.Sytazo;

public static class SytazoConstants
{
    public const ushort SytazoVendorId = 0x1FF7;
    public const ushort UvcCtrlUsagePage = 0xFF00;
    public const ushort UvcFileUsagePage = 0xFF01;
}
