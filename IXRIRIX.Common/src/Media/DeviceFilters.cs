/*
 * Decides whether a media device belongs to a filter's list. It first compares the vendor and
 * product IDs parsed from the device ID, and only when the ID carries no such IDs does it fall
 * back to case-insensitive wildcard rules on the display name. The base class builds a hash set of
 * ID pairs and a list of compiled name patterns once at construction, and both Contains overloads
 * only read them. The blacklist and whitelist subclasses add no logic, so both match identically.
 * DeviceFilters holds two ready-made blacklist instances, one for audio devices and one for camera
 * devices.
 */
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.Media;

/// <summary>
/// インゲスト設備共通のフィルタ基底クラスです。
/// VID/PID の管理と設備名の部分一致マッチングロジックを保持します。
/// </summary>
public abstract class BaseDeviceFilter : IDeviceFilter
{
    // VID/PIDの若値検索を高速化するためのHashSet
    protected readonly HashSet<(ushort vid, ushort pid)> m_deviceSet;
    // 設備名の部分一致定義をコンパイル済み正規表現として保持するリスト
    protected readonly List<Regex> m_deviceNameRules;

    protected BaseDeviceFilter(IEnumerable<(ushort vid, ushort pid)> deviceList, IEnumerable<string>? deviceNameRules = null)
    {
        // Duplicate pairs in the input collapse into one set entry.
        m_deviceSet = new HashSet<(ushort, ushort)>(deviceList);
        m_deviceNameRules = [];

        // 直感的な "xxx" ワイルドカードをC#のネイティブパターン ".*" に変換し、正規表現をコンパイル・キャッシュ化する
        if (deviceNameRules != null)
        {
            foreach (var rule in deviceNameRules)
            {
                // Null or empty rules are skipped, so no empty pattern is ever compiled that would
                // match every name.
                if (string.IsNullOrEmpty(rule)) continue;

                // 1. 大文字小文字を区別しない "xxx" を一時待避マーク
                var tempPlaceholder = rule.Replace("xxx", "___WILDCARD_PLACEHOLDER___", StringComparison.OrdinalIgnoreCase);
                // 2. 正規表現として特別な意味を持つ記号を安全にエスケープ (例: '-' -> '\-')
                var escapedRule = Regex.Escape(tempPlaceholder);
                // 3. 待避マークを正規表現の任意マッチ ".*" に置き換える
                var pattern = escapedRule.Replace("___WILDCARD_PLACEHOLDER___", ".*");

                // 高速マッチングと大文字小文字の無視、キャッシュ化のために RegexOptions.Compiled を適用してコンパイル
                m_deviceNameRules.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled));
            }
        }
    }

    public bool Contains(string deviceId)
    {
        // An ID with no VID/PID pattern resolves to (0,0), so it matches only if (0,0) was put in
        // the set.
        var (vid, pid) = ResolveVidAndPid(deviceId);
        return m_deviceSet.Contains((vid, pid));
    }

    public bool Contains(MediaDeviceInfo device)
    {
        if (Contains(device.DeviceId)) return true; // デバイスIDがVID/PIDと一致する場合はtrue
        // A device whose ID has a VID/PID pair that is not in the set is rejected here, even if
        // its name would match a rule.
        if (VID_PID_REGEX.IsMatch(device.DeviceId)) return false; // デバイスIDにVID/PIDが含まれている場合はデバイス名のフィルタを使用しない

        var deviceName = device.Name;
        if (!string.IsNullOrEmpty(deviceName))
        {
            foreach (var regex in m_deviceNameRules)
            {
                if (regex.IsMatch(deviceName)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// デバイスIDから VID_xxxx&amp;PID_xxxx パターンを抽出し、16進数の VID と PID を返します。
    /// </summary>
    /// <param name="deviceId">デバイスID</param>
    /// <returns>VIDとPID</returns>
    private static (ushort vid, ushort pid) ResolveVidAndPid(string deviceId)
    {
        if (string.IsNullOrEmpty(deviceId)) return (0,0);
        // 正規表現でデバイスIDからVIDとPIDを抽出
        var match = VID_PID_REGEX.Match(deviceId);
        if (!match.Success) return (0, 0);
        // Each group is exactly four hex digits, so the value fits a ushort (at most 0xFFFF), and
        // lowercase digits allowed by IgnoreCase still parse in base 16; only the first match in
        // the ID is used.
        var vid = Convert.ToUInt16(match.Groups[1].Value, 16);
        var pid = Convert.ToUInt16(match.Groups[2].Value, 16);
        return (vid, pid);
    }

    /// <summary>
    /// MMDeviceAPIのデバイスIDに使われるVID/PIDのパターンVID_xxxx&amp;PID_xxxxを抽出する正規表現
    /// </summary>
    private static readonly Regex VID_PID_REGEX = new Regex(@"VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase | RegexOptions.Compiled);

}
/// <summary>
/// 除外リストのデバイスを無視する定義
/// </summary>
public class BlacklistFilter(
    IEnumerable<(ushort vid, ushort pid)> blacklist,
    IEnumerable<string>? deviceNameRules = null) : BaseDeviceFilter(blacklist, deviceNameRules);

/// <summary>
/// 許可リストのデバイスのみを使用する定義
/// </summary>
public class WhitelistFilter(
    IEnumerable<(ushort vid, ushort pid)> whitelist,
    IEnumerable<string>? deviceNameRules = null) : BaseDeviceFilter(whitelist, deviceNameRules);


/// <summary>
/// 主要設備の標準フィルタのみを個別に提供するクラスです。
/// </summary>
public static class DeviceFilters
{
    /// <summary>
    /// 標準の「音声フィルタ」定義（フィードバックループやノイズを誘発する代表的な設備を除外）
    /// </summary>
    public static readonly IDeviceFilter AudioBlacklistFilter = new BlacklistFilter(
        // VID/PID: 8183/4086, 3468/0020, 8183/3957, 8183/3955, 8183/3972, 8183/3891, 8183/3971
        [(0x8183, 0x4086), (0x3468, 0x0020), (0x8183, 0x3957), (0x8183, 0x3955), (0x8183, 0x3972), (0x8183, 0x3891), (0x8183, 0x3971)],
        ["xxxConsolexxxDisplay Audioxxx", "xxxIntelxxxSound TechnologyxxxAudio", "xxxMAXHUB Ultrasonic Speakerxxx", "xxxMAXHUB HDMI Audio Capturexxx", "xxxSharing-Mediaxxx"]);

    /// <summary>
    /// 標準の「カメラフィルタ」定義（キャプチャボード等のビデオ入力設備を除外）
    /// </summary>
    public static readonly IDeviceFilter CameraBlacklistFilter = new BlacklistFilter(
        // VID/PID: 8183/3891, 8183/3971
        [(0x8183, 0x3891), (0x8183, 0x3971)],
        ["xxxSharing-Mediaxxx", "xxxMAXHUB Video Capturexxx", "Roomxxx"]);

}
