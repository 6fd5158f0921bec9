/*
 * Builds, sends and reads the 64-byte control reports that every other method here uses to talk to
 * the camera. Also defines the helper types for UVC-style value queries. The public overloads only
 * fill in defaults: an empty payload, reserved byte 0, acknowledgement pair 0/0 and no filter. The
 * generic overloads first wrap their Func so its result is captured. All of them end in a
 * path-based method that opens the device for the call, which then hands the stream to the method
 * that does the framing, checksum, write and read loop. A request and its reads share one
 * three-second budget. A filter may throw HidNeedRetryException to skip a report, while any other
 * filter exception ends the call as an IOException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using UC.Model;

namespace IXRIRIX.Common.Sytazo;

public partial class SytazoCameraHidUtility
{
    /// <summary>
    /// Control report layout: bytes 0-2 are a fixed header, 3 the command, 4 the sub-command, 5 the
    /// payload length and 6 a reserved byte. The payload starts at 7 and the last byte is a
    /// checksum, so the payload limit is 64 - 7 = 57 bytes.
    /// </summary>
    public const int HidCtrlBufferSize = 64;
    public const int HidCtrlDataIndex = 7;
    public const int HidCtrlDataMaxSize = HidCtrlBufferSize - HidCtrlDataIndex;

    /// <summary>
    /// File-channel reports are 512 bytes. Two leading bytes leave 510 for data, and the four-byte
    /// packet index used in downloads leaves 506, which is the chunk size the download planner
    /// uses.
    /// </summary>
    public const int HidFileBufferSize = 512;
    public const int HidFileDataMaxSize = HidFileBufferSize - 2;
    public const int HidFileDataIndexMaxSize = HidFileDataMaxSize - 4;

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData) =>
        await HidControlRequestAsync(
            hidPath, cmd, subCmd, requestData, 0x00, 0x00, 0x00, null);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <returns></returns>
    public static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData,
        byte ack, byte subAck) =>
        await HidControlRequestAsync(
            hidPath, cmd, subCmd, requestData, 0x00, ack, subAck, null);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <returns></returns>
    public static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, byte ack, byte subAck) =>
            await HidControlRequestAsync(
                hidPath, cmd, subCmd, null!, 0x00, ack, subAck, null!);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    public static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter) =>
            await HidControlRequestAsync(
                hidPath, cmd, subCmd, null!, 0x00, ack, subAck, ackFilter);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    public static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData,
        byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter) =>
            await HidControlRequestAsync(
                hidPath, cmd, subCmd, requestData, 0x00, ack, subAck, ackFilter);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    public static async Task<T> HidControlRequestAsync<T>(
        string hidPath,
        byte cmd, byte subCmd, byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter) =>
            await HidControlRequestAsync<T>(
                hidPath, cmd, subCmd, null!, 0x00, ack, subAck, ackFilter);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    public static async Task<T> HidControlRequestAsync<T>(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData,
        byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter) =>
            await HidControlRequestAsync<T>(
                hidPath, cmd, subCmd, requestData, 0x00, ack, subAck, ackFilter);

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="reserved"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="TimeoutException"></exception>
    /// <exception cref="IOException"></exception>
    public static async Task<T> HidControlRequestAsync<T>(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte reserved,
        byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter)
    {
        // value starts as default(T) and changes only when the filter returns. With a zero
        // acknowledgement pair the read step is skipped and default(T) is returned.
        var value = default(T)!;
        // The Func is wrapped in an Action that stores its result in the captured variable. This
        // lets one non-generic read loop drive both kinds of filter.
        await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, reserved, ack, subAck, data => { value = ackFilter(data); });
        return value;
    }

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="reserved"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="TimeoutException"></exception>
    /// <exception cref="IOException"></exception>
    private static async Task HidControlRequestAsync(
        string hidPath,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte reserved,
        byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter)
    {
        // Checked before the device is opened, so an oversized payload fails without touching the
        // hardware. The stream overload repeats the check for callers that pass their own stream.
        if (requestData.Length > HidCtrlDataMaxSize)
            throw new ArgumentOutOfRangeException($"Request data too long: {requestData.Length}, max: {HidCtrlDataMaxSize}");

        // The device is opened per call with read-write sharing, a 64-byte buffer and asynchronous
        // I/O, and is disposed when the request finishes. No handle stays open between calls made
        // through this path.
        using var hidStream = new FileStream(hidPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, HidCtrlBufferSize, FileOptions.Asynchronous);
        await HidControlRequestAsync(hidStream, cmd, subCmd, requestData, reserved, ack, subAck, ackFilter);
    }

    /// <summary>
    /// 向 Hid 设备发送控制请求
    /// </summary>
    /// <param name="hidStream"></param>
    /// <param name="cmd"></param>
    /// <param name="subCmd"></param>
    /// <param name="requestData"></param>
    /// <param name="reserved"></param>
    /// <param name="ack"></param>
    /// <param name="subAck"></param>
    /// <param name="ackFilter"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="TimeoutException"></exception>
    /// <exception cref="IOException"></exception>
    private static async Task HidControlRequestAsync(
        Stream hidStream,
        byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte reserved,
        byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter)
    {
        if (requestData.Length > HidCtrlDataMaxSize)
            throw new ArgumentOutOfRangeException($"Request data too long: {requestData.Length}, max: {HidCtrlDataMaxSize}");

        // The same TraceToken.Newest value goes into the request and response log lines, so they
        // can be matched in the log.
        var trace = TraceToken.Newest;
        var buffer = new byte[HidCtrlBufferSize].AsMemory();
        // Clearing is needed because the checksum loop below adds into the last byte, and unused
        // payload bytes must be zero.
        buffer.Span.Clear();

        buffer.Span[0] = 0xAA;
        buffer.Span[1] = 0xBB;
        buffer.Span[2] = 0xCC;
        buffer.Span[3] = cmd;
        buffer.Span[4] = subCmd;
        buffer.Span[6] = reserved;
        // For an empty payload the length byte stays 0 and nothing is copied. Callers that pass
        // null reach here with an empty memory.
        if (requestData.Length != 0)
        {
            buffer.Span[5] = (byte)requestData.Length;
            requestData.Span.CopyTo(buffer.Span[HidCtrlDataIndex..]);
        }
        //Crc
        for (int i = 0; i < buffer.Length - 1; i++)
            buffer.Span[^1] += buffer.Span[i];
        // By now the last byte holds the low eight bits of the sum of bytes 0 to 62. For a bare
        // request with command 0x20 and sub-command 0x84 that is 0xAA+0xBB+0xCC+0x20+0x84 = 0x2D5,
        // so 0xD5 is sent.
        Logger.Info($"[{trace}]Hid req: {HexUtility.ToHexString(buffer.Span)}");

        // One token covers the write and the whole read loop, so a request and its acknowledgement
        // together have three seconds.
        using var writeCts = new CancellationTokenSource(3000);
        try
        {
            var token = writeCts.Token;
            //Write
            await hidStream.WriteAsync(buffer, token);
            //Read
            if (ack > 0x00 && subAck > 0x00)
            {
                // Reading happens only when both acknowledgement bytes are non-zero, which is how
                // the write-only overloads skip it. ex holds the outcome of the latest attempt and
                // decides what is thrown once the loop ends.
                Exception? ex = null;
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        buffer.Span.Clear();
                        // A cancellation or read error thrown here is caught at the end of the
                        // loop body and remembered in ex. The loop then retries until the token
                        // expires. bytesRead itself is not checked.
                        var bytesRead = await hidStream.ReadAsync(buffer, token);
                        Logger.Info($"[{trace}]Hid res: {HexUtility.ToHexString(buffer.Span)}");
                        // A report whose header or command pair differs, such as an answer to an
                        // earlier request, is skipped and the next report is read.
                        if (buffer.Span[0] != 0xAA || buffer.Span[1] != 0xBB || buffer.Span[2] != 0xCC ||
                            buffer.Span[3] != ack || buffer.Span[4] != subAck)
                        {
                            ex = new IOException($"Hid read header failed, expected: 0xAA 0xBB 0xCC 0x{ack:X2} 0x{subAck:X2}, current: {HexUtility.ToHexString(buffer.Span[..5])}");
                            continue;
                        }
                        // A declared length above 57 ends reading at once with an IOException,
                        // before any slice is taken.
                        if (buffer.Span[5] > HidCtrlDataMaxSize)
                        {
                            ex = new IOException($"Hid read data size too long: {buffer.Span[5]}, max: {HidCtrlDataMaxSize}");
                            break;
                        }
                        if (ackFilter is not null)
                            try
                            {
                                // The filter sees only the declared payload: buffer[5] bytes
                                // starting at offset 7.
                                ackFilter.Invoke(buffer.Slice(HidCtrlDataIndex, buffer.Span[5]));
                            }
                            catch (HidNeedRetryException e)
                            {
                                // HidNeedRetryException keeps the loop reading. This lets a filter
                                // reject a report that matched the header but not the expected
                                // content.
                                ex = e;
                                continue;
                            }
                            catch (Exception e)
                            {
                                // Any other filter exception stops reading. It is rethrown below
                                // as an IOException with the original as its inner exception.
                                ex = e;
                                break;
                            }
                        // Reaching here means the report was accepted, so the remembered error is
                        // cleared.
                        ex = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }
                    // Reached only after a failed read, so the retry does not run synchronously
                    // without giving up the thread.
                    await Task.Yield();
                }
                // If the loop ended with a cancellation in ex, it becomes TimeoutException. If the
                // last error was something else, such as a header mismatch, it is rethrown as
                // IOException even though the deadline ended the loop.
                if (ex is OperationCanceledException)
                    throw new TimeoutException("Hid read timeout");
                if (ex is not null)
                    throw new IOException(ex.Message, ex);
            }
        }
        catch (OperationCanceledException)
        {
            // Reached when WriteAsync is cancelled by the three-second token. Read timeouts were
            // already turned into TimeoutException above, and this catch does not intercept them.
            throw new TimeoutException("Hid write timeout");
        }
    }

    /// <summary>
    /// Uvc 属性值类型
    /// </summary>
    private enum UvcValueType : byte
    {
        /// <summary>
        /// The byte value is sent as the request payload of a value query and must come back as the
        /// first byte of the reply.
        /// </summary>
        CurrentValue = 0x00,
        MinValue = 0x01,
        MaxValue = 0x02,
        Step = 0x03,
        DefaultValue = 0x04
    }

    /// <summary>
    /// Uvc 属性值类型信息
    /// </summary>
    private class UvcValueTypeInfo
    {
        public UvcValueTypeInfo(UvcValueType valueType, string description)
        {
            this.ValueType = valueType;
            this.Description = description;
        }

        public UvcValueType ValueType { get; }
        public string Description { get; }
    }

    /// <summary>
    /// Pairs each caller-facing flag with the byte sent to the device and a text used in error
    /// messages. GetUvcValuesAsync issues one request for each entry whose flag the caller set.
    /// </summary>
    private static readonly Dictionary<UvcValueFlags, UvcValueTypeInfo> UvcValueFlagTypeMapping = new Dictionary<UvcValueFlags, UvcValueTypeInfo>()
    {
            [UvcValueFlags.CurrentValue] = new UvcValueTypeInfo(UvcValueType.CurrentValue, "current value"),
            [UvcValueFlags.MinValue] = new UvcValueTypeInfo(UvcValueType.MinValue, "min value"),
            [UvcValueFlags.MaxValue] = new UvcValueTypeInfo(UvcValueType.MaxValue, "max value"),
            [UvcValueFlags.Step] = new UvcValueTypeInfo(UvcValueType.Step, "step"),
            [UvcValueFlags.DefaultValue] = new UvcValueTypeInfo(UvcValueType.DefaultValue, "default value"),
        };

    /// <summary>
    /// Describes one value query: the request and acknowledgement command pairs, and DataLength,
    /// the minimum reply length. 5 means a type byte plus a 32-bit value; any other length, 3 in
    /// every use here, means a type byte plus a 16-bit value.
    /// </summary>
    private class UvcValueCommand
    {
        public UvcValueCommand(byte mainCmd, byte subCmd, byte ackMainCmd, byte ackSubCmd, int dataLength, string description)
        {
            this.MainCmd = mainCmd;
            this.SubCmd = subCmd;
            this.AckMainCmd = ackMainCmd;
            this.AckSubCmd = ackSubCmd;
            this.DataLength = dataLength;
            this.Description = description;
        }

        public byte MainCmd { get; }
        public byte SubCmd { get; }
        public byte AckMainCmd { get; }
        public byte AckSubCmd { get; }
        public int DataLength { get; }
        public string Description { get; }
    }

    /// <summary>
    /// Thrown only from acknowledgement filters, to make the read loop discard the current report
    /// and keep reading within the same timeout. If the deadline passes right after such a report,
    /// it surfaces wrapped in an IOException.
    /// </summary>
    [Serializable]
    private class HidNeedRetryException : ApplicationException
    {
        public HidNeedRetryException() { }
        public HidNeedRetryException(string message) : base(message) { }
        public HidNeedRetryException(string message, Exception inner) : base(message, inner) { }
    }
}
