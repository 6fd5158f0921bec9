// Stand-in for hid.dll's report coding (HidP_GetUsages, HidP_SetUsages): a stand-in device's report holds its report id,
// then one byte per usage that is on.
using System;

namespace IXRIRIX.Addins.Windows.Hid
{
    public static class NativeMethods
    {
        public const int HIDP_STATUS_SUCCESS = 0x00110000;

        public enum HIDP_REPORT_TYPE
        {
            HidP_Input,
            HidP_Output,
            HidP_Feature
        }

        public static int HidP_GetUsages(HIDP_REPORT_TYPE reportType, ushort usagePage, ushort linkCollection, ushort[] usageList, ref int usageLength,
            IntPtr preparsedData, byte[] report, int reportLength)
        {
            var n = 0;
            for (var i = 1; i < Math.Min(reportLength, report.Length) && n < usageList.Length; i++)
                if (report[i] != 0)
                    usageList[n++] = report[i];
            usageLength = n;
            return HIDP_STATUS_SUCCESS;
        }

        public static int HidP_SetUsages(HIDP_REPORT_TYPE reportType, ushort usagePage, ushort linkCollection, ushort[] usageList, ref int usageLength,
            IntPtr preparsedData, byte[] report, int reportLength)
        {
            for (var i = 0; i < usageLength && i + 1 < reportLength; i++)
                report[i + 1] = (byte)usageList[i];
            return HIDP_STATUS_SUCCESS;
        }
    }
}
