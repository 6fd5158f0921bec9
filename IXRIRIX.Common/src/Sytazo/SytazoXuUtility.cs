/*
 * Reads and writes properties on a device's extension unit through a handle opened from the device
 * path, using a GetPropertyAsync/SetPropertyAsync pair for fixed-size properties. Expansion
 * commands all travel through the single Expansion property as a 60-byte frame of command id,
 * sequence token, data length and up to 57 data bytes. For expansion reads, that frame is set, the
 * device's reply is fetched right after, and the reply is checked against the same id and token.
 * The string helpers decode UTF-8 replies and drop trailing NUL, CR and LF. The AI mode and
 * tracing helpers send or read single-byte expansion values.
 */
using System.Buffers;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Sytazo;

public static partial class SytazoXuUtility
{
    public static readonly Guid SytazoExtensionCode = new(0x239736B, 0x49BD, 0x4246, 0x8C, 0xCB, 0x27, 0x16, 0x25, 0xa4, 0x7d, 0x6d);

    /// <summary>
    /// Frame size of the Expansion property: 3 header bytes plus 57 data bytes.
    /// </summary>
    public const int XuBufferSize = 60;
    public const byte XuExpansionDataIndex = 3;
    public const byte XuExpansionMaxDataSize = 57;
    /// <summary>
    /// ORed into the command id to mark a read request.
    /// </summary>
    private const byte XuExpansionGet = 0x80;
    /// <summary>
    /// ANDed with the command id to clear its top bit, marking a write request.
    /// </summary>
    private const byte XuExpansionSet = 0x7F;

    /// <summary>
    /// Shared sequence counter that starts at 0xFF, so the first pre-increment wraps it and the
    /// first request uses token 0. After that it wraps from 255 back to 0.
    /// </summary>
    private static byte m_expansionSeq = 0xFF;

    public static async Task<Memory<byte>> GetPropertyExpansionAsync(string devicePath, uint nodeId, XuExpansionCommand command, Guid? guidExtensionCode = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(devicePath, "DevicePath");
        // One handle serves both the request set and the reply get, so both go to the same opened
        // device.
        using var fileHandle = File.OpenHandle(devicePath, FileMode.Open, FileAccess.Read, FileShare.Read);

        var token = ++m_expansionSeq;
        // Pooled memory can be longer than requested and hold old bytes, hence the slice to
        // exactly 60 and the clear.
        using var memory = MemoryPool<byte>.Shared.Rent(XuBufferSize);
        var buffer = memory.Memory.Slice(0, XuBufferSize);
        buffer.Span.Clear();
        // For example, id 0x05 is sent as 0x85.
        buffer.Span[0] = (byte)(command.ExpansionId | XuExpansionGet);
        buffer.Span[1] = token;
        // Length 0, because a read request carries no data.
        buffer.Span[2] = 0;

        await SetPropertyAsync(fileHandle, nodeId, XuPropertyCommand.Expansion, buffer, guidExtensionCode);
        var result = await GetPropertyAsync(fileHandle, nodeId, XuPropertyCommand.Expansion, guidExtensionCode);
        // The reply must echo the plain id, without the read bit, and the same token, so a reply
        // to an earlier request is rejected.
        if (result.Length < 3 || result.Span[0] != command.ExpansionId || result.Span[1] != token)
        {
            Logger.Warn($"Invalid response for extension {command} from device {devicePath}");
            throw new InvalidOperationException($"Invalid response for extension {command} from device {devicePath}");
        }
        // Returns the data bytes the device declares at index 2; Slice throws if that count runs
        // past the end of the reply.
        return result.Slice(3, result.Span[2]);
    }

    public static async Task SetPropertyExpansionAsync(string devicePath, uint nodeId, XuExpansionCommand command, Memory<byte> value, Guid? guidExtensionCode = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(devicePath, "DevicePath");
        // 57 is the room left after the 3-byte header in a 60-byte frame.
        ArgumentOutOfRangeException.ThrowIfGreaterThan(value.Length, XuExpansionMaxDataSize, "ExpansionValue");

        var token = ++m_expansionSeq;
        using var memory = MemoryPool<byte>.Shared.Rent(XuBufferSize);
        var buffer = memory.Memory.Slice(0, XuBufferSize);
        buffer.Span.Clear();
        // Ids under 0x80 pass unchanged; an id of 0x85 would be sent as 0x05.
        buffer.Span[0] = (byte)(command.ExpansionId & XuExpansionSet);
        buffer.Span[1] = token;
        buffer.Span[2] = (byte)value.Length;
        // Bytes after the value stay zero from the clear above.
        value.CopyTo(buffer.Slice(XuExpansionDataIndex));

        // Uses the path overload, which opens its own handle and requires the 60-byte frame to
        // match the command's data size.
        await SetPropertyAsync(devicePath, nodeId, XuPropertyCommand.Expansion, buffer, guidExtensionCode);
    }

