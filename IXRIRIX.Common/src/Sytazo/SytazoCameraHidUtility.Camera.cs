/*
 * Provides async camera settings calls. Each one sends a 64-byte control report to the HID device
 * at hidPath, and most of them wait for an acknowledgement report that carries a given command
 * pair. Every method passes its command bytes, an optional payload and a lambda to the
 * HidControlRequestAsync overloads. Those overloads open the device for that one call, frame the
 * report, read replies for up to three seconds and hand the acknowledgement payload to the lambda.
 * Setters mostly send one byte and accept only a single 0x00 status byte in reply. Getters check
 * the reply length and turn its bytes into a bool, enum, string or record. The methods keep no
 * state of their own, so they can be called in any order.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using UC.Model.Sytazo;

namespace IXRIRIX.Common.Sytazo;

public partial class SytazoCameraHidUtility
{
    /// <summary>
    /// 获取设备名称
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<string> GetDeviceNameAsync(string hidPath)
    {
        // Decodes the whole acknowledgement payload as ASCII, and Trim() then strips leading and
        // trailing whitespace. An empty payload gives an empty string, and a reply that never
        // arrives surfaces as TimeoutException.
        var result = (await HidControlRequestAsync<string>(
            hidPath, 0x20, 0x84, 0x20, 0x85,
            data => System.Text.Encoding.ASCII.GetString(data.Span))).Trim();
        Logger.Info($"Isp device name: {result}");
        return result;
    }

    /// <summary>
    /// 启用/禁用输出黑屏
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableOutputBlackAsync(string hidPath, bool enable)
    {
        // The device takes the flag as a single byte: 0x01 to enable, 0x00 to disable.
        var buffer = new byte[] { enable ? (byte)0x01 : (byte)0x00 };
        await HidControlRequestAsync(hidPath, 0x20, 0xB6, buffer, 0x20, 0xB7, data =>
        {
            // Only a one-byte reply equal to 0x00 is accepted, and any other byte is reported in
            // hex. The read loop wraps filter exceptions, so the caller receives an IOException
            // whose inner exception is the one thrown here.
            if (data.Length != 1) throw new IOException("Enable output black ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Enable output black failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 输出黑屏是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsOutputBlackEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0xB8, 0x20, 0xB9, data =>
        {
            if (data.Length != 1) throw new IOException("Get output black state ack data length failed");
            // Only 0x01 counts as enabled. 0x00 and every other single byte give false.
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 设置镜像类型
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static async Task SetMirrorTypeAsync(string hidPath, SytazoMirrorType type)
    {
        // The enum's numeric value is cast straight to one byte, and that byte is what the device
        // receives.
        var buffer = new byte[] { (byte)type };
        // No filter is passed, so the call only waits for a report whose header and command pair
        // match 0x20/0xA3. Its payload, including any status byte, is ignored.
        await HidControlRequestAsync(hidPath, 0x20, 0xA2, buffer, 0x20, 0xA3);
    }

    /// <summary>
    /// 获取镜像类型
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<SytazoMirrorType> GetMirrorTypeAsync(string hidPath)
    {
        return await HidControlRequestAsync<SytazoMirrorType>(hidPath, 0x20, 0xA4, 0x20, 0xA5, data =>
        {
            if (data.Length != 1) throw new IOException("Get mirror type ack data length failed");
            // The byte is cast without a range check. A code that has no named member still comes
            // back as that numeric enum value and is logged as a number.
            var type = (SytazoMirrorType)data.Span[0];
            Logger.Info($"Mirror type: {data.Span[0]}={type}");
            return type;
        });
    }

    /// <summary>
    /// UAC 是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsUacEnabledAsync(string hidPath)
    {
        // The request and the expected acknowledgement use the same command pair, 0x20/0x17. The
        // read loop skips reports whose header or pair differ until one matches or three seconds
        // pass.
        return await HidControlRequestAsync(hidPath, 0x20, 0x17, 0x20, 0x17, data =>
        {
            if (data.Length != 1) throw new IOException("Get UAC state ack data length failed");
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 启用/禁用 UAC
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableUacAsync(string hidPath, bool enable)
    {
        var buffer = new byte[] { enable ? (byte)0x01 : (byte)0x00 };
        // Uses the overload without an acknowledgement pair, which passes zero for both bytes. The
        // read step is skipped, and the method returns as soon as the report is written.
        await HidControlRequestAsync(hidPath, 0x20, 0x16, buffer);
    }

    /// <summary>
    /// 启用/禁用 AI超分
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableAiSuperResolutionAsync(string hidPath, bool enable)
    {
        var buffer = new byte[] { enable ? (byte)0x01 : (byte)0x00 };
        // This feature is addressed with command byte 0x31 instead of 0x20. The status check is
        // the same one-byte 0x00 rule as the other setters.
        await HidControlRequestAsync(hidPath, 0x31, 0xBE, buffer, 0x31, 0xBF, data =>
        {
            if (data.Length != 1) throw new IOException("Enable AI super resolution ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Enable AI super resolution failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 是否启用 AI超分
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsAiSuperResolutionEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x31, 0xBC, 0x31, 0xBD, data =>
        {
            if (data.Length != 1) throw new IOException("Get AI super resolution state ack data length failed");
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 重置图像风格参数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task ResetImageStyleParametersAsync(string hidPath)
    {
        // The payload is a single 0x01 byte. The collection expression builds the array that
        // Memory<byte> wraps.
        await HidControlRequestAsync(hidPath, 0x20, 0xFE, new Memory<byte>([0x01]), 0x20, 0xFF, data =>
        {
            if (data.Length != 1) throw new IOException("Reset image style parameters ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Reset image style failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 恢复默认值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task ResetDefaultParametersAsync(string hidPath)
    {
        // Sends an empty payload, so the frame's length byte stays 0. The 0x20/0x13
        // acknowledgement is awaited but its content is not checked.
        await HidControlRequestAsync(hidPath, 0x20, 0x12, 0x20, 0x13);
    }

    /// <summary>
    /// 获取图像降噪等级
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<SytazoImageNoiseReduction> GetImageNoiseReductionAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0xEA, 0x20, 0xEB, data =>
        {
            if (data.Length != 1) throw new IOException("Get image noise reduction level ack data length failed");
            var value = (SytazoImageNoiseReduction)data.Span[0];
            Logger.Info($"Image noise reduction level: {data.Span[0]}={value}");
            return value;
        });
    }

    /// <summary>
    /// 设置图像降噪等级
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task SetImageNoiseReductionAsync(string hidPath, SytazoImageNoiseReduction value)
    {
        // Writes the enum as one byte and requires a one-byte 0x00 reply. Any other status is
        // reported in hex.
        await HidControlRequestAsync(hidPath, 0x20, 0xE8, new Memory<byte>([(byte)value]), 0x20, 0xE9, data =>
        {
            if (data.Length != 1) throw new IOException("Set image noise reduction level ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set image noise reduction failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 启用/禁用会议室场景
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableInSensorRoomAsync(string hidPath, bool enable)
    {
        // The payload is 0x01 to enable and 0x00 to disable, sent on command pair 0x31/0xD6. The
        // reply must be a single 0x00.
        await HidControlRequestAsync(hidPath, 0x31, 0xD6, new Memory<byte>([(byte)(enable ? 0x01 : 0x00)]), 0x31, 0xD7, data =>
        {
            if (data.Length != 1) throw new IOException("Enable in sensor room ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set in sensor room failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 会议室场景是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsInSensorRoomEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x31, 0xD4, 0x31, 0xD5, data =>
        {
            if (data.Length != 1) throw new IOException("Get in sensor room state ack data length failed");
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 启用/禁用隐私保护
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnablePrivacyProtectionAsync(string hidPath, bool enable)
    {
        await HidControlRequestAsync(hidPath, 0x31, 0xCE, new Memory<byte>([(byte)(enable ? 0x01 : 0x00)]), 0x31, 0xCF, data =>
        {
            if (data.Length != 1) throw new IOException("Enable privacy protection ack data length failed");

            // 0xF0 is singled out as the not-supported answer and becomes NotSupportedException.
            // It still reaches the caller as the inner exception of an IOException, because the
            // read loop wraps every filter exception that is not a retry request.
            if (data.Span[0] == 0xF0) throw new NotSupportedException("Privacy protection not supported");
            if (data.Span[0] != 0x00) throw new IOException($"Set privacy protection failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 隐私保护是否启用
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsPrivacyProtectionEnabledAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x31, 0xCC, 0x31, 0xCD, data =>
        {
            if (data.Length != 1) throw new IOException("Get privacy protection state ack data length failed");

            if (data.Span[0] == 0xF0) throw new NotSupportedException("Privacy protection not supported");
            // 0xF0 is handled on the line above, so bytes 0xF1 to 0xFF raise a general Exception.
            // Any remaining byte is treated as a state, and only 0x01 means enabled.
            if (data.Span[0] > 0xF0 && data.Span[0] <= 0xFF) throw new Exception($"Privacy protection unknown value: 0x{data.Span[0]:x2}");
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 获取摄像头能力
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<SytazoCameraCapabilities> GetCameraCapabilitiesAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x31, 0xFE, 0x31, 0xFF, data =>
        {
            // Only an empty payload is rejected here. Byte 0 is skipped, and the next bytes fill
            // an eight-byte buffer that is read as a little-endian 64-bit flag set. For example,
            // 0x05 at payload position 1 sets bits 0 and 2. A payload longer than nine bytes makes
            // CopyTo throw, and that surfaces as an IOException.
            if (data.Length < 1) throw new IOException("Get camera capabilities ack data length failed");

            Span<byte> capBuffer = stackalloc byte[8];
            data.Span.Slice(1).CopyTo(capBuffer);

            var capLong = BinaryPrimitives.ReadInt64LittleEndian(capBuffer);
            var value = (SytazoCameraCapabilities)capLong;
            Logger.Info($"Camera capabilities: 0x{capLong:X16}={value}");
            return value;
        });
    }

    /// <summary>
    /// 设置 AI 功能灵敏度
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static async Task SetAiFunctionSensitivityAsync(string hidPath, SytazoCameraMode mode, SensitivityLevel level)
    {
        // The payload is three bytes: the mode, a zero byte, then the level. The getter below
        // sends the same first two bytes to choose which mode it reads.
        var buffer = new byte[] { (byte)mode, 0x00, (byte)level };
        await HidControlRequestAsync(hidPath, 0x2B, 0x00, buffer, 0x2B, 0x01, data =>
        {
            if (data.Length != 1) throw new IOException("Set ai function sensitivity ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set ai function sensitivity failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取 AI 功能灵敏度
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static async Task<SensitivityLevel> GetAiFunctionSensitivityAsync(string hidPath, SytazoCameraMode mode)
    {
        var buffer = new byte[] { (byte)mode, 0x00 };
        return await HidControlRequestAsync(hidPath, 0x2B, 0x02, buffer, 0x2B, 0x03, data =>
        {
            if (data.Length != 1) throw new IOException("Get ai function sensitivity ack data length failed");
            // 0xFF is reported as not supported. Every other byte is cast to SensitivityLevel
            // without a range check.
            if (data.Span[0] == 0xFF) throw new NotSupportedException("Ai function sensitivity not supported");
            var value = (SensitivityLevel)data.Span[0];
            Logger.Info($"Ai function sensitivity level: {data.Span[0]}={value}");
            return value;
        });
    }

    /// <summary>
    /// 获取画面风格
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<SytazoImageStyle> GetImageStyleAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0xEE, 0x20, 0xEF, data =>
        {
            if (data.Length != 1) throw new IOException("Get image style ack data length failed");

            var value = (SytazoImageStyle)data.Span[0];
            Logger.Info($"Image style: {data.Span[0]}={value}");
            return value;
        });
    }

    /// <summary>
    /// 设置画面风格
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="style"></param>
    /// <returns></returns>
    public static async Task SetImageStyleAsync(string hidPath, SytazoImageStyle style)
    {
        var buffer = new byte[] { (byte)style };
        await HidControlRequestAsync(hidPath, 0x20, 0xEC, buffer, 0x20, 0xED, data =>
        {
            if (data.Length != 1) throw new IOException("Set image style ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Set image style failed: 0x{data.Span[0]:X2}");
        });
    }

    /// <summary>
    /// 获取网络配置
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="nicNo"></param>
    /// <returns></returns>
    public static async Task<NetworkInfo> GetNetworkConfigAsync(string hidPath, byte nicNo = 0x00)
    {
        // The NIC number is the only request byte, and the reply must echo it at position 1.
        return await HidControlRequestAsync(hidPath, 0x24, 0x26, new Memory<byte>([nicNo]), 0x24, 0x27, data =>
        {
            // The reply needs at least 15 bytes. Byte 0 is a status (0x00 for success), byte 1 is
            // the echoed NIC number and byte 2 the DHCP flag. Then come four bytes each for
            // address, mask and gateway, each formatted as dotted decimal in byte order. Bytes
            // after index 14 are ignored.
            if (data.Length < 15) throw new IOException("Get network config ack data length failed");

            var originalData = data.Span;
            if (originalData[0] != 0x00) throw new IOException($"Get network config failed: 0x{originalData[0]:X2}");
            if (originalData[1] != nicNo) throw new IOException($"Get network config nic {nicNo} failed: {originalData[1]}");

            var info = new NetworkInfo
            {
                IsDhcpEnabled = originalData[2] != 0x00,
                IpAddress = $"{originalData[3]}.{originalData[4]}.{originalData[5]}.{originalData[6]}",
                Mask = $"{originalData[7]}.{originalData[8]}.{originalData[9]}.{originalData[10]}",
                Gateway = $"{originalData[11]}.{originalData[12]}.{originalData[13]}.{originalData[14]}"
            };

            Logger.Info($"Network config: NIC={originalData[1]}, DHCP={(info.IsDhcpEnabled ? "Enabled" : "Disabled")}, IP={info.IpAddress}, Mask={info.Mask}, Gateway={info.Gateway}");
            return info;
        });
    }

    /// <summary>
    /// 设置网络参数
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="info"></param>
    /// <param name="nicNo"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static async Task SetNetworkConfigAsync(string hidPath, NetworkInfo info, byte nicNo = 0x00)
    {
        IPAddress? ipAddr = null, maskAddr = null, gatewayAddr = null;
        // Addresses are parsed only when DHCP is off. With DHCP on, the strings are not examined
        // and bytes 2 to 13 of the request stay zero. Each address must parse as IPv4. The gateway
        // may be null or empty, in which case its four bytes go out as zero.
        if (!info.IsDhcpEnabled)
        {
            if (!IPAddress.TryParse(info.IpAddress, out ipAddr) || ipAddr.AddressFamily != AddressFamily.InterNetwork)
                throw new ArgumentException("Invalid IP address format", nameof(info));

            if (!IPAddress.TryParse(info.Mask, out maskAddr) || maskAddr.AddressFamily != AddressFamily.InterNetwork)
                throw new ArgumentException("Invalid subnet mask format", nameof(info));

            if (!string.IsNullOrEmpty(info.Gateway) && (!IPAddress.TryParse(info.Gateway, out gatewayAddr) || gatewayAddr.AddressFamily != AddressFamily.InterNetwork))
                throw new ArgumentException("Invalid gateway address format", nameof(info));
        }

        // The request is 14 bytes: NIC number, DHCP flag, then address, mask and gateway at
        // offsets 2, 6 and 10. Each address is in network byte order, as GetAddressBytes returns
        // it. Unlike the getter's reply, there is no leading status byte.
        var buffer = new byte[14];
        buffer[0] = nicNo;
        buffer[1] = (byte)(info.IsDhcpEnabled ? 0x01 : 0x00);

        if (!info.IsDhcpEnabled)
        {
            // The null-forgiving operators rely on the validation block above. Under the same
            // DHCP-off condition, that block either set these addresses or threw.
            var ipBytes = ipAddr!.GetAddressBytes();
            buffer[2] = ipBytes[0];
            buffer[3] = ipBytes[1];
            buffer[4] = ipBytes[2];
            buffer[5] = ipBytes[3];
            var maskBytes = maskAddr!.GetAddressBytes();
            buffer[6] = maskBytes[0];
            buffer[7] = maskBytes[1];
            buffer[8] = maskBytes[2];
            buffer[9] = maskBytes[3];
            if (!string.IsNullOrEmpty(info.Gateway))
            {
                var gatewayBytes = gatewayAddr!.GetAddressBytes();
                buffer[10] = gatewayBytes[0];
                buffer[11] = gatewayBytes[1];
                buffer[12] = gatewayBytes[2];
                buffer[13] = gatewayBytes[3];
            }
        }

        // The settings are written without waiting for an acknowledgement. Success here only means
        // the report was written to the device.
        await HidControlRequestAsync(hidPath, 0x24, 0x24, buffer);
    }

    /// <summary>
    /// 摄像头是否处于推流状态
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<bool> IsCameraStreamingAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x32, 0x00, 0x32, 0x01, data =>
        {
            if (data.Length != 1) throw new IOException("Get camera streaming state ack data length failed");
            // Any byte other than 0x01 reads as not streaming.
            return data.Span[0] == (byte)0x01;
        });
    }

    /// <summary>
    /// 启用/禁用 Osd 镜像
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="enable"></param>
    /// <returns></returns>
    public static async Task EnableOsdMirrorAsync(string hidPath, bool enable)
    {
        var buffer = new byte[] { enable ? (byte)0x01 : (byte)0x00 };
        // Same one-byte flag and 0x00 reply rule as the other setters, on command pair 0x31/0x96
        // with acknowledgement 0x31/0x97.
        await HidControlRequestAsync(hidPath, 0x31, 0x96, buffer, 0x31, 0x97, data =>
        {
            if (data.Length != 1) throw new IOException("Enable OSD mirror ack data length failed");
            if (data.Span[0] != 0x00) throw new IOException($"Enable OSD mirror failed: 0x{data.Span[0]:X2}");
        });
    }
}
