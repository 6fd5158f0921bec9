using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Domain.Tests;
using Tapi;
using UcTapiDriver;
using Xunit;

namespace DevicesBatch03.Tests
{
    // UcTapiDriver, the TAPI service provider, driven as Windows' telephony service drives it (stubs/Tapi holds the
    // TAPI structures and callbacks): it describes its line and hands a dialled number on to the program's UI DLL.
    public class TapiTests
    {
        private static readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        // Kept alive while the provider holds them.
        private static readonly AsyncCompletion_Delegate Completion = (id, result) => Events.Enqueue($"done {id} {result}");
        private static readonly LineEvent_Delegate LineEvent = OnLineEvent;

        private static void OnLineEvent(nint htLine, nint htCall, uint msg, nint p1, nint p2, nint p3)
        {
            // 503: the provider's message to its UI DLL, read while the provider still holds it.
            Events.Enqueue(msg == 503 ? "ui " + Marshal.PtrToStructure<TUISPICREATEDIALOGINSTANCEPARAMS>(p1).lpParams : $"call {htCall} {(LINECALLSTATE)(uint)p1}");
        }

        private static unsafe int DevCaps(int totalSize, out LINEDEVCAPS caps)
        {
            var buffer = Marshal.AllocHGlobal(Marshal.SizeOf<LINEDEVCAPS>());
            try
            {
                Marshal.StructureToPtr(new LINEDEVCAPS { dwTotalSize = totalSize, Reserved = new byte[172], Data = new byte[256] }, buffer, false);
                var rc = TspDriver.TSPI_lineGetDevCaps(0, 0x20001, 0, (void*)buffer);
                caps = Marshal.PtrToStructure<LINEDEVCAPS>(buffer);
                return rc;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public unsafe void DescribesItsLineAndHandsADialledNumberToTheProgram()
        {
            Assert.Equal(0, TspDriver.TSPI_providerInit(0x20001, 1, 0, 0, 1, 0, Completion, null));
            Assert.Equal(0, DevCaps(Marshal.SizeOf<LINEDEVCAPS>(), out var caps));
            Assert.Equal(LINEFEATURE.MAKECALL, caps.dwLineFeatures);
            Assert.Equal("Integrator Tapi Driver", Encoding.Unicode.GetString(caps.Data, caps.dwLineNameOffset - 252, caps.dwLineNameSize));

            int hdLine;
            Assert.Equal(0, TspDriver.TSPI_lineOpen(0, 7, &hdLine, 0x20001, LineEvent));
            uint hdCall;
            Assert.Equal(0, TspDriver.TSPI_lineMakeCall(5, (uint*)hdLine, (uint*)42, &hdCall, "T+44 20 7100 2101", 0, null));
            Assert.Contains("ui Dial:+442071002101", Events);
            Assert.Contains("done 5 0", Events);
            App.Until(() => Events.Contains("call 42 IDLE"));
            Assert.Equal(new[] { "DIALTONE", "RINGBACK", "CONNECTED", "IDLE" }, Events.Where(e => e.StartsWith("call 42 ")).Select(e => e.Substring(8)).ToArray());
        }

        [Fact]
        public void TooSmallABufferIsRefused()
        {
            Assert.Equal((int)LINEERR.STRUCTURETOOSMALL, DevCaps(100, out _));
        }
    }
}