    public static async Task<Memory<byte>> GetPropertyAsync(string devicePath, uint nodeId, XuPropertyCommand command, Guid? guidExtensionCode)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(devicePath, "DevicePath");

        using var fileHandle = File.OpenHandle(devicePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            return await GetPropertyAsync(fileHandle, nodeId, command, guidExtensionCode);
        }
        catch (Exception e)
        {
            // Logs with the device path, then rethrows the original exception unchanged.
            Logger.Error($"Failed to get KSProperty {command} from device {devicePath}: {e}");
            throw;
        }
    }

    public static async Task SetPropertyAsync(string devicePath, uint nodeId, XuPropertyCommand command, Memory<byte> value, Guid? guidExtensionCode)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(devicePath, "DevicePath");
        // The value must be exactly the command's data size, and this is checked before the device
        // is opened.
        ArgumentOutOfRangeException.ThrowIfNotEqual(value.Length, command.DataSize, "XuPropertyValue");

        using var fileHandle = File.OpenHandle(devicePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            await SetPropertyAsync(fileHandle, nodeId, command, value, guidExtensionCode);
        }
        catch (Exception e)
        {
            Logger.Error($"Failed to set KSProperty {command.Name} on device {devicePath}: {e}");
            throw;
        }
    }

    public static async Task<string> GetVersionAsync(string devicePath, uint nodeId, Guid? guidExtensionCode = null)
    {
        var result = await GetPropertyAsync(devicePath, nodeId, XuPropertyCommand.GetVersion, guidExtensionCode);
        var text = System.Text.Encoding.UTF8.GetString(result.Span);
        // Removes trailing padding; for example, "AB\r\n\0" becomes "AB".
        text = text.TrimEnd('\0', '\r', '\n');
        Logger.Info("Xu fm ver: " + text);
        return text;
    }

    public static async Task<string> GetOtaKeyAsync(string devicePath, uint nodeId, Guid? guidExtensionCode = null)
    {
        var result = await GetPropertyAsync(devicePath, nodeId, XuPropertyCommand.GetOtakey, guidExtensionCode);
        var text = System.Text.Encoding.UTF8.GetString(result.Span);
        text = text.TrimEnd('\0', '\r', '\n');
        // Only the key's length is logged, not its text.
        Logger.Info("Xu ota key read, length: " + text.Length);
        return text;
    }

    public static async Task<string> GetSerialNumberAsync(string devicePath, uint nodeId, Guid? guidExtensionCode = null)
    {
        var result = await GetPropertyAsync(devicePath, nodeId, XuPropertyCommand.BurnSn, guidExtensionCode);
        var text = System.Text.Encoding.UTF8.GetString(result.Span);
        text = text.TrimEnd('\0', '\r', '\n');
        Logger.Info($"Xu sn: " + text);
        return text;
    }

    public static async Task SetAiModeAsync(string devicePath, uint nodeId, int mode, Guid? guidExtensionCode = null)
    {
        // The int is cast to byte, so only its low 8 bits are sent; 258 becomes 2.
        await SetPropertyExpansionAsync(devicePath, nodeId, XuExpansionCommand.AiMode, new byte[] { (byte)mode }, guidExtensionCode );
    }

    public static async Task<int> GetAiModeAsync(string devicePath, uint nodeId, Guid? guidExtensionCode = null)
    {
        var result = await GetPropertyExpansionAsync(devicePath, nodeId, XuExpansionCommand.AiMode, guidExtensionCode);
        // An empty reply, meaning a declared length of 0, is rejected.
        if(result.Length < 1)
        {
            throw new InvalidOperationException("No AI mode data returned from device " + devicePath);
        }
        // Returns the first data byte as a value from 0 to 255; any further bytes are ignored.
        return result.Span[0];
    }

    public static async Task AdjustTracingTargetAsync(string devicePath, uint nodeId, int target, Guid? guidExtensionCode = null)
    {
        // Only 0 through 3 are accepted, so the byte cast below never truncates.
        if (target < 0 || target > 3)
            throw new ArgumentOutOfRangeException(nameof(target), "Target must be between 0 and 3.");
        await SetPropertyExpansionAsync(devicePath, nodeId, XuExpansionCommand.AdjustTracingTarget, new byte[] { (byte)target }, guidExtensionCode);
    }
}
