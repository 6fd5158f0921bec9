/*
 * Keeps the sound bytes as NSData and, on each Play, builds a fresh NSSound on the UI context
 * bound to the device uid. Stop acts on the most recently created sound.
 */
using AppKit;
using Foundation;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac.Platform
{
	internal class MacSound : ISound
	{
		private readonly NSData _data;
		private readonly string _deviceUid;
		private NSSound _sound;

		public MacSound(string deviceUid, byte[] soundData)
		{
			_data = NSData.FromArray(soundData);
			_deviceUid = deviceUid;
		}

		public void Play(bool loop)
		{
			UiContext.Execute(() =>
			{
				_sound = new NSSound(_data);
				_sound.PlaybackDeviceID = _deviceUid;
				_sound.Loops = loop;
				_sound.Play();
			});
		}

		public void Stop()
		{
			UiContext.Execute(() => { _sound?.Stop(); });
		}
	}
}
