/*
 * Supplies the host, branding, preferences, capability, view-model services, image profiles and
 * translator that the TELLEREN app plugs into the IXRIRIX libraries. DemoAddinHost wraps a
 * UcSession in two ways. It republishes merged-call changes as a CallsChanged host event and
 * routes per-call actions through the session's MergedCallHub. Answering, hanging up, dialling and
 * pickup instead go through the telephony feature of the device most recently added. Branding and
 * TellerenPrefs answer from fixed in-memory values, and the image profile providers build a new
 * profile object on every property read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

using CallAction = IXRIRIX.Common.CallAction;

namespace CrmAddins.Telleren
{
    /// <summary>
    /// <see cref="IAddinHost"/> implementation.
    /// </summary>
    public class DemoAddinHost : IAddinHost
    {
        /// <summary>
        /// _device and _telephony hold only the device last passed to AddDevice and are null before
        /// that and after RemoveDevice. HookState, AnswerRingingCall, HangupFirstCall, MakeCall and
        /// Pickup therefore need a device to have been added.
        /// </summary>
        private readonly UcSession                   _ucSession;
        private          IDevice                     _device;
        private          ITelephonyFeature           _telephony;

        public ConfigurationBlob       Configuration    { get; }
        public UserProfile             UserProfile      { get; }
        public LoginCredentials        LoginCredentials { get; }
        /// <summary>
        /// Reads and writes go straight to the current telephony feature; nothing is stored here.
        /// </summary>
        public HookState               HookState        { get => _telephony.HookState; set => _telephony.HookState = value; }
        public bool                    IsDnd            { get; }
        public DeviceModel[]           Devices          { get; }
        public AvailabilityPair        Availability     { get; }
        public Availability[]          SupportedAvailabilities { get; }
        public CallHistoryItemModel[]  MissedCalls     { get; }
        public DeviceModel[]           TelephonyDevices { get; }

        public event EventHandler<AddinHostEventEventArgs> Event;

        /// <summary>
        /// The subscription is made here, so CallsChanged events flow as soon as the host exists,
        /// even before any device is added.
        /// </summary>
        internal DemoAddinHost(UcSession session)
        {
            _ucSession = session;
            _ucSession.MergedCallHub.MergedCallsChanged += MergedCallHub_MergedCallsChanged;
        }

        /// <summary>
        /// Dialling context handed to AreaProvider.Default.CreateNumber by ParseNumber.
        /// </summary>
        internal Area Area { get; set; }

        private void MergedCallHub_MergedCallsChanged(object sender, EventArgs e)
        {
            // If sender is not a MergedCallHub, the event is still raised, with null Calls.
            InvokeCallsChanged((sender as MergedCallHub)?.MergedCalls);
        }

        /// <summary>
        /// Registers the device with the session's DeviceHub and makes it the current device. A
        /// second call replaces the current device, while both stay registered in the hub.
        /// </summary>
        public void AddDevice(IDevice device)
        {
            _ucSession.DeviceHub.AddDevice(device);

            _device = device;
            _telephony = _device.TelephonyFeature();
        }

        /// <summary>
        /// Clears the current device whichever device is passed, even one that was not current.
        /// </summary>
        public void RemoveDevice(IDevice device)
        {
            _ucSession.DeviceHub.RemoveDevice(device);

            _device = null;
            _telephony = null;
        }

        /// <summary>
        /// Wraps the calls in a CallsChangedEventModel payload; Event?.Invoke does nothing when
        /// there are no subscribers.
        /// </summary>
        private void InvokeCallsChanged(MergedCallModel[] calls)
        {
            var eventArgs = new AddinHostEventEventArgs(new CallsChangedEventModel
            {
                Payload = new CallsChangedEventModel.CallsChangedModel
                {
                    Calls = calls
                }
            });
            Event?.Invoke(this, eventArgs);
        }

        public Task AnswerRingingCall()
        {
            // Answers the first call in the feature's Calls order whose simple state is Ringing.
            // First throws InvalidOperationException when no call is ringing.
            return _telephony.Answer(_telephony.Calls.First(c => c.SimpleCallState == SimpleCallState.Ringing), null);
        }

        public Task<Availability> ChangeAvailability(Availability availability)
        {
            throw new NotImplementedException();
        }

        public Task ComposeCall(string text)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// callId is matched against the merged calls' unique ids. An unknown id is logged as an
        /// error and a completed task is returned instead of throwing. destination is read only for
        /// SendDigits, where it carries the digits.
        /// </summary>
        public Task DoCallAction(CallAction action, string callId, string destination = null, string consultCallId = null, bool emitOnly = false)
        {
            var mergedCall = _ucSession.MergedCallHub.GetCallByUniqueId(callId);

            if (mergedCall == null)
            {
                Logger.Error($"Cannot {action}, Call not found: {callId}");

                return Task.CompletedTask;
            }

            // Conference, recording and blind-transfer actions fall through to the default branch,
            // as does any unlisted action.
            switch (action)
            {
                case CallAction.Answer:
                    return _ucSession.MergedCallHub.Answer(mergedCall);
                case CallAction.Drop:
                    return _ucSession.MergedCallHub.Hangup(mergedCall);
                case CallAction.Hold:
                    return _ucSession.MergedCallHub.Hold(mergedCall);
                case CallAction.SendDigits:
                    return _ucSession.MergedCallHub.SendDigits(mergedCall, destination);
                case CallAction.Unhold:
                    return _ucSession.MergedCallHub.Unhold(mergedCall);

                // Not supported yet
                case CallAction.Conference:
                case CallAction.RecordResume:
                case CallAction.RecordSuspend:
                case CallAction.TransferBlind:
                default:
                    throw new NotImplementedException();
            }
        }

        public Task<CrmAddressBookRecordModel> DoCrmAction(string actionId, ICallSourceModel callSourceModel = null)
        {
            throw new NotImplementedException();
        }

        public Task<CrmAddinModel[]> GetCrmAddins()
        {
            throw new NotImplementedException();
        }

        public Task<CrmAddressBookRecordTypeModel[]> GetRecordTypesForAddin(CrmAddinModel addin)
        {
            throw new NotImplementedException();
        }

        public Task<ContactModel> GetOwnerContact()
        {
            throw new NotImplementedException();
        }

        public Task<VersionModel> GetVersion()
        {
            throw new NotImplementedException();
        }

        public void HandleNewClient(string recipientId)
        {
            throw new NotImplementedException();
        }

        public void RunProgram(string program, string args)
        {
            throw new NotImplementedException();
        }

        string IAddinHost.PlaySound(string fileName)
        {
            throw new NotImplementedException();
        }

        public void StopSound(string id)
        {
            throw new NotImplementedException();
        }

        public Task HangupFirstCall()
        {
            // Hangs up the first call in the feature's list whatever its state. First throws when
            // the list is empty.
            return _telephony.Calls.First().Hangup();
        }

        public async Task<MergedCallModel> MakeCall(string text, bool emitOnly = false)
        {
            // The text is cast to PreparedNumber and dialled on the current device. The single
            // resulting call is wrapped in a MergedCallModel bound to this session.
            // ConfigureAwait(false) lets the continuation run off the caller's thread.
            var call = await _telephony.MakeCall((PreparedNumber)text).ConfigureAwait(false);

            return new MergedCallModel(new[] { call }.AsEnumerable(), _ucSession);
        }

        public PhoneNumber ParseNumber(string text)
        {
            return AreaProvider.Default.CreateNumber(text, Area);
        }

        /// <summary>
        /// Reads the current device's internal owner contact. With no device, null is passed to
        /// ContactModel.FromContact.
        /// </summary>
        public ContactModel OwnerContactInt => ContactModel.FromContact(_device?.OwnerContactInt);

        public async Task Pickup(string dst)
        {
            // The destination is cast to PreparedNumber, and null is passed as the second argument
            // of PickupCall.
            await _telephony.PickupCall((PreparedNumber)dst, null).ConfigureAwait(false);
        }

        public Task<CrmAddinSearchResultModel[]> SearchCrm(SearchParametersModel sp, string addinId = null)
        {
            throw new NotImplementedException();
        }

        public Task<PeerHubPeerModel[]> SearchPeers(SearchParametersModel p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as OwnerContactInt but for the external owner contact.
        /// </summary>
        public ContactModel OwnerContactExt => ContactModel.FromContact(_device?.OwnerContactExt);

        public Task ShowView(ShowViewParams p)
        {
            throw new NotImplementedException();
        }

        public CrmAddinModel[] CrmAddins { get; }
        public DeviceLoadInfo[] AvailableDevices => throw new NotImplementedException();
        public MergedCallModel[] Calls => throw new NotImplementedException();

        Task<VersionModel> IAddinHost.GetVersion()
        {
            throw new NotImplementedException();
        }

        public Task<ProfileSettingModel> FetchProfileSetting<T>() where T : IProfileSetting
        {
            throw new NotImplementedException();
        }

        public Task PushProfileSetting(ProfileSettingModel s)
        {
            throw new NotImplementedException();
        }

        public Task Unload()
        {
            throw new NotImplementedException();
        }

        public bool CheckFeature(ControlledFeature f)
        {
            throw new NotImplementedException();
        }

        public Task RegisterApiAddress(string apiAddress)
        {
            throw new NotImplementedException();
        }

        public Task<CrmAddressBookRecordModel> CreateNewRecord(string recordTypeUniqueId)
        {
            throw new NotImplementedException();
        }

        public Task<CrmAddressBookRecordModel> SaveRecord(string recordUniqueId, IEnumerable<KeyValuePair<FieldWellKnownName, object>> fields)
        {
            throw new NotImplementedException();
        }

        public Task RecordSuspend()
        {
            throw new NotImplementedException();
        }

        public Task RecordResume()
        {
            throw new NotImplementedException();
        }

        public void UpdateCustomCallAction(CustomCallActionModel action)
        {
            throw new NotImplementedException();
        }

        public CustomCallActionModel[] GetCustomCallActions()
        {
            throw new NotImplementedException();
        }

        public void RemoveCustomCallAction(string actionId)
        {
            throw new NotImplementedException();
        }
    }

    internal class Branding : IBranding
    {
        /// <summary>
        /// Looked up only by TryGet, matching keys exactly and case-sensitively under the
        /// dictionary's default comparer. Each key's suffix names the kind of value stored under
        /// it.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>()
        {
            ["ExtensibilityWebServerUrlsStringArray"] = "https://localhost:10443/",
            ["ThumbnailFont"] = "Alef;13",
            ["ThumbnailForeColor"] = "#ff000000",
            ["BehaviorCheckPolicyBoolean"] = false,
            ["BehaviorCheckLicenseBoolean"] = false,

            ["GeneralRelatedDataEnabledBoolean"] = true,
            ["GeneralHeadsetAddinEnabledBoolean"] = false,
            ["ProductCodeString"] = "TELLEREN",
            ["CrmAthenaHealthGalnotecKeyServerApiKeyString"] = "<athenahealth-key-server-api-key>",
            ["CrmDealerSocketGalnotecKeyServerApiKeyString"] = "<dealersocket-key-server-api-key>",
            ["CrmDealerSocketDecryptionKeyString"] = "<dealersocket-decryption-key>",
            ["ProviderOsabString"] = ""
        };

        public bool Has(string name)
        {
            return false;
        }

        /// <summary>
        /// A fixed string.
        /// </summary>
        public string Checksum => "Hello!";

        public void Load()
        {
        }

        /// <summary>
        /// A missing key is logged at debug level and returns false, with value set to null.
        /// </summary>
        public bool TryGet(string name, out object value)
        {
            var res = _values.TryGetValue(name, out value);

            if (!res) Logger.Debug($"Branding setting not found: {name}");

            return res;
        }
    }

    internal class TellerenPrefs : IPreferences
    {
        public event EventHandler<StringSetEventArgs> StringSet;

        public void Flush()
        { }

        public IEnumerable<PreferencesKey> EnumerateKeys()
        {
            return Enumerable.Empty<PreferencesKey>();
        }

        public string GetString(PreferencesKey key)
        {
            // Only "Login.ProductCode" has a value, and it matches the branding's
            // ProductCodeString. Every other key returns null. SetString discards writes and
            // StringSet is never raised here, so nothing set through this class can be read back.
            switch (key.Key)
            {
                case "Login.ProductCode":
                    return "TELLEREN";
                default:
                    return null;
            }
        }

        public void SetString(PreferencesKey key, string value)
        { }
    }

    internal class TellerenCapability : ICapability, IPlatformInfoCapability
    {
        /// <summary>
        /// Reports an empty phone number and a default-constructed ScreenInfo.
        /// </summary>
        public Task<string> GetMyPhoneNumber()
        {
            return Task.FromResult("");
        }

        public ScreenInfo GetScreenInfo()
        {
            return new ScreenInfo();
        }
    }

    internal class TellerenServices : AddressBookRecordViewModel.IServices, CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices
    {
        /// <summary>
        /// Each read of a provider property returns a newly created provider.
        /// </summary>
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => new TellerenThumbnailImageProfileProvider();
        public IConfigManager ConfigManager => throw new NotImplementedException();
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => new TellerenAddinActionImageProfileProvider();
        public IAddinImageProfileProvider AddinImageProfileProvider => new TellerenAddinImageProfileProvider();
        public ICrmAddinManager CrmAddinManager => throw new NotImplementedException();
    }

    internal class TellerenThumbnailImageProfileProvider : IThumbnailImageProfileProvider
    {
        /// <summary>
        /// A 100×100 thumbnail with a drawn black border of width 1, rebuilt on every read.
        /// </summary>
        public ThumbnailImageProfile ThumbnailImageProfile => new ThumbnailImageProfile { BorderColor = UcColor.Black, BorderWidth = 1, DrawBorder = true, ImageSize = new UcSizeF(100, 100) };
    }

    internal class TellerenAddinImageProfileProvider : IAddinImageProfileProvider
    {
        public AddinImageProfile AddinImageProfile => new AddinImageProfile { Size = new UcSizeF(100, 100) };
    }

    internal class TellerenAddinActionImageProfileProvider : IAddinActionImageProfileProvider
    {
        /// <summary>
        /// Each call of a selector asks UcColor.GenerateRandomColor for a colour based on OrangeRed
        /// (fill) or Green (border), so separate images can get different colours.
        /// </summary>
        public AddinActionImageProfile AddinImageProfile => new AddinActionImageProfile { FillColorSelector = o => UcColor.GenerateRandomColor(UcColor.OrangeRed), BorderColorSelector = o => UcColor.GenerateRandomColor(UcColor.Green), BackColor = UcColor.WhiteSmoke, BorderWidth = 1, Size = new UcSizeF(100, 100) };
        /// <summary>
        /// Reads AddinImageProfile three times, getting a fresh profile each time. It reuses that
        /// profile's selectors and size but sets a green back colour.
        /// </summary>
        public AddinActionImageProfile SelectedAddinImageProfile => new AddinActionImageProfile { BackColor = UcColor.Green, BorderColorSelector = AddinImageProfile.BorderColorSelector, BorderWidth = 1, FillColorSelector = AddinImageProfile.FillColorSelector, Size = AddinImageProfile.Size };
        /// <summary>
        /// Custom buttons get no image profile, either plain or selected.
        /// </summary>
        public AddinActionImageProfile CustomButtonImageProfile => null;
        public AddinActionImageProfile SelectedCustomButtonImageProfile => null;
    }

    internal class TellerenTranslatorProvider : ITranslationProvider
    {
        /// <summary>
        /// Returns a new TellerenTranslator for any language and translator kind.
        /// </summary>
        public ITranslation GetTranslator(Language lang, TranslatorKind translatorKind)
        {
            return new TellerenTranslator();
        }
    }

    internal class TellerenTranslator : ITranslation
    {
        /// <summary>
        /// Returns false without changing inputStr, for any input.
        /// </summary>
        public bool Translate(ref string inputStr, bool isAccelerator, params object[] values)
        {
            return false;
        }
    }
}
