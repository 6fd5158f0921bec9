/*
 * Lists Core Audio devices through the MacAudioHelper binding and turns each into MacAudioDevice
 * entries for input and output. Every helper call reports failure through an NSError out
 * parameter, which CheckErrorOrDie turns into an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Foundation;
using MacAudioHelper.Bindings;
using NSSound = AppKit.NSSound;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac.Platform
{
	internal class MacAudioCapability : IAudioCapability
	{
		public event EventHandler<AudioConfigurationChangedEventArgs> ConfigurationChanged;
		private readonly MacAudioHelper.Bindings.MacAudioHelper _helper = new();

		private static void CheckErrorOrDie(NSError error = null)
		{
			if (error != null)
				throw new InvalidOperationException(error.ToString());
		}

		/// <summary>
		/// This is an iterator, so nothing runs until enumeration starts; helper errors surface
		/// from the caller's foreach, not from this call.
		/// </summary>
		public IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state, AudioDeviceKind? kind = null)
		{
			var devices = _helper.EnumDevicesAndReturnError(out var error);
			CheckErrorOrDie(error);
			// Read default i/o devices
			var defaultidObj = _helper.GetDefaultDeviceWithInput(true, out error);
			CheckErrorOrDie(error);
			var defaultodObj = _helper.GetDefaultDeviceWithInput(false, out error);
			CheckErrorOrDie(error);
			// The default devices' numeric ids are compared with each listed id to set IsDefault.
			var did = defaultidObj.UInt32Value;
			var dod = defaultodObj.UInt32Value;
			foreach (var deviceObj in devices)
			{
				var deviceId = deviceObj.UInt32Value;
				var name = _helper.GetNameWithId(deviceId, out error);
				CheckErrorOrDie(error);
				var Uid = _helper.GetUidWithId(deviceId, out error);
				CheckErrorOrDie(error);
				var hasInputObj = _helper.HasInputWithId(deviceId, out error);
				CheckErrorOrDie(error);
				var hasOutputObj = _helper.HasOutputWithId(deviceId, out error);
				CheckErrorOrDie(error);
				var hasInput = hasInputObj.Int32Value > 0;
				var hasOutput = hasOutputObj.Int32Value > 0;
				// A null kind passes both checks, so a device with both input and output yields
				// two entries sharing one uid. With kind = Output, kind ?? Input equals Output, so
				// this branch is skipped.
				if (hasInput && (kind ?? AudioDeviceKind.Input) == AudioDeviceKind.Input)
				{
					yield return new MacAudioDevice(Uid, name, did == deviceId, AudioDeviceKind.Input);
				}
				if (hasOutput && (kind ?? AudioDeviceKind.Output) == AudioDeviceKind.Output)
				{
					yield return new MacAudioDevice(Uid, name, dod == deviceId, AudioDeviceKind.Output);
				}
			}
		}

		public RawSound GetStandardSound(Sounds sound)
		{
			return null;
		}
	}
}
