/*
 * Builds a fixed 64-byte control frame and writes it to a HID device path, then optionally reads
 * frames back until one carries the expected ack pair. The frame holds three marker bytes,
 * command, sub-command, data length, a reserved byte, up to 56 data bytes and an additive
 * checksum. Every public overload fills in defaults and passes to the private path-based method.
 * That method opens the device stream and hands it to the stream-based method, which does the
 * framing, logging and reply loop. The typed overloads wrap the caller's filter in a closure that
 * captures its return value, and the write and all reads share one 3-second time limit.
 */
using System.Buffers;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Sytazo;

public class SytazoConsoleHidUtility
{
    /// <summary>
    /// Size of every frame, both sent and read; the last index, 63, holds the checksum.
    /// </summary>
    public const int HidCtrlBufferSize = 64;
    /// <summary>
    /// Index of the data-length byte, used in both request and reply frames.
    /// </summary>
    public const int HidResHeaderIndex = 5;
    public const int HidCtrlDataIndex = 7;
    /// <summary>
    /// Seven header bytes plus 56 data bytes fill indices 0 to 62, leaving index 63 free for the
    /// checksum.
    /// </summary>
    public const int HidCtrlDataMaxSize = 56;

    public static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd,  ReadOnlyMemory<byte> requestData, bool getResponse)
    {
        // Passes ack and subAck as 0, so the core method only writes and never reads a reply,
        // whatever getResponse is.
        await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, 0, 0, 0, null, getResponse);
    }

    public static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd,  ReadOnlyMemory<byte> requestData, byte ack, byte subAck, bool getResponse)
    {
        await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, 0, ack, subAck, null, getResponse);
    }

    public static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd, byte ack, byte subAck, bool getResponse)
    {
        // A null request converts to an empty memory, so the length byte stays 0 and no data is
        // copied into the frame.
        await HidControlRequestAsync(hidPath, cmd, subCmd, null, 0, ack, subAck, null, getResponse);
    }

    public static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd, byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter, bool getResponse)
    {
        await HidControlRequestAsync(hidPath, cmd, subCmd, null, 0, ack, subAck, ackFilter, getResponse);
    }

    public static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte ack, byte subAck, Action<ReadOnlyMemory<byte>> ackFilter, bool getResponse)
    {
        await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, 0, ack, subAck, ackFilter, getResponse);
    }

    public static async Task<T> HidControlRequestAsync<T>(string hidPath, byte cmd, byte subCmd,  byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter, bool getResponse)
    {
        return await HidControlRequestAsync(hidPath, cmd, subCmd, null, 0, ack, subAck, ackFilter, getResponse);
    }

    public static async Task<T> HidControlRequestAsync<T>(string hidPath, byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter, bool getResponse)
    {
        return await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, 0, ack, subAck, ackFilter, getResponse);
    }

    /// <summary>
    /// Returns default when ack or subAck is 0, because then no reply is read and the filter never
    /// runs; a filter call that throws leaves value unassigned.
    /// </summary>
    public static async Task<T> HidControlRequestAsync<T>(string hidPath, byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte reserved, byte ack, byte subAck, Func<ReadOnlyMemory<byte>, T> ackFilter, bool getResponse)
    {
        T? value = default;
        await HidControlRequestAsync(hidPath, cmd, subCmd, requestData, reserved, ack, subAck, data =>
        {
            value = ackFilter(data);
        }, getResponse);
        return value!;
    }

    private static async Task HidControlRequestAsync(string hidPath, byte cmd, byte subCmd, ReadOnlyMemory<byte> requestData, byte reserved, byte ack, byte subAck, Action<ReadOnlyMemory<byte>>? ackFilter, bool getResponse)
    {
        // Checked here as well, before the device is opened, so an oversized request fails without
        // touching the device.
        if (requestData.Length > HidCtrlDataMaxSize)
            throw new ArgumentOutOfRangeException($"Request data too long: {requestData.Length}, max: {HidCtrlDataMaxSize}");

        using Stream hidStream = new FileStream(hidPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, HidCtrlBufferSize, FileOptions.Asynchronous);
        // The stream is disposed when this awaited call finishes, including when it ends in a
        // timeout or an error.
        await HidControlRequestAsync(hidStream, cmd, subCmd, requestData, reserved, ack, subAck, ackFilter, getResponse);
    }

    /// <summary>
    /// An ack filter throws this to reject a reply frame and keep reading, instead of failing the
    /// whole request.
    /// </summary>
    [Serializable]
    private class HidNeedRetryException : ApplicationException
    {
        public HidNeedRetryException()
        {
        }

        public HidNeedRetryException(string message) : base(message)
        {
        }

        public HidNeedRetryException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    private static async Task HidControlRequestAsync(Stream hidStream, byte cmd, byte subCmd,
        ReadOnlyMemory<byte> requestData, byte reserved,
        byte ack, byte subAck, Action<ReadOnlyMemory<byte>>? ackFilter, bool getResponse)
    {
        if (requestData.Length > HidCtrlDataMaxSize)
            throw new ArgumentOutOfRangeException($"Request data too long: {requestData.Length}, max: {HidCtrlDataMaxSize}");

        var trace = TraceToken.Newest;
        // The same buffer is reused for every reply read below, so the request bytes are
        // overwritten once reading starts.
        var buffer = new byte[HidCtrlBufferSize].AsMemory();
        buffer.Span.Clear();
        // 封装数据
        buffer.Span[0] = 0xAA;
        buffer.Span[1] = 0xBB;
        buffer.Span[2] = 0xCC;
        buffer.Span[3] = cmd;
        buffer.Span[4] = subCmd;
        // Index 5, the length byte, is set only when there is data; with no data it stays 0.
        buffer.Span[6] = reserved;
        if (requestData.Length > 0)
        {
            buffer.Span[HidResHeaderIndex] = (byte)requestData.Length;
            // Data starts at index 7; at most 56 bytes fit, ending at index 62.
            requestData.Span.CopyTo(buffer.Span.Slice(HidCtrlDataIndex));
        }
        // Sums bytes 0 to 62 into index 63, wrapping modulo 256, and starts from 0 because the
        // buffer was cleared. For example, the three markers alone add 0xAA+0xBB+0xCC = 561, which
        // leaves 0x31. It must run after every other byte is set.
        for (var i = 0; i < buffer.Length - 1; i++) buffer.Span[^1] += buffer.Span[i];
        Logger.Info($"[{trace}]Hid req: {HexUtility.ToHexString(buffer.Span)}");

        // One 3000 ms budget covers the write and every read together, not each read separately.
        using var cts = new CancellationTokenSource(3000);
        var token = cts.Token;
        try
        {
            await hidStream.WriteAsync(buffer, token);
            // A reply is read only when both ack bytes are nonzero; otherwise the method returns
            // as soon as the write completes.
            if (ack > 0 && subAck > 0)
            {
                Exception? exception = null;
                // Keeps reading until a frame is accepted, a fatal error breaks out, or the time
                // limit cancels the token.
                while (token.IsCancellationRequested is false)
                {
                    try
                    {
                        // Cleared before each read so bytes from an earlier, longer frame cannot
                        // linger in the buffer.
                        buffer.Span.Clear();
                        await hidStream.ReadAsync(buffer, token);
                        Logger.Info($"[{trace}]Hid res: {HexUtility.ToHexString(buffer.Span)}");

                        // A frame with other markers or another ack pair is skipped, and the loop
                        // goes straight back to reading. The mismatch is kept only as the error to
                        // report if time runs out.
                        if (buffer.Span[0] != 0xAA || buffer.Span[1] != 0xBB || buffer.Span[2] != 0xCC || buffer.Span[3] != ack || buffer.Span[4] != subAck)
                        {
                            exception = new IOException($"Hid read header failed, expected: 0xAA 0xBB 0xCC 0x{ack:X2} 0x{subAck:X2}, current: {HexUtility.ToHexString(buffer.Span[..5])}");
                            continue;
                        }
                        // A declared length over 56 would reach past the checksum byte, so it ends
                        // the loop with an error instead of a retry.
                        if (buffer.Span[HidResHeaderIndex] > HidCtrlDataMaxSize)
                        {
                            exception = new IOException($"Hid read data size too long: {buffer.Span[HidResHeaderIndex]}, max: {HidCtrlDataMaxSize}");
                            break;
                        }
                        if (ackFilter is not null)
                        {
                            try
                            {
                                // With getResponse, the filter gets everything from the length
                                // byte to the end of the frame: 59 bytes, including the reserved
                                // byte and the checksum. Without it, the filter gets exactly the
                                // declared data bytes from index 7; a length of 4 gives indices 7
                                // to 10.
                                if (getResponse)
                                    ackFilter(buffer[HidResHeaderIndex..]);
                                else
                                    ackFilter(buffer.Slice(HidCtrlDataIndex, buffer.Span[HidResHeaderIndex]));
                            }
                            catch (HidNeedRetryException e)
                            {
                                exception = e;
                                // A retry request keeps reading within the same time limit.
                                continue;
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                // Any other filter failure stops the loop and is rethrown below as
                                // an IOException.
                                break;
                            }
                        }
                        // Clears errors left by skipped frames so an accepted frame returns
                        // normally.
                        exception = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        // Read failures, including cancellation at the deadline, are recorded, and
                        // the loop then re-checks the token. Any other read error keeps retrying
                        // until time runs out.
                        exception = e;
                    }
                    await Task.Yield();
                }

                if (exception is not null)
                {
                    // A cancelled read becomes a TimeoutException; because that is not an
                    // OperationCanceledException, the outer catch leaves it alone.
                    if (exception is OperationCanceledException)
                        throw new TimeoutException("Hid read timeout");
                    // Every other error is wrapped, with its message, in an IOException.
                    throw new IOException(exception.Message, exception);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Only the write can raise a cancellation here, since read cancellations are caught
            // inside the loop.
            throw new TimeoutException("Hid write timeout");
        }
    }
}
