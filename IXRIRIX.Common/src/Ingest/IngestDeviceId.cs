using UC.Model.Ingest;

namespace IXRIRIX.Common.Ingest;

/// <summary>
/// 取得対象のオーディオ・ビデオデバイスの定義（MMDeviceのデバイスID指定）
/// </summary>
/// <param name="deviceId">MMDeviceのデバイスID</param>
/// <param name="remark">備考</param>
/// <param name="deviceType">デバイスの種類（オーディオ or ビデオ）</param>
/// <param name="ingestType">デバイスの用途（インゲスト or エンコード）</param>
public class IngestDeviceId(string deviceId, string remark, DeviceType deviceType, IngestType ingestType)
{
    /// <summary> MMDeviceのデバイスID </summary>
    public string DeviceId { get; } = deviceId;
    /// <summary> 備考 </summary>
    public string Remark { get; } = remark;
    /// <summary> デバイスの種類（オーディオ or ビデオ） </summary>
    public DeviceType DeviceType { get; } = deviceType;
    /// <summary> デバイスの用途（インゲスト or エンコード） </summary>
    public IngestType IngestType { get; } = ingestType;
}
