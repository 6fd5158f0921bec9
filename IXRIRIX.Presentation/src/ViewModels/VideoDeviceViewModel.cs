/*
 * Wraps a video device for binding. Its display name is read from the device on every access.
 */
using IXRIRIX.Common.Media;

namespace IXRIRIX.Presentation.ViewModels
{
	public class VideoDeviceViewModel
	{
		public IVideoDevice Device { get; }

		public VideoDeviceViewModel(IVideoDevice device)
		{
			Device = device;
		}

		public string DisplayName => Device.DisplayName;
	}
}
