// Stand-in for a USB HID device opened through setupapi/hid.dll (enumeration, capabilities, reads and writes): no USB; a
// telephony headset is present while Plugged, Press sends its input report with the telephony usages pressed
// (e.g. 0x20 hook switch, 0x2F mute), and every output report written to it is kept in Told, e.g. "Report 2: 2A 17".
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace IXRIRIX.Addins.Windows.Hid
{
    public class HIDDevice
    {
        private const string HeadsetPath = @"\\?\hid#vid_0b0e&pid_0412&mi_03#headset";
        public static bool Plugged;
        public static readonly ConcurrentQueue<string> Told = new ConcurrentQueue<string>();
        private static HIDDevice _open;

        public delegate void dataReceivedEvent(byte[] message);

        public delegate void connectionStateChangedEvent(bool isConnected);

        public event dataReceivedEvent DataReceived;

        public event connectionStateChangedEvent ConnectionStateChanged;

        public class interfaceDetails
        {
            public string manufacturer;
            public string product;
            public string serialNumber;
            public ushort VID;
            public ushort PID;
            public string devicePath;
            public int IN_reportByteLength;
            public int OUT_reportByteLength;
            public ushort UsagePage;
        }

        public struct ButtonCapsNotRange
        {
            public ushort Usage;
        }

        public class ButtonCaps
        {
            public ushort UsagePage;
            public byte ReportID;
            public bool IsAbsolute;
            public ButtonCapsNotRange NotRange;
        }

        public interfaceDetails productInfo;
        public ButtonCaps[] InputButtonCaps = new ButtonCaps[0];
        public ButtonCaps[] OutputButtonCaps = new ButtonCaps[0];
        public IntPtr PreParsedData = IntPtr.Zero;
        public bool DeviceConnected;

        public HIDDevice(string devicePath)
        {
            productInfo = EnumerateConnectedDevices().FirstOrDefault(d => d.devicePath == devicePath) ?? throw new IOException("Device not found: " + devicePath);
            DeviceConnected = true;
            _open = this;
        }

        public static interfaceDetails[] EnumerateConnectedDevices() => Plugged
            ? new[] { new interfaceDetails { manufacturer = "GN Audio", product = "USB headset", serialNumber = "0001", VID = 0x0B0E, PID = 0x0412, devicePath = HeadsetPath, IN_reportByteLength = 4, OUT_reportByteLength = 4, UsagePage = HidConstants.HIDUsagePage.Telephony } }
            : new interfaceDetails[0];

        // The headset's buttons (hook switch absolute, mute and redial as toggles) and its indicators (line and off hook, ring, mute).
        public void InitDevice()
        {
            InputButtonCaps = new[] { Caps(HidConstants.HIDUsagePage.Telephony, 1, 0x20, true), Caps(HidConstants.HIDUsagePage.Telephony, 1, 0x2F, false), Caps(HidConstants.HIDUsagePage.Telephony, 1, 0x24, false) };
            OutputButtonCaps = new[] { Caps(HidConstants.HIDUsagePage.Led, 2, 0x2A, true), Caps(HidConstants.HIDUsagePage.Led, 2, 0x17, true), Caps(HidConstants.HIDUsagePage.Led, 3, 0x18, true), Caps(HidConstants.HIDUsagePage.Led, 4, 0x09, true) };
        }

        private static ButtonCaps Caps(ushort page, byte reportId, ushort usage, bool absolute) =>
            new ButtonCaps { UsagePage = page, ReportID = reportId, IsAbsolute = absolute, NotRange = new ButtonCapsNotRange { Usage = usage } };

        public void write(byte[] data) => Told.Enqueue($"Report {data[0]}: " + string.Join(" ", data.Skip(1).Where(b => b != 0).Select(b => b.ToString("X2"))));

        public void close()
        {
            var was = DeviceConnected;
            DeviceConnected = false;
            if (_open == this)
                _open = null;
            if (was)
                ConnectionStateChanged?.Invoke(false);
        }

        // The user presses the headset's buttons: the opened device reads one input report.
        public static void Press(params byte[] usages)
        {
            var report = new byte[4];
            report[0] = 1;
            Array.Copy(usages, 0, report, 1, Math.Min(usages.Length, 3));
            _open?.DataReceived?.Invoke(report);
        }
    }
}
