/*
 * The interface is the host surface that add-ins use. It exposes read-only snapshots of
 * configuration, profile, devices, calls, missed calls, availability and owner contacts. It also
 * offers async operations for placing and controlling calls, recording, CRM search and record
 * editing, profile settings, sounds and custom call actions. Changes reach subscribers through the
 * Event member, and the EventType values label each kind of notification that the Models event
 * classes bind to a payload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Localization;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost
{
	/// <summary>
	/// Each value tags one kind of host notification; OwnerContactChangedEventModel takes
	/// OwnerContactIntChanged or OwnerContactExtChanged from its caller rather than fixing one.
	/// </summary>
	public enum EventType
	{
		Initial,
		CallsChanged,
		HookStateChanged,
		AvailabilityChanged,
		OwnerContactIntChanged,
		OwnerContactExtChanged,
		CallHistoryChanged,
		CrmConfigurationChanged,
		DeviceConfigurationChanged,
		ConfigurationChanged,
		MakeCallRequest,
		DndChanged,
		Unload,
		CrmLookup,
		RegisterApiAddress,
		CallActionRequest,
		CustomCallAction,
		RestartRequired
	}

	public interface IAddinHost
	{
		Common.Core.ConfigurationBlob Configuration { get; }
		Common.Core.UserProfile UserProfile { get; }
		Common.Core.LoginCredentials LoginCredentials { get; }
		HookState HookState { get; set; }
		DeviceLoadInfo[] AvailableDevices { get; }
		bool IsDnd { get; }
		DeviceModel[] Devices { get; }
		Common.Core.AvailabilityPair Availability { get; }
		Availability[] SupportedAvailabilities { get; }
		MergedCallModel[] Calls { get; }

		CallHistoryItemModel[] MissedCalls { get; }

		DeviceModel[] TelephonyDevices { get; }

		Task HangupFirstCall();
		Task AnswerRingingCall();

		Task RecordSuspend();
		Task RecordResume();

		Task<MergedCallModel> MakeCall(string text, bool emitOnly = false);
		Task ComposeCall(string text);

		PhoneNumber ParseNumber(string text);

		Task<Availability> ChangeAvailability(Availability availability);

		void RemoveDevice(IDevice device);
		void AddDevice(IDevice device);

		Task ShowView(ShowViewParams p);
		CrmAddinModel[] CrmAddins { get; }
		Task<CrmAddressBookRecordTypeModel[]> GetRecordTypesForAddin(CrmAddinModel addin);
		/// <summary>
		/// SmartBusyLogic casts the returned Setting straight to T, so callers rely on the result
		/// holding a setting of the requested type.
		/// </summary>
		Task<ProfileSettingModel> FetchProfileSetting<T>() where T : IProfileSetting;
		Task<CrmAddinSearchResultModel[]> SearchCrm(SearchParametersModel sp, string addinId = null);
		Task<PeerHubPeerModel[]> SearchPeers(SearchParametersModel p);
		ContactModel OwnerContactExt { get; }
		ContactModel OwnerContactInt { get; }

		Task Pickup(string dst);
		Task DoCallAction(CallAction action, string callId, string destination = null, string consultCallId = null, bool emitOnly = false);

		Task<VersionModel> GetVersion();

		event EventHandler<AddinHostEventEventArgs> Event;
		
		Task<CrmAddressBookRecordModel> DoCrmAction(string actionId, ICallSourceModel callSourceModel = null);
		
		void HandleNewClient(string recipientId);
		
		string PlaySound(string fileName);
		
		void StopSound(string id);

		/// <summary>
		/// SmartBusyLogic calls this with a setting it fetched, changed and wrapped through
		/// ProfileSettingModel.FromSetting.
		/// </summary>
		Task PushProfileSetting(ProfileSettingModel s);
		Task Unload();
		bool CheckFeature(ControlledFeature f);
		Task RegisterApiAddress(string apiAddress);
		Task<CrmAddressBookRecordModel> CreateNewRecord(string recordTypeUniqueId);
		
		Task<CrmAddressBookRecordModel> SaveRecord(string recordUniqueId, IEnumerable<KeyValuePair<FieldWellKnownName, object>> fields);

		void UpdateCustomCallAction(CustomCallActionModel action);
		
		CustomCallActionModel[] GetCustomCallActions();
		
		void RemoveCustomCallAction(string actionId);
	}
}
