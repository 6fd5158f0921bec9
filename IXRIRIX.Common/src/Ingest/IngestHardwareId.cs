using UC.Model.Ingest;

namespace IXRIRIX.Common.Ingest;

/// <summary>
/// 取得対象のオーディオ・ビデオデバイスの定義（ハードウェアID・プラグアンドプレイIDでの指定）
/// </summary>
/// <param name="isPrimary">ハードウェアIDでマッチングを開始するかの指定</param>
/// <param name="hardwareId">ハードウェアID</param>
/// <param name="remark">備考</param>
/// <param name="deviceType">デバイスの種類（オーディオ or ビデオ）</param>
/// <param name="ingestType">デバイスの用途（インゲスト or エンコード）</param>
public class IngestHardwareId(bool isPrimary, string hardwareId, string remark, DeviceType deviceType, IngestType ingestType)
{
    /// <summary> ハードウェアIDでマッチングを開始するかの指定 </summary>
    public bool IsPrimary { get; } = isPrimary;
    /// <summary> ハードウェアID </summary>
    public string HardwareId { get; } = hardwareId;
    /// <summary> 備考 </summary>
    public string Remark { get; } = remark;
    /// <summary> デバイスの種類（オーディオ or ビデオ） </summary>
    public DeviceType DeviceType { get; } = deviceType;
    /// <summary> デバイスの用途（インゲスト or エンコード） </summary>
    public IngestType IngestType { get; } = ingestType;
}
