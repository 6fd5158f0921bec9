// Stand-in for the HID usage tables' constants that IXRIRIX.Addins.Windows's headset add-in reads.
namespace IXRIRIX.Addins.Windows.Hid
{
    public static class HidConstants
    {
        public static class HIDUsagePage
        {
            public const ushort Led = 0x08;
            public const ushort Telephony = 0x0B;
        }
    }
}
