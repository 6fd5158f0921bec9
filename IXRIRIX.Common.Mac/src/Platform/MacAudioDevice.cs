/*
 * Immutable description of one audio endpoint; its uid serves as both Id and EquipmentId, and
 * IsActive is always true.
 */
using System;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac.Platform
{
	public class MacAudioDevice : IAudioDevice
	{
		public MacAudioDevice(string uid, string name, bool isDefault, AudioDeviceKind kind)
		{
			Name = name;
			EquipmentId = uid;
			Kind = kind;
			Id = uid;
			IsActive = true;
			IsDefault = isDefault;
		}

		public AudioDeviceKind Kind { get; }
		public string EquipmentId { get; }
		public string Id { get; }
		public bool IsDefault { get; }
		public bool IsMuted { get; set; }
		public bool IsActive { get; }
		public float Volume { get; set; }
		public string Name { get; }

		public void Dispose()
		{
		}

		public ISound LoadSound(RawSound sound)
		{
			// Sounds loaded here play on this device's uid.
			return new MacSound(EquipmentId, sound.Buffer);
		}
	}
}
