/*
 * Named one-byte command ids, each paired with an uppercase label and published as static
 * read-only instances, so code can pass a typed command instead of a bare number. All instances
 * are built once, in textual order, when the class is first touched, and none depends on another.
 * The table runs in ascending ExpansionId from 1 to 117 with gaps. The public constructor lets a
 * caller form a command for any other byte value. Equality is by reference, because Equals is not
 * overridden.
 */
namespace IXRIRIX.Common.Sytazo;

/// <summary>
/// Immutable once built: both properties are get-only and set only by the constructor, so callers
/// cannot alter the shared static instances.
/// </summary>
public class XuExpansionCommand
{
    /// <summary>
    /// Raw command number; being a byte it can only hold 0 to 255, and the listed instances use 1
    /// to 117.
    /// </summary>
    public byte ExpansionId { get; }

    /// <summary>
    /// Uppercase label kept alongside the id; it is not a unique key, since EptzZoom and EptzZoom2
    /// both hold "EPTZ_ZOOM".
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Stores both arguments unchanged, with no range, duplicate or null checks, so a command built
    /// here can repeat an existing id or label. Two instances built from the same pair are still
    /// distinct objects, so matching a raw value against this table should compare ExpansionId
    /// rather than references.
    /// </summary>
    public XuExpansionCommand(byte expansionId, string name)
    {
        ExpansionId = expansionId;
        Name = name;
    }

