/*
 * Pairs each one-byte property id with an uppercase label and the byte count of its data, exposed
 * as shared static read-only instances. The instances are immutable and compared by reference,
 * since Equals is not overridden. Ids run from 1 to 31 in textual order, except that 27 is absent
 * and the final entry reuses id 6.
 */
namespace IXRIRIX.Common.Sytazo;

/// <summary>
/// Kernel Streaming 常用属性命令枚举，仅用于 PropertyId 与数据映射。
/// </summary>
public class XuPropertyCommand
{
    /// <summary>
    /// Byte-sized id; it is not unique across the table, since SetReboot and Sc25aUpgrade both use
    /// 6.
    /// </summary>
    public byte PropertyId { get; }

    public string Name { get; }

    /// <summary>
    /// Number of data bytes tied to the command, from 0 to 60 in this table; SetReboot and
    /// GetActivation carry 0.
    /// </summary>
    public int DataSize { get; }

    /// <summary>
    /// No checks are made: a negative DataSize or a repeated id is stored as given.
    /// </summary>
    public XuPropertyCommand(byte propertyId, string name, int dataSize)
    {
        PropertyId = propertyId;
        Name = name;
        DataSize = dataSize;
    }

    public static readonly XuPropertyCommand SetMode = new XuPropertyCommand(1, "SET_MODE", 1);
    public static readonly XuPropertyCommand SetStream = new XuPropertyCommand(2, "SET_STREAM", 2);
    public static readonly XuPropertyCommand SetResolution = new XuPropertyCommand(3, "SET_RESOLUTION", 16);
    public static readonly XuPropertyCommand SetIframe = new XuPropertyCommand(4, "SET_IFRAME", 2);
    public static readonly XuPropertyCommand SetBitrate = new XuPropertyCommand(5, "SET_BITRATE", 16);
    public static readonly XuPropertyCommand SetReboot = new XuPropertyCommand(6, "SET_REBOOT", 0);
    public static readonly XuPropertyCommand SetIdrinterval = new XuPropertyCommand(7, "SET_IDRINTERVAL", 2);
    public static readonly XuPropertyCommand GetVersion = new XuPropertyCommand(8, "GET_VERSION", 32);
    public static readonly XuPropertyCommand GetOtakey = new XuPropertyCommand(9, "GET_OTAKEY", 48);
    public static readonly XuPropertyCommand GetAudioclock = new XuPropertyCommand(10, "GET_AUDIOCLOCK", 32);
    public static readonly XuPropertyCommand SetFramerate = new XuPropertyCommand(11, "SET_FRAMERATE", 2);
    public static readonly XuPropertyCommand GetDeviceName = new XuPropertyCommand(12, "GET_DEVICE_NAME", 16);
    public static readonly XuPropertyCommand GetProtocolVer = new XuPropertyCommand(13, "GET_PROTOCOL_VER", 1);
    public static readonly XuPropertyCommand GetStreamInfo = new XuPropertyCommand(14, "GET_STREAM_INFO", 26);
    public static readonly XuPropertyCommand SetCodecType = new XuPropertyCommand(15, "SET_CODEC_TYPE", 2);
    public static readonly XuPropertyCommand GetActivation = new XuPropertyCommand(16, "GET_ACTIVATION", 0);
    public static readonly XuPropertyCommand SetActivation = new XuPropertyCommand(17, "SET_ACTIVATION", 32);
    public static readonly XuPropertyCommand GetRandomNum = new XuPropertyCommand(18, "GET_RANDOM_NUM", 32);
    public static readonly XuPropertyCommand SetBurnMode = new XuPropertyCommand(19, "SET_BURN_MODE", 2);
    public static readonly XuPropertyCommand GetBurnMode = new XuPropertyCommand(20, "GET_BURN_MODE", 2);
    public static readonly XuPropertyCommand BurnSn = new XuPropertyCommand(21, "BURN_SN", 32);
    public static readonly XuPropertyCommand BurnPn = new XuPropertyCommand(22, "BURN_PN", 32);
    public static readonly XuPropertyCommand AutoTestEnable = new XuPropertyCommand(23, "AUTO_TEST_ENABLE", 2);
    public static readonly XuPropertyCommand GetTestStatus = new XuPropertyCommand(24, "GET_TEST_STATUS", 2);
    /// <summary>
    /// 60 bytes, the largest size here, shared with Expansion and Sc25aUpgrade.
    /// </summary>
    public static readonly XuPropertyCommand GetTestResults = new XuPropertyCommand(25, "GET_TEST_RESULTS", 60);
    public static readonly XuPropertyCommand NotifyTest = new XuPropertyCommand(26, "NOTIFY_TEST", 2);
    /// <summary>
    /// Id 27 has no entry; the list steps from 26 to 28.
    /// </summary>
    public static readonly XuPropertyCommand GetCalibrationCode = new XuPropertyCommand(28, "GET_CALIBRATION_CODE", 16);
    public static readonly XuPropertyCommand AfMode = new XuPropertyCommand(29, "AF_MODE", 1);
    public static readonly XuPropertyCommand AfManualStep = new XuPropertyCommand(30, "AF_MANUAL_STEP", 1);
    public static readonly XuPropertyCommand Expansion = new XuPropertyCommand(31, "EXPANSION", 60);
    /// <summary>
    /// Reuses PropertyId 6 from SetReboot but with DataSize 60 instead of 0, so code that picks a
    /// command by id alone cannot tell these two apart; keep a reference to the instance itself.
    /// </summary>
    public static readonly XuPropertyCommand Sc25aUpgrade = new XuPropertyCommand(6, "SC25A_UPGRADE", 60);
}
