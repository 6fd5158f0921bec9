/*
 * Declares video setup, remote and local video control and sending per call; it does not extend
 * IFeature. Window handles are passed as nint, a native-sized integer.
 */
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Device.Features
{
    public interface IVideoFeature
    {
        void Setup(string cameraId, VideoCodecs codecs, UcSizeF resolution);

        void AcceptRemoteVideo(Call call, nint hWnd);
        void ChangeRemoteVideoBitrate(Call call, int bitrateKbps);
        
        void StartLocalVideo(nint hWnd);
        void StopLocalVideo();

        void SendVideo(Call call);
        void StopVideo(Call call);
    }
}
