/*
 * Mirrors the user's availability onto a profile setting. When availability enters a chosen group,
 * it turns on do-not-disturb or forward-always to Destination, and it turns that setting off again
 * when availability leaves the group. Branding.Other.SmartBusyAsDnd picks which setting is used.
 * Update and Disable share one AsyncLock so their fetch-change-push sequences never interleave.
 * WasBusy records whether this object last switched the setting on, which lets Update act only on
 * transitions.
 */
using System;
using System.Threading.Tasks;

using Nito.AsyncEx;

using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Helpers;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Misc
{
	public class SmartBusyLogic
	{
		private readonly IAddinHost _host;
		/// <summary>
		/// Without this lock, two overlapping calls could both read WasBusy as false and both fetch
		/// and push the same setting.
		/// </summary>
		private readonly AsyncLock _overlappingLock = new AsyncLock();

		/// <summary>
		/// Reflects what this object last pushed, not a fresh read of the server setting.
		/// </summary>
		public bool WasBusy { get; private set; }

		public bool WhenOnCallOrConference { get; set; }
		
		public bool WhenBusyOrDnd { get; set; }
		
		public bool WhenOnMeeting { get; set; }
		
		public string Destination { get; set; }

		/// <summary>
		/// DND mode needs no target, but forwarding mode needs a non-empty Destination; with
		/// SmartBusyAsDnd false and Destination "", this is false.
		/// </summary>
		public bool IsValid => Branding.Other.SmartBusyAsDnd || Destination.IsNullOrEmpty() == false;

		/// <summary>
		/// True when at least one trigger flag is set.
		/// </summary>
		public bool IsEnabled => WhenBusyOrDnd || WhenOnCallOrConference || WhenOnMeeting;

		public SmartBusyLogic(IAddinHost host)
		{
			_host = host;
		}

		/// <summary>
		/// DND mode turns DND off unconditionally. Forwarding mode turns it off only while it is
		/// still enabled and points at Destination, so a forward to another number is left alone.
		/// WasBusy is cleared in both branches.
		/// </summary>
		private async Task DisableBusy()
		{
			if (Branding.Other.SmartBusyAsDnd)
			{
				var dndSetting = (DoNotDisturbProfileSetting)(await _host.FetchProfileSetting<DoNotDisturbProfileSetting>()).Setting;

				dndSetting.Enabled = false;

				await _host.PushProfileSetting(ProfileSettingModel.FromSetting(dndSetting));
			}
			else
			{
				var cfaSetting = (CallForwardingAlwaysProfileSetting)(await _host.FetchProfileSetting<CallForwardingAlwaysProfileSetting>()).Setting;

				if (cfaSetting.Enabled && cfaSetting.Destination == Destination)
				{
					cfaSetting.Enabled = false;

					await _host.PushProfileSetting(ProfileSettingModel.FromSetting(cfaSetting));
				}
			}

			WasBusy = false;
		}

		/// <summary>
		/// Forwarding mode overwrites whatever destination the setting held before.
		/// </summary>
		private async Task EnableBusy()
		{
			if (Branding.Other.SmartBusyAsDnd)
			{
				var dndSetting = (DoNotDisturbProfileSetting)(await _host.FetchProfileSetting<DoNotDisturbProfileSetting>()).Setting;

				dndSetting.Enabled = true;

				await _host.PushProfileSetting(ProfileSettingModel.FromSetting(dndSetting));
			}
			else
			{
				var cfaSetting = (CallForwardingAlwaysProfileSetting)(await _host.FetchProfileSetting<CallForwardingAlwaysProfileSetting>()).Setting;

				cfaSetting.Enabled = true;
				cfaSetting.Destination = Destination;

				await _host.PushProfileSetting(ProfileSettingModel.FromSetting(cfaSetting));
			}

			WasBusy = true;
		}

		/// <summary>
		/// Does nothing unless this object had switched the setting on.
		/// </summary>
		public async Task Disable()
		{
			using (await _overlappingLock.LockAsync())
			{
				if (WasBusy)
				{
					await DisableBusy();
				}
			}
		}

		/// <summary>
		/// Example: WhenOnMeeting true, WhenOnCallOrConference false, av OnConference gives
		/// condition true, so with WasBusy false EnableBusy runs. The same av arriving again finds
		/// WasBusy true and condition true, and nothing is pushed.
		/// </summary>
		public async Task Update(Availability av)
		{
			using (await _overlappingLock.LockAsync())
			{
				// This group also counts OutOfOffice and LunchBreak.
				bool condition = WhenOnCallOrConference && (av == Availability.OnCall || av == Availability.OnExternalCall || av == Availability.OnInternalCall || av == Availability.OnCallOnExternalLine || av == Availability.OnConference || av == Availability.OutOfOffice || av == Availability.LunchBreak);

				if (WhenBusyOrDnd)
				{
					if (av == Availability.Busy
						|| av == Availability.BusyOnExternalCall
						|| av == Availability.BusyOnInternalCall
						|| av == Availability.BusyWithCallOnExternalLine
						|| av == Availability.BusyWithConference
						|| av == Availability.DoNotDisturb
						|| av == Availability.JiraWorking)
					{
						condition = true;
					}
				}

				if (WhenOnMeeting && av == Availability.OnConference)
				{
					condition = true;
				}

				// Only a change between busy and not busy pushes a setting; steady states push
				// nothing.
				if (WasBusy == false && condition)
				{
					await EnableBusy();
				}
				else if (WasBusy && condition == false)
				{
					await DisableBusy();
				}
			}
		}
	}
}