    /// <summary>
    /// First entry of the table; from here ids rise by one per line up to 42 with no gaps, so any
    /// new entry in that stretch would reuse an existing id.
    /// </summary>
    public static readonly XuExpansionCommand AudioNr = new XuExpansionCommand(1, "AUDIO_NR");
    public static readonly XuExpansionCommand AudioChannel = new XuExpansionCommand(2, "AUDIO_CHANNEL");
    public static readonly XuExpansionCommand AfAutoEnable = new XuExpansionCommand(3, "AF_AUTO_ENABLE");
    public static readonly XuExpansionCommand AfFocusStatus = new XuExpansionCommand(4, "AF_FOCUS_STATUS");
    public static readonly XuExpansionCommand ExtPowerLinePower = new XuExpansionCommand(5, "EXT_POWER_LINE_POWER");
    public static readonly XuExpansionCommand CameraName = new XuExpansionCommand(6, "CAMERA_NAME");
    public static readonly XuExpansionCommand MicName = new XuExpansionCommand(7, "MIC_NAME");
    public static readonly XuExpansionCommand VideoRatio = new XuExpansionCommand(8, "VIDEO_RATIO");
    public static readonly XuExpansionCommand ImageNr = new XuExpansionCommand(9, "IMAGE_NR");
    public static readonly XuExpansionCommand Rotation = new XuExpansionCommand(10, "ROTATION");
    public static readonly XuExpansionCommand Mirror = new XuExpansionCommand(11, "MIRROR");
    public static readonly XuExpansionCommand MicNr = new XuExpansionCommand(12, "MIC_NR");
    public static readonly XuExpansionCommand NpuVer = new XuExpansionCommand(13, "NPU_VER");
    public static readonly XuExpansionCommand AiMode = new XuExpansionCommand(14, "AI_MODE");
    public static readonly XuExpansionCommand EptzMove = new XuExpansionCommand(15, "EPTZ_MOVE");
    public static readonly XuExpansionCommand EptzZoom = new XuExpansionCommand(16, "EPTZ_ZOOM");
    public static readonly XuExpansionCommand LedTestEnable = new XuExpansionCommand(17, "LED_TEST_ENABLE");
    public static readonly XuExpansionCommand SetBurnTime = new XuExpansionCommand(18, "SET_BURN_TIME");
    public static readonly XuExpansionCommand FactoryReset = new XuExpansionCommand(19, "FACTORY_RESET");
    public static readonly XuExpansionCommand GetKeyTestResults = new XuExpansionCommand(20, "GET_KEY_TEST_RESULTS");
    public static readonly XuExpansionCommand CameraPidVid = new XuExpansionCommand(21, "CAMERA_PID_VID");
    public static readonly XuExpansionCommand MicPidVid = new XuExpansionCommand(22, "MIC_PID_VID");
    public static readonly XuExpansionCommand EptzEnable = new XuExpansionCommand(23, "EPTZ_ENABLE");
    public static readonly XuExpansionCommand EptzMoveBorder = new XuExpansionCommand(24, "EPTZ_MOVE_BORDER");
    public static readonly XuExpansionCommand GetDevCapabilities = new XuExpansionCommand(25, "GET_DEV_CAPABILITES");
    public static readonly XuExpansionCommand CameraOutputBlack = new XuExpansionCommand(26, "CAMERA_OUTPUT_BLACK");
    public static readonly XuExpansionCommand MenuMirror = new XuExpansionCommand(27, "MENU_MIRROR");
    public static readonly XuExpansionCommand KeySensitivityTestResults = new XuExpansionCommand(28, "KEY_SENSITIVITY_TEST_RESULTS");
    public static readonly XuExpansionCommand KeySensitivityTestEnable = new XuExpansionCommand(29, "KEY_SENSITIVITY_TEST_ENABLE");
    public static readonly XuExpansionCommand GetEptzLimitStatus = new XuExpansionCommand(30, "GET_EPTZ_LIMIT_STATUS");
    /// <summary>
    /// Id 31 carries the same Name as EptzZoom (id 16), and only ExpansionId tells the two apart,
    /// so any mapping keyed by Name cannot hold both entries.
    /// </summary>
    public static readonly XuExpansionCommand EptzZoom2 = new XuExpansionCommand(31, "EPTZ_ZOOM");
    public static readonly XuExpansionCommand EptzTilt = new XuExpansionCommand(32, "EPTZ_TILT");
    public static readonly XuExpansionCommand EptzPan = new XuExpansionCommand(33, "EPTZ_PAN");
    public static readonly XuExpansionCommand SetEnableStream = new XuExpansionCommand(34, "SET_ENABLE_STREAM");
    public static readonly XuExpansionCommand SetExposureMode = new XuExpansionCommand(35, "SET_EXPOSURE_MODE");
    public static readonly XuExpansionCommand SetExposureCompensationLevel = new XuExpansionCommand(36, "SET_EXPOSURE_COMPENSATION_LEVEL");
    public static readonly XuExpansionCommand SetExposureGainLimit = new XuExpansionCommand(37, "SET_EXPOSURE_GAIN_LIMIT");
    public static readonly XuExpansionCommand SetWhitebalancemMode = new XuExpansionCommand(38, "SET_WHITEBALANCEM_MODE");
    public static readonly XuExpansionCommand SetWhitebalancemRed = new XuExpansionCommand(39, "SET_WHITEBALANCEM_RED");
    public static readonly XuExpansionCommand SetWhitebalancemBlue = new XuExpansionCommand(40, "SET_WHITEBALANCEM_BLUE");
    public static readonly XuExpansionCommand ImageStyle = new XuExpansionCommand(41, "IMAGE_STYLE");
    public static readonly XuExpansionCommand Whitebalance = new XuExpansionCommand(42, "WHITEBALANCE");
    /// <summary>
    /// No instance is defined for ids 43 to 45; the table resumes at 46.
    /// </summary>
    public static readonly XuExpansionCommand CameraRotateDirection = new XuExpansionCommand(46, "CAMERA_ROTATE_DIRECTION");
    public static readonly XuExpansionCommand CameraFocusMode = new XuExpansionCommand(47, "CAMERA_FOCUS_MODE");
    public static readonly XuExpansionCommand ExposureGain = new XuExpansionCommand(48, "EXPOSURE_GAIN");
    public static readonly XuExpansionCommand ExposureBrightness = new XuExpansionCommand(49, "EXPOSURE_BRIGHTNESS");
    /// <summary>
    /// Ids 50 to 52 have no entry here.
    /// </summary>
    public static readonly XuExpansionCommand ImageGamma = new XuExpansionCommand(53, "IMAGE_GAMMA");
    /// <summary>
    /// The table jumps from 53 to 63, leaving 54 to 62 without an instance.
    /// </summary>
    public static readonly XuExpansionCommand CamModel = new XuExpansionCommand(63, "CAM_MODEL");
    public static readonly XuExpansionCommand ResetDefaultParameters = new XuExpansionCommand(64, "RESET_DEFAULT_PARAMETERS");
    public static readonly XuExpansionCommand DeviceName = new XuExpansionCommand(65, "DEVICE_NAME");
    public static readonly XuExpansionCommand EptzPosition = new XuExpansionCommand(66, "EPTZ_POSITION");
    public static readonly XuExpansionCommand GoEptzPosition = new XuExpansionCommand(67, "GO_EPTZ_POSITION");
    public static readonly XuExpansionCommand ResetFactoryParameters = new XuExpansionCommand(68, "RESET_FACTORY_PARAMETERS");
    public static readonly XuExpansionCommand ZoomSave = new XuExpansionCommand(69, "ZOOM_SAVE");
    /// <summary>
    /// Ids 70 and 71 are skipped before this entry, and 73 after it.
    /// </summary>
    public static readonly XuExpansionCommand Backlight = new XuExpansionCommand(72, "BACKLIGHT");
    public static readonly XuExpansionCommand MeteringPosition = new XuExpansionCommand(74, "METERING_POSITION");
    public static readonly XuExpansionCommand DynamicRange = new XuExpansionCommand(75, "DYNAMIC_RANGE");
    public static readonly XuExpansionCommand Aperture = new XuExpansionCommand(76, "APERTURE");
    public static readonly XuExpansionCommand Shutter = new XuExpansionCommand(77, "SHUTTER");
    public static readonly XuExpansionCommand ImageBlackAndWhiteMode = new XuExpansionCommand(78, "IMAGE_BLACK_AND_WHITE_MODE");
    public static readonly XuExpansionCommand PanTiltDepthOfFieldRatio = new XuExpansionCommand(79, "PAN_TILT_DEPTH_OF_FIELD_RATIO");
    public static readonly XuExpansionCommand PtzFocusArea = new XuExpansionCommand(80, "PTZ_FOCUS_AREA");
    public static readonly XuExpansionCommand PtzFocusSensitivity = new XuExpansionCommand(81, "PTZ_FOCUS_SENSITIVITY");
    public static readonly XuExpansionCommand PtzInfoDisplay = new XuExpansionCommand(82, "PTZ_INFO_DISPLAY");
    public static readonly XuExpansionCommand PtzFreeImgWhenSetPreset = new XuExpansionCommand(83, "PTZ_FREE_IMG_WHEN_SET_PRESET");
    public static readonly XuExpansionCommand PtzDigitalZoomRatio = new XuExpansionCommand(84, "PTZ_DIGITAL_ZOOM_RATIO");
    public static readonly XuExpansionCommand PtzPresetMoveSpeed = new XuExpansionCommand(85, "PTZ_PRESET_MOVE_SPEED");
    public static readonly XuExpansionCommand PtzPresetFocusSpeed = new XuExpansionCommand(86, "PTZ_PRESET_FOCUS_SPEED");
    public static readonly XuExpansionCommand Dnoise2d = new XuExpansionCommand(87, "DNOISE_2D");
    public static readonly XuExpansionCommand Dnoise3d = new XuExpansionCommand(88, "DNOISE_3D");
    public static readonly XuExpansionCommand OsdLanguage = new XuExpansionCommand(89, "OSD_LANGUAGE");
    public static readonly XuExpansionCommand PtzAutomaticPatrol = new XuExpansionCommand(90, "PTZ_AUTOMATIC_PATROL");
    public static readonly XuExpansionCommand PtzAutomaticPatrolPeriod = new XuExpansionCommand(91, "PTZ_AUTOMATIC_PATROL_PERIOD");
    public static readonly XuExpansionCommand AutomaticInversion = new XuExpansionCommand(92, "AUTOMATIC_INVERSION");
    public static readonly XuExpansionCommand UsbDataMode = new XuExpansionCommand(93, "USB_DATA_MODE");
    public static readonly XuExpansionCommand H264Enable = new XuExpansionCommand(94, "H264_ENABLE");
    /// <summary>
    /// Id 95 has no entry; the run resumes at 96.
    /// </summary>
    public static readonly XuExpansionCommand Protocal = new XuExpansionCommand(96, "PROTOCAL");
    public static readonly XuExpansionCommand ViscaAddress = new XuExpansionCommand(97, "VISCA_ADDRESS");
    public static readonly XuExpansionCommand ViscaAddressFix = new XuExpansionCommand(98, "VISCA_ADDRESS_FIX");
    public static readonly XuExpansionCommand NetworkingMode = new XuExpansionCommand(99, "NETWORKING_MODE");
    public static readonly XuExpansionCommand Baudrate = new XuExpansionCommand(100, "BAUDRATE");
    public static readonly XuExpansionCommand PDAddr = new XuExpansionCommand(101, "P_D_ADDR");
    public static readonly XuExpansionCommand PPAddr = new XuExpansionCommand(102, "P_P_ADDR");
    /// <summary>
    /// Id 103 is skipped; from here ids rise by one with no gaps to the end.
    /// </summary>
    public static readonly XuExpansionCommand PowerMode = new XuExpansionCommand(104, "POWER_MODE");
    public static readonly XuExpansionCommand PtzDeletePreset = new XuExpansionCommand(105, "PTZ_DELETE_PRESET");
    public static readonly XuExpansionCommand SetPtzMoveToCenter = new XuExpansionCommand(106, "SET_PTZ_MOVE_TO_CENTER");
    public static readonly XuExpansionCommand AdjustTracingTarget = new XuExpansionCommand(107, "ADJUST_TRACING_TARGET");
    public static readonly XuExpansionCommand RemoteControlAddr = new XuExpansionCommand(108, "REMOTE_CONTROL_ADDR");
    public static readonly XuExpansionCommand ResetToDefaultIp = new XuExpansionCommand(109, "RESET_TO_DEFAULT_IP");
    public static readonly XuExpansionCommand AdjustFocus = new XuExpansionCommand(110, "ADJUST_FOCUS");
    public static readonly XuExpansionCommand VoicetrackingSensitivity = new XuExpansionCommand(111, "VOICETRACKING_SENSITIVITY");
    public static readonly XuExpansionCommand Contrast = new XuExpansionCommand(112, "CONTRAST");
    public static readonly XuExpansionCommand Saturation = new XuExpansionCommand(113, "SATURATION");
    public static readonly XuExpansionCommand Sharpness = new XuExpansionCommand(114, "SHARPNESS");
    public static readonly XuExpansionCommand Brightness = new XuExpansionCommand(115, "BRIGHTNESS");
    public static readonly XuExpansionCommand ConformTracingTarget = new XuExpansionCommand(116, "CONFORM_TRACING_TARGET");
    /// <summary>
    /// Highest id in the table, 117; a new command with a larger byte value keeps the ascending
    /// order if it is added below this line.
    /// </summary>
    public static readonly XuExpansionCommand SetVoiceTrackingSpeed = new XuExpansionCommand(117, "SET_VOICE_TRACKING_SPEED");
}
