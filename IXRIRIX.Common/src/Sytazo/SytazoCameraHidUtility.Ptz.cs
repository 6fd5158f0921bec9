/*
 * Sets and reads the camera's PTZ mode through the shared control-report request, one report per
 * call.
 */
using System.IO;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using UC.Model.Sytazo;

namespace IXRIRIX.Common.Sytazo;

public partial class SytazoCameraHidUtility
{

    /// <summary>
    /// 设置PTZ模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static async Task SetPtzModeAsync(string hidPath, SytazoCameraMode mode)
    {
        var buffer = new byte[] { (byte)mode };
        // The acknowledgement is awaited but its payload is not checked. Reading the mode back
        // uses a separate command pair, 0x20/0xB0.
        await HidControlRequestAsync(hidPath, 0x20, 0x96, buffer, 0x20, 0x97);
    }

    /// <summary>
    /// 获取PTZ模式
    /// </summary>
    /// <param name="hidPath"></param>
    /// <returns></returns>
    public static async Task<SytazoCameraMode> GetPtzModeAsync(string hidPath)
    {
        return await HidControlRequestAsync(hidPath, 0x20, 0xB0, 0x20, 0xB1, data =>
        {
            if (data.Length != 1) throw new IOException("Get ptz mode ack data length failed");
            // The byte is cast to SytazoCameraMode without a range check.
            var type = (SytazoCameraMode)data.Span[0];
            Logger.Info($"Ptz mode: {data.Span[0]}={type}");
            return type;
        });
    }
}
