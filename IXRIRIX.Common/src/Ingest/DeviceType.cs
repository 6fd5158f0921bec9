namespace IXRIRIX.Common.Ingest;

/// <summary>
/// Broad class of an enumerated device. Unknown is member 0, so it is also the default value.
/// </summary>
public enum DeviceType
{
    /// <summary>
    /// 未知设备类型
    /// </summary>
    Unknown,

    /// <summary>
    /// 视频设备
    /// </summary>
    Video,

    /// <summary>
    /// 音频设备
    /// </summary>
    Audio,

    /// <summary>
    /// HID设备
    /// </summary>
    Hid
}
