/*
 * Event data naming an audio device by id and the kind of change; when no kind is passed,
 * ChangeKind is AudioConfigurationChangeKind.Unknown.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
	public class AudioConfigurationChangedEventArgs : System.EventArgs
	{
		public string DeviceId { get; }
		public AudioConfigurationChangeKind ChangeKind { get; }

		public AudioConfigurationChangedEventArgs(string deviceId, AudioConfigurationChangeKind changeKind = AudioConfigurationChangeKind.Unknown)
		{
			DeviceId = deviceId;
			ChangeKind = changeKind;
		}
	}
}
