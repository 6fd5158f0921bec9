namespace IXRIRIX.Common;

/// <summary>
/// 网关协议常量
/// </summary>
public static class Udi
{
    /// <summary>
    /// 获取整机sn接口URL
    /// </summary>
    public const string DeviceMachineSnUrl = "/v1/device/sn/machine";

    /// <summary>
    /// 获取设备产品型号接口URL
    /// </summary>
    public const string DeviceProductModelUrl = "/v1/device/product/model";
    /// <summary>
    /// 获取UPS内置信息
    /// </summary>
    public const string UpsInformationUrl = "/v1/ups/internal/information";

    /// <summary>
    /// 获取和设置屏幕背光亮度
    /// </summary>
    public const string DisplayBackLightUrl = "/v1/picture/backlight/current";

    /// <summary>
    /// 获取和设置屏幕对比度
    /// </summary>
    public const string DisplayContrastUrl = "/v1/picture/contrast";

    /// <summary>
    /// 获取和设置屏幕图像模式
    /// </summary>
    public const string DisplayPictureModeUrl = "/v1/picture/picturemode";

    /// <summary>
    /// 获取屏幕自动亮度模块支持状态
    /// </summary>
    public const string DisplayAutoLightSupportUrl = "/v1/picture/autolight/support";

    /// <summary>
    /// 获取和设置屏幕自动亮度状态
    /// </summary>
    public const string DisplayAutoLightEnableUrl = "/v1/picture/autolight/enable";

    /// <summary>
    /// 获取和设置屏幕动态对比度
    /// </summary>
    public const string DisplayDynamicContrastUrl = "/v1/picture/dynamic/contrast/enable";

    /// <summary>
    /// 获取色彩空间列表
    /// </summary>
    public const string DisplayColorSpaceListUrl = "/v1/picture/color/space/list";

    /// <summary>
    /// 获取和设置屏幕当前色彩空间状态
    /// </summary>
    public const string DisplayColorSpaceUrl = "/v1/picture/color/space";

    /// <summary>
    /// 获取和设置屏幕色彩空间默认值
    /// </summary>
    public const string DisplayDefaultColorSpaceUrl = "/v1/picture/default/color/space";

    /// <summary>
    /// 获取和设置屏幕颜色模式
    /// </summary>
    public const string DisplayColorTempUrl = "/v1/picture/colortemp";

    /// <summary>
    /// 获取5G热点状态
    /// </summary>
    public const string HotspotStatusUrl = "/v1/network/hotspot/5g/available";

    /// <summary>
    /// 获取和设置5G热点信息
    /// </summary>
    public const string HotspotConfigUrl = "/v1/network/hotspot/5g/config";

    /// <summary>
    /// 创建p2p分享
    /// </summary>
    public const string HotspotP2pConfigUrl = "/v1/network/hotspot/p2p/config";

    /// <summary>
    /// 将热点参数重置为默认
    /// </summary>
    public const string HotspotResetUrl = "/v1/network/hotspot/reset";

    /// <summary>
    /// 获取5G热点的可用信道列表
    /// </summary>
    public const string HotspotChannelListUrl = "/v1/network/5g/ap/channel/list";

    /// <summary>
    /// 获取5G热点信道 和 设置5G热点信道
    /// </summary>
    public const string HotspotChannelConfigUrl = "/v1/network/5g/ap/channel";

    /// <summary>
    /// 获取5G热点的信道切换模式 和 设置5G热点信道切换模式
    /// </summary>
    public const string HotspotChannelSwitchModeUrl = "/v1/network/5g/ap/channel/switch/mode";

    /// <summary>
    /// 服务列表接口URL
    /// </summary>
    public const string ServiceListUrl = "/v1/udi/service/list";

    /// <summary>
    /// 人体检测开关
    /// </summary>
    public const string UltrasonicHumanEnableUrl = "/v1/device/ultrasonic/detection/human/enable";

    /// <summary>
    /// 人体检测灵敏度
    /// </summary>
    public const string UltrasonicHumanSensitivityUrl = "/v1/device/detection/human/sensitivity";

    /// <summary>
    /// 人体检测灵敏度列表
    /// </summary>
    public const string UltrasonicHumanSensitivityListUrl = "/v1/device/detection/human/sensitivity/list";

    /// <summary>
    /// 外接HDMI自动切换开关
    /// </summary>
    public const string ChannelAutoHdmiSwitchEnableUrl = "/v1/osservice/hdmi/auto/switch";

    /// <summary>
    /// 关闭校调服务
    /// </summary>
    public const string AlignToolsStopUrl = "/v1/aligntools/stop";


}
