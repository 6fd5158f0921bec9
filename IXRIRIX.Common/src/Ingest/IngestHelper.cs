/*
 * Finds capture and control devices by matching the hardware IDs in a fixed table, reports which
 * capture path is active, and switches between the paths by enabling one group of devices and
 * disabling the others. The static constructor turns the table into an AQS query once.
 * GetIngestDevicesAsync runs that query and maps each found device to its table entries. The
 * status and switch methods then read or change each device node through the Configuration Manager
 * API. When the process is not elevated, the switch is sent over a pipe request to a handler
 * elsewhere, which is expected to call SaveSwitchIngestTypeAsync.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Win32;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Pipe;
using UC.Model.Ingest;
using Windows.Devices.Enumeration;
using static Windows.Win32.Devices.DeviceAndDriverInstallation.CM_DEVNODE_STATUS_FLAGS;
using static Windows.Win32.Devices.DeviceAndDriverInstallation.CONFIGRET;
using static Windows.Win32.PInvoke;

namespace IXRIRIX.Common.Ingest;

public static class IngestHelper
{
    /// <summary>
    /// Table of known hardware IDs and the DeviceType and IngestType that each belongs to. The
    /// static constructor builds the query from it, and GetIngestDevicesAsync uses the same entries
    /// to match the IDs it finds, so a new entry is picked up in both places.
    /// </summary>
    public static readonly ReadOnlyCollection<IngestHardwareId> IngestDeviceHardwareIds = new(
    [
        // Video (intel)
        new(true, @"VIDEO\VEN_8086&DEV_46A6&INT3480", "Intel 12th", DeviceType.Video, IngestType.Intel),
        new(true, @"VIDEO\VEN_8086&DEV_A7A0&INT3480", "Intel 13th", DeviceType.Video, IngestType.Intel),

        // Audio (intel)
        new(false, @"INTELAUDIO\CTLR_DEV_51C8&LINKTYPE_03&DEVTYPE_04&VEN_8086&DEV_AE34&SUBSYS_00000000&REV_0001",
            "Intel 12th", DeviceType.Audio, IngestType.Intel),
        new(false, @"INTELAUDIO\CTLR_DEV_51CA&LINKTYPE_03&DEVTYPE_04&VEN_8086&DEV_AE34&SUBSYS_00000000&REV_0001",
            "Intel 13th", DeviceType.Audio, IngestType.Intel),

        // Chip HID
        new(false, @"HID\VID_1FF7&PID_0F33&REV_0450&MI_05", "Chip 982", DeviceType.Hid, IngestType.Chip),
        new(false, @"HID\VID_1FF7&PID_0F33&REV_0310&MI_05", "Chip 3588", DeviceType.Hid, IngestType.Chip),

        // Chip HID (control it for pc)
        new(true, @"HID\VID_1FF7&PID_0F33&REV_0450&MI_06", "Chip 982", DeviceType.Hid, IngestType.Chip),
        new(true, @"HID\VID_1FF7&PID_0F33&REV_0310&MI_06", "Chip 3588", DeviceType.Hid, IngestType.Chip),

        // Chip Audio
        new(false, @"USB\VID_1FF7&PID_0F33&REV_0450&MI_02", "Chip 982", DeviceType.Audio, IngestType.Chip),
        new(false, @"USB\VID_1FF7&PID_0F33&REV_0310&MI_02", "Chip 3588", DeviceType.Audio, IngestType.Chip),

        // Chip Video
        new(false, @"USB\VID_1FF7&PID_0F33&REV_0450&MI_00", "Chip 982", DeviceType.Video, IngestType.Chip),
        new(false, @"USB\VID_1FF7&PID_0F33&REV_0310&MI_00", "Chip 3588", DeviceType.Video, IngestType.Chip),

        // ---------------------------------------------------------------------

        // ExceedShare
        // HID
        //
        // SOLLEVO DT12PA: Vendor ID: VID_1FF7, Product ID: PID_0F75
        // 3588 DEBUG: MI_02, REV_0310
        new(true, @"HID\VID_1FF7&PID_0F75&REV_0310&MI_02", "SOLLEVO DT12PA", DeviceType.Hid, IngestType.ExceedShare),

        // SOLLEVO DT12PC: Vendor ID: VID_1FF7, Product ID: PID_0F83
        // 3588 DEBUG: MI_02, REV_0310
        new(true, @"HID\VID_1FF7&PID_0F83&REV_0310&MI_02", "SOLLEVO DT12PC", DeviceType.Hid, IngestType.ExceedShare),

        // SOLLEVO DT12PD: Vendor ID: VID_1FF7, Product ID: PID_0F84
        // 3588 DEBUG: MI_02, REV_0310
        new(true, @"HID\VID_1FF7&PID_0F84&REV_0310&MI_02", "SOLLEVO DT12PD", DeviceType.Hid, IngestType.ExceedShare),

        // SyvoMex DT12PE: Vendor ID: VID_0543, Product ID: PID_A038
        // 3588 DEBUG: MI_02, REV_0310
        new(true, @"HID\VID_0543&PID_A038&REV_0310&MI_02", "SyvoMex DT12PE", DeviceType.Hid, IngestType.ExceedShare),

        // Renvelia DT12PB: Vendor ID: VID_14ED, Product ID: PID_29B7
        // 3588 DEBUG: MI_02, REV_0310
        new(true, @"HID\VID_14ED&PID_29B7&REV_0310&MI_02", "Renvelia DT12PB", DeviceType.Hid, IngestType.ExceedShare),

        // Audio
        //
        // SOLLEVO DT12PA: Vendor ID: VID_1FF7, Product ID: PID_0F75
        // 3588 DEBUG: MI_03, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F75&REV_0310&MI_03", "SOLLEVO DT12PA", DeviceType.Audio, IngestType.ExceedShare),

        // SOLLEVO DT12PC: Vendor ID: VID_1FF7, Product ID: PID_0F83
        // 3588 DEBUG: MI_03, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F83&REV_0310&MI_03", "SOLLEVO DT12PC", DeviceType.Audio, IngestType.ExceedShare),

        // SOLLEVO DT12PD: Vendor ID: VID_1FF7, Product ID: PID_0F84
        // 3588 DEBUG: MI_03, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F84&REV_0310&MI_03", "SOLLEVO DT12PD", DeviceType.Audio, IngestType.ExceedShare),

        // SyvoMex DT12PE: Vendor ID: VID_0543, Product ID: PID_A038
        // 3588 DEBUG: MI_03, REV_0310
        new(false, @"USB\VID_0543&PID_A038&REV_0310&MI_03", "SyvoMex DT12PE", DeviceType.Audio, IngestType.ExceedShare),

        // Renvelia DT12PB: Vendor ID: VID_14ED, Product ID: PID_29B7
        // 3588 DEBUG: MI_03, REV_0310
        new(false, @"USB\VID_14ED&PID_29B7&REV_0310&MI_03", "Renvelia DT12PB", DeviceType.Audio, IngestType.ExceedShare),

        // Video
        //
        // SOLLEVO DT12PA: Vendor ID: VID_1FF7, Product ID: PID_0F75
        // 3588 DEBUG: MI_07, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F75&REV_0310&MI_07", "SOLLEVO DT12PA", DeviceType.Video, IngestType.ExceedShare),

        // SOLLEVO DT12PC: Vendor ID: VID_1FF7, Product ID: PID_0F83
        // 3588 DEBUG: MI_07, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F83&REV_0310&MI_07", "SOLLEVO DT12PC", DeviceType.Video, IngestType.ExceedShare),

        // SOLLEVO DT12PD: Vendor ID: VID_1FF7, Product ID: PID_0F84
        // 3588 DEBUG: MI_07, REV_0310
        new(false, @"USB\VID_1FF7&PID_0F84&REV_0310&MI_07", "SOLLEVO DT12PD", DeviceType.Video, IngestType.ExceedShare),

        // SyvoMex DT12PE: Vendor ID: VID_0543, Product ID: PID_A038
        // 3588 DEBUG: MI_07, REV_0310
        new(false, @"USB\VID_0543&PID_A038&REV_0310&MI_07", "SyvoMex DT12PE", DeviceType.Video, IngestType.ExceedShare),

        // Renvelia DT12PB: Vendor ID: VID_14ED, Product ID: PID_29B7
        // 3588 DEBUG: MI_07, REV_0310
        new(false, @"USB\VID_14ED&PID_29B7&REV_0310&MI_07", "Renvelia DT12PB", DeviceType.Video, IngestType.ExceedShare),
    ]);

    /// <summary>
    /// Set once in the static constructor and never changed afterwards, so every device lookup runs
    /// the same query.
    /// </summary>
    public static readonly string IngestDeviceAqs;

    /// <summary>
    /// Builds the query as "present AND (video group OR audio group OR HID group)". Each group
    /// requires the device setup class that fits its type and at least one HardwareIds "contains"
    /// match from the table.
    /// </summary>
    static IngestHelper()
    {
        StringBuilder builder = new();
        builder.AppendLine("(System.Devices.Present:=System.StructuredQueryType.Boolean#True) AND");
        builder.AppendLine("(");

        // Groups are written in a fixed order: video, audio, then HID. Only the HID group closes
        // without a trailing OR, which is why the else branch below has to strip one.
        var videoIdList = IngestDeviceHardwareIds.Where(d => d.DeviceType == DeviceType.Video).ToList();
        if (videoIdList.Any())
        {
            builder.AppendLine("  (");
            builder.AppendLine(
                $"    (System.Devices.ClassGuid:=\"{GUID_DEVCLASS_CAMERA:B}\") AND");
            builder.AppendLine("    (");
            foreach (var d in videoIdList)
                builder.AppendLine($"      (System.Devices.HardwareIds:~~\"{d.HardwareId}\") OR");
            // AppendLine ends each line with the two-character newline used on Windows. Length - 4
            // then points at the O of the last " OR", so the three removed characters are "OR" and
            // the carriage return, and the space and line feed stay.
            builder.Remove(builder.Length - 4, 3); // 移除最后一个"OR"
            builder.AppendLine("    )");
            builder.AppendLine("  ) OR");
        }

        var audioIdList = IngestDeviceHardwareIds.Where(d => d.DeviceType == DeviceType.Audio).ToList();
        if (audioIdList.Any())
        {
            builder.AppendLine("  (");
            builder.AppendLine(
                $"    (System.Devices.ClassGuid:=\"{GUID_DEVCLASS_MEDIA:B}\") AND");
            builder.AppendLine("    (");
            foreach (var ad in audioIdList)
                builder.AppendLine($"      (System.Devices.HardwareIds:~~\"{ad.HardwareId}\") OR");
            builder.Remove(builder.Length - 4, 3); // 移除最后一个"OR"
            builder.AppendLine("    )");
            builder.AppendLine("  ) OR");
        }

        var hidIdList = IngestDeviceHardwareIds.Where(d => d.DeviceType == DeviceType.Hid).ToList();
        if (hidIdList.Any())
        {
            builder.AppendLine("  (");
            builder.AppendLine(
                $"    (System.Devices.ClassGuid:=\"{GUID_DEVCLASS_HIDCLASS:B}\") AND");
            builder.AppendLine("    (");
            foreach (var h in hidIdList)
                builder.AppendLine($"      (System.Devices.HardwareIds:~~\"{h.HardwareId}\") OR");
            builder.Remove(builder.Length - 4, 3); // 移除最后一个"OR"
            builder.AppendLine("    )");
            builder.AppendLine("  )");
        }
        else
        {
            // With no HID entries, the previous group still ends in "  ) OR". This removes that
            // dangling OR so the outer parentheses close on a valid expression.
            builder.Remove(builder.Length - 4, 3); // 移除最后一个"OR"
        }

        builder.AppendLine(")");

        IngestDeviceAqs = builder.ToString();
        Logger.Info("IngestDeviceAqs: " + IngestDeviceAqs);
    }

    /// <summary>
    /// 切换采集信号
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static async Task<bool> SwitchIngestAsync(IngestType type)
    {
        // Only these three values are accepted, so None and any value with several flags combined
        // are rejected before any work is done.
        if (type is not (IngestType.Intel or IngestType.Chip or IngestType.ExceedShare))
            throw new ArgumentException($"Invalid ingest type: {type}");

        bool restart = false;
        // An elevated process writes the registry and changes the devices itself. Otherwise the
        // request goes over the pipe, and a failed response becomes an exception rather than a
        // false return.
        if (SessionHelper.IsRunningAsAdministrator())
        {
            restart = await SaveSwitchIngestTypeAsync(type);
        }
        else
        {
            var resp = await PipeClient.SendRequestAsync(new("Ingest_SwitchIngestType", null)
            {
                Data = (int)type
            }, 30_000);
            if (!resp.Success)
                throw new InvalidOperationException("Switch ingest failed: " + resp.Message);

            // The reply's Data holds the restart flag. A reply with no Data is read as no restart
            // needed.
            restart = resp.Data?.GetValue<bool>() ?? false;
        }

        return restart;
    }

    /// <summary>
    /// 获取采集信号状态
    /// </summary>
    /// <returns></returns>
    public static async Task<IngestStatus> GetIngestStatusAsync()
    {
        // Both values start as None. If the query finds nothing or fails, the status reports no
        // current type, no supported type and no restart.
        var currentType = IngestType.None;
        var supportedType = IngestType.None;

        var hasNeedRestart = false;
        // Devices are grouped by capture path. A path counts as supported as soon as any of its
        // devices is present.
        foreach (var group in (await GetIngestDevicesAsync()).GroupBy(d => d.IngestType))
        {
            if (!group.Any()) continue;

            supportedType |= group.Key;

            // A path is current only when every device in it is enabled. If several paths qualify,
            // the last group wins, and GroupBy orders groups by the first device found for each.
            var results = group.Select(d => GetDeviceStatus(d.DeviceId));
            if (results.All(r => r.enabled))
                currentType = group.Key;

            // One device of any path that is waiting for a restart is enough to set the restart
            // flag.
            if (results.Any(r => r.needRestart))
                hasNeedRestart = true;
        }

        return new(currentType, supportedType, hasNeedRestart);
    }

    /// <summary>
    /// 保存切换采集信号
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static async Task<bool> SaveSwitchIngestTypeAsync(IngestType type)
    {
        Logger.Info($"Switch ingest type: {type}");

        // Checks the type again because this method is also the direct entry point for the
        // elevated side, where it does not pass through SwitchIngestAsync.
        if (type is not (IngestType.Intel or IngestType.Chip or IngestType.ExceedShare))
            throw new ArgumentException($"Invalid ingest type: {type}");

        // 更新注册表
        Logger.Info("Update ingest type to registry");
        using RegistryKey? software = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        using RegistryKey key = software.CreateSubKey(@"SOFTWARE\SOLLEVO\AlignSetting\Ingest", true);
        // The chosen type is stored in the 64-bit HKLM view before any device is touched. If the
        // device switch then throws, the stored type has still changed.
        key.SetValue("IngestType", (int)type, RegistryValueKind.DWord);

        // 更新采集信号
        var restart = await SwitchIngestDeviceAsync(type);
        Logger.Info($"Switch ingest type to `{type}` success");
        return restart;
    }

    /// <summary>
    /// Enables the devices of the chosen path and disables the devices of every other path. A path
    /// whose devices are not present is skipped. The result is true if any device change needs a
    /// restart. An exception from one device stops the remaining paths.
    /// </summary>
    public static async ValueTask<bool> SwitchIngestDeviceAsync(IngestType type)
    {
        bool restart1 = false, restart2 = false, restart3 = false;

        var devices = await GetIngestDevicesAsync();

        // 启用|禁用Intel采集
        var intelDevices = devices.Where(a => a.IngestType == IngestType.Intel).ToList();
        // Example: if the chosen type is Chip, every device of this group is disabled. The group
        // only reports a restart if one of those disable calls does.
        if (intelDevices.Count > 0)
        {
            // Every Intel device is enabled only when Intel is chosen and disabled otherwise;
            // a restart reported by any device is kept.
            restart1 = intelDevices.Select(a => EnableDeviceByCfgmgr32(a.DeviceId, type == IngestType.Intel)).ToList().Any(r => r);

            // Choosing this path always asks for a restart, even when every device was already
            // enabled.
            if (type == IngestType.Intel)
            {
                Logger.Info("Enable hdmi mipi camera, need restart to take effect");
                restart1 = true;
            }
        }

        // 启用|禁用Chip采集
        var chipDevices = devices.Where(a => a.IngestType == IngestType.Chip).ToList();
        if (chipDevices.Count > 0)
        {
            // The service setting and process are changed before the Chip devices are enabled or
            // disabled.
            EnableShare(type == IngestType.Chip);
            // ToList makes every device change run before Any is checked. Without it, Any would
            // stop at the first true value and skip the remaining devices.
            IEnumerable<bool> chipRestart = chipDevices.Select(a => { return EnableDeviceByCfgmgr32(a.DeviceId, type == IngestType.Chip); }).ToList();
            restart2 = chipRestart.Any(a => a);
        }

        // 启用|禁用ExceedShare采集
        var exceedShareDevices = devices.Where(a => a.IngestType == IngestType.ExceedShare).ToList();
        if (exceedShareDevices.Count > 0)
        {
            // Same pattern as the Chip group: ToList makes every device change run before the
            // restart flags are combined.
            IEnumerable<bool> chipRestart = exceedShareDevices.Select(a =>
            {
                return EnableDeviceByCfgmgr32(a.DeviceId, type == IngestType.ExceedShare);
            }).ToList();
            restart3 = chipRestart.Any(a => a);
        }

        return restart1 || restart2 || restart3;
    }

    /// <summary>
    /// Runs the query and returns one entry per table match on each found device. A device whose
    /// hardware IDs match several table rows yields several entries with the same DeviceId.
    /// </summary>
    private static async ValueTask<List<IngestDeviceId>> GetIngestDevicesAsync()
    {
        var devices = new List<IngestDeviceId>();

        try
        {
            // Only the hardware ID list and the problem flag are requested. The problem flag is
            // only logged here; the real enabled state is read later from the device node.
            var dInfos = await DeviceInformation.FindAllAsync(IngestDeviceAqs,
                new[] { "System.Devices.HardwareIds", "System.Devices.DeviceHasProblem" },
                DeviceInformationKind.Device);

            Logger.Info($"Found the ingest device count: {dInfos.Count()}");
            foreach (var dInfo in dInfos)
            {
                var hardwareIds = dInfo.Properties["System.Devices.HardwareIds"] as string[];
                var hasProblem = (bool)dInfo.Properties["System.Devices.DeviceHasProblem"];
                Logger.Info($"{dInfo.Id}->HasProblem:{hasProblem}, HardwareIds: {string.Join(' ', hardwareIds!)}");
                // The query matches with "contains", so the exact match is done here. Table IDs
                // are compared with the device's IDs ignoring case, and IntersectBy keeps each
                // table entry at most once per device.
                devices.AddRange(IngestDeviceHardwareIds.IntersectBy(hardwareIds!, a => a.HardwareId,
                        StringComparer.OrdinalIgnoreCase)
                    .Select(a => new IngestDeviceId(dInfo.Id, a.Remark, a.DeviceType, a.IngestType)));
            }
        }
        catch (Exception x)
        {
            // Any failure is only logged, so callers receive whatever devices were collected
            // before it, which may be an empty list.
            Logger.Error($"Get ingest id error: {x}");
        }

        devices.ForEach(a =>
        {
            Logger.Info(
                $"Ingest device: {a.DeviceId}, type: {a.DeviceType}, it: {a.IngestType}, remark: {a.Remark}");
        });

        return devices;
    }

    /// <summary>
    /// Enables or disables one device node by instance ID and returns whether it needs a restart.
    /// Returns early when the node is already in the requested state. Throws if the node cannot be
    /// located or read, or if the change fails without a pending restart.
    /// </summary>
    public static bool EnableDeviceByCfgmgr32(string deviceId, bool enable)
    {
        var ret = CR_SUCCESS;
        uint pdnDevInst;
        unsafe
        {
            fixed (char* deviceIdPtr = deviceId)
            {
                // NOVALIDATION lets the node be located even when the device is not currently
                // present.
                ret = CM_Locate_DevNode(out pdnDevInst, deviceIdPtr,
                    Windows.Win32.Devices.DeviceAndDriverInstallation.CM_LOCATE_DEVNODE_FLAGS.
                        CM_LOCATE_DEVNODE_NOVALIDATION);
            }
        }

        if (ret != CR_SUCCESS)
            throw new InvalidOperationException($"CM_Locate_DevNode failed with deviceId: {deviceId}, ret: {ret}");

        ret = CM_Get_DevNode_Status(out var pulStatus, out var pulProblem, pdnDevInst, 0);
        if (ret != CR_SUCCESS)
            throw new InvalidOperationException($"CM_Get_DevNode_Status failed with deviceId: {deviceId}, ret: {ret}");

        Logger.Info($"{deviceId}->status: {pulStatus}, problem: {pulProblem}");
        // A device counts as enabled unless it has a problem and that problem is "disabled". A
        // device with any other problem code still counts as enabled.
        var isDeviceOk = (pulStatus & DN_HAS_PROBLEM) == 0 ||
                         !(pulProblem == Windows.Win32.Devices.DeviceAndDriverInstallation.CM_PROB.CM_PROB_DISABLED);
        // In cfg.h, DN_LIAR has the same value as DN_NEED_RESTART, so this bit marks a node that
        // is waiting for a restart.
        var needRestart = (pulStatus & DN_LIAR) != 0;

        if (enable)
        {
            if (isDeviceOk)
            {
                Logger.Info(deviceId + " already enabled");
                return needRestart;
            }

            // 启用
            ret = CM_Enable_DevNode(pdnDevInst, 0);
            Logger.Info($"Enable `{deviceId}`, ret: {ret}");
        }
        else
        {
            if (!isDeviceOk)
            {
                Logger.Info(deviceId + " already disabled");
                return needRestart;
            }

            // 禁用
            if (needRestart)
            {
                Logger.Info(deviceId + " need reboot");
                return needRestart;
            }

            ret = CM_Disable_DevNode(pdnDevInst, 12);
            Logger.Info($"Disable `{deviceId}`, ret: {ret}");
        }

        // The status is read again after the change so that a restart the change itself caused is
        // detected. A failure here is only logged.
        var statusRet = CM_Get_DevNode_Status(out pulStatus, out pulProblem, pdnDevInst, 0);
        if (statusRet == CR_SUCCESS)
        {
            Logger.Info($"{deviceId}->new status: {pulStatus}, problem: {pulProblem}");
        }
        else
        {
            Logger.Error($"New get status failed with deviceId: {deviceId}, ret: {statusRet}");
        }

        // Example: if the disable call fails but the node now needs a restart, the method returns
        // true instead of throwing. It throws only when the call failed and no restart is pending.
        needRestart = pulStatus.HasFlag(DN_LIAR);
        if (needRestart)
            Logger.Info(deviceId + " need reboot to ok");
        else if (ret != CR_SUCCESS)
            throw new InvalidOperationException(
                $"{(enable ? "Enable" : "Disable")} failed with deviceId: {deviceId}, ret: {ret}");

        Logger.Info((enable ? "Enable" : "Disable") + " success with deviceId: " + deviceId);

        return needRestart;
    }

    /// <summary>
    /// Turns the external share service on or off through its registry value and, on disable, ends
    /// any running process with that name. All errors are logged and swallowed, so the device
    /// switch goes on regardless.
    /// </summary>
    private static void EnableShare(bool enable)
    {
        try
        {
            Logger.Info((enable ? "Enable" : "Disable") + " ExceedShareServer");
            // Registry.GetValue returns null when the key or value is missing, and "as int?" also
            // gives null for a value that is not a DWORD. In both cases nothing is written.
            int? value = Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Defender\\ExceedShareServer",
                "enable", null) as int?;
            if (value is null)
            {
                Logger.Info("ExceedShareServer not found from szGuarder registry");
                return;
            }

            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Defender\\ExceedShareServer",
                "enable", enable ? 1 : 0, RegistryValueKind.DWord);

            if (!enable)
            {
                var processes = System.Diagnostics.Process.GetProcessesByName("ExceedShareServer");
                Logger.Info($"Found ExceedShareServer process count: {processes.Length}");
                // Each process is ended on its own, so a failure to end one is logged and the loop
                // still tries the rest.
                foreach (var p in processes)
                {
                    Logger.Info($"Kill ExceedShareServer process: {p.Id}");
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Kill ExceedShareServer process error: {e}");
                    }
                }
                Logger.Info("Kill All ExceedShareServer complete");
            }

            Logger.Info((enable ? "Enable" : "Disable") + " ExceedShareServer success");
        }
        catch (Exception e)
        {
            Logger.Error($"EnableShare error: {e}");
        }
    }


    /// <summary>
    /// Reads the same enabled test and restart bit as EnableDeviceByCfgmgr32 but changes nothing.
    /// Any failure is logged and gives (false, false), which makes the whole path count as not
    /// current in GetIngestStatusAsync.
    /// </summary>
    private static (bool enabled, bool needRestart) GetDeviceStatus(string deviceId)
    {
        Logger.Info("Get device status: " + deviceId);
        var ok = false;
        var needRestart = false;
        try
        {
            unsafe
            {
                fixed (char* deviceIdPtr = deviceId)
                {
                    var ret = CM_Locate_DevNode(out var pdnDevInst, deviceIdPtr,
                        Windows.Win32.Devices.DeviceAndDriverInstallation.CM_LOCATE_DEVNODE_FLAGS
                            .CM_LOCATE_DEVNODE_NOVALIDATION);
                    if (ret != CR_SUCCESS)
                        throw new InvalidOperationException(
                            $"CM_Locate_DevNode failed with deviceId: {deviceId}, ret: {ret}");

                    ret = CM_Get_DevNode_Status(out var pulStatus, out var pulProblem, pdnDevInst, 0);
                    if (ret != CR_SUCCESS)
                        throw new InvalidOperationException(
                            $"CM_Get_DevNode_Status failed with deviceId: {deviceId}, ret: {ret}");

                    Logger.Info($"{deviceId}->status: {pulStatus}, problem: {pulProblem}");
                    // Same rule as in EnableDeviceByCfgmgr32: only a "disabled" problem code makes
                    // the device count as not enabled.
                    ok = (pulStatus & DN_HAS_PROBLEM) == 0 ||
                         !(pulProblem == Windows.Win32.Devices.DeviceAndDriverInstallation.CM_PROB.CM_PROB_DISABLED);
                    needRestart = (pulStatus & DN_LIAR) != 0;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"GetDeviceStatus({deviceId}) error: {ex}");
        }

        return (ok, needRestart);
    }
}
