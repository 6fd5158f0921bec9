/*
 * Presents one contact to the UI. It merges a phone-book ContactModel, an optional call and
 * optional CRM contact info into display fields (name, number, email, department, location,
 * initials, photos), and keeps the thumbnails, hook-state colour and action lists derived from
 * them up to date. The constructor prefers a peer-hub contact matching the dial string and then
 * runs Update. CRM data arrives either through the constructor or later through FetchCrmInfo,
 * which searches asynchronously and applies the result on the UI context through
 * UpdateFromCrmContact. Once a name comes from CRM, Update stops overwriting it. Changing
 * HookState to ringing or off-hook subscribes to a global timer whose ticks toggle a hollow/solid
 * look, and deactivation removes that subscription and the config handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using static IXRIRIX.Common.Presentation.ViewModelWithLifecycle;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Utils;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Utils;

using IXRIRIX.Common.Branding;

namespace IXRIRIX.Presentation.ViewModels
{
	public class ContactViewModel: TranslatableViewModel, IGlobalTimerHandler, IOwner
	{
		/// <summary>
		/// Combines the service needs of the child view models this class creates, so the same
		/// instance can be passed straight into each of them.
		/// </summary>
		public interface IServices: CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices, CrmRelatedDataRecordViewModel.IServices, SearchAddressBookRecordViewModel.IServices
		{
			IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }
			IHookStateImageProfileProvider HookStateImageProfileProvider { get; }
			IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }
			IPeerHubManager PeerHubManager { get; }
			UcSession Session { get; }
			IMergedCallHubManager MergedCallHubManager { get; }
			IConfigManager ConfigManager { get; }
		}

		private readonly IServices _services;
		private AvailabilityViewModel _availability;
		private string _initials;
		private string _email;
		private string _number;
		private string _name;
		private string[] _allNotes;
		private string _department;
		private string _location;
		private string _translatedName;
		private string _translatedLocation;
		private bool _isNameFromCrm;
		private bool _isNameAFamily;
		/// <summary>
		/// Starts on hook, so a new contact does not flash, and the HookState setter reacts only to
		/// a change away from this value.
		/// </summary>
		private HookState _hookState = HookState.OnHook;
		/// <summary>
		/// Starts empty rather than null, so Photo and the Length check in ThumbnailWithHookState
		/// work before any photo is set; the Photo setter can still store null.
		/// </summary>
		private RawImage[] _photos = Array.Empty<RawImage>();
		private bool _isThumbnailHollow;
		private bool _isHookStateHollow;
		private UcColor? _hookStateColor;
		private ICallSourceModel _call;

		public const string MultipleMatchesInitials = "•••";
		public const string SharedHouseholdInitials = "•••";
		public const string ExtensionInitials = "✱";
		public const string UnknownInitials = "?";

		/// <summary>
		/// Sentinel Id used by Unknown; IsUnknown and the Name setter compare against it to show
		/// UnknownInitials instead of initials taken from the name.
		/// </summary>
		public const string UnknownId = "#UnknownCall";
		public const string UnknownCallerName = "Unknown caller";

		public ContactModel ContactModel { get; private set; }

		public ICallSourceModel Call
		{
			get => _call;
			// Every assignment re-evaluates the actions, even when the same call is assigned
			// again, because whether activity actions are included depends on Call being non-null.
			set
			{
				_call = value;
				UpdateActions();
			}
		}

		/// <summary>
		/// Replaces Call with the session's merged-call object that has the same Id, so later reads
		/// see its current state; whatever the lookup returns is assigned and goes through the
		/// setter's UpdateActions. A call without an Id is left unchanged.
		/// </summary>
		public void RefreshCall()
		{
			if (Call?.Id != null)
			{
				Call = _services.Session.MergedCallHub.GetCallById(Call.Id);
			}
		}

		public static ContactViewModel Unknown(string name, IServices services, ICallSourceModel callSource = null)
		{
			return new ContactViewModel(new ContactModel(UnknownId) { DisplayName = name }, services, callSource);
		}

		public ObservableCollectionEx<AddressBookRecordTypeViewModel> RecordTypes { get; } = new ObservableCollectionEx<AddressBookRecordTypeViewModel>();
		public ObservableCollectionEx<ColoredTextViewModel> ContactTypes { get; } = new ObservableCollectionEx<ColoredTextViewModel>();
		public ObservableCollectionEx<CrmAddinActionViewModel> Actions { get; } = new ObservableCollectionEx<CrmAddinActionViewModel>();
		public ObservableCollectionEx<CrmRelatedDataRecordViewModel> RelatedData { get; } = new ObservableCollectionEx<CrmRelatedDataRecordViewModel>();

		public ContactViewModel(ContactModel contactModel, IServices services, ICallSourceModel callSource = null, CrmContactInfoModel crmInfo = null)
		{
			// Id is taken from the passed model even when a peer contact replaces it below, so
			// identity and IsUnknown follow the caller's model.
			Id = contactModel.Id;
			_services = services;

			ContactModel peer = services.PeerHubManager.FindContactByTel(contactModel.DialString) ?? contactModel;
			Update(peer, callSource);

			// CRM info is applied before IsCreatedWithCrmInfo becomes true, because
			// UpdateFromCrmContact returns early once that flag is set and would otherwise skip
			// the name, photos and actions.
			if (crmInfo != null)
			{
				UpdateFromCrmContact(crmInfo);
				IsCreatedWithCrmInfo = true;
			}
		}

		public bool IsCreatedWithCrmInfo { get; }

		/// <summary>
		/// Copies non-empty model fields into the display properties and records each one that
		/// changed; an empty model value never clears an existing one. Name is skipped once it came
		/// from CRM. A new name resets Department to null so a stale department is not kept, and a
		/// non-empty model department is then applied right after.
		/// </summary>
		public UpdateResult Update(ContactModel contactModel, ICallSourceModel mergedCall = null)
		{
			ContactModel = contactModel;
			// A null call keeps the existing Call, so Update can refresh fields without losing the
			// call link.
			if (mergedCall != null)
			{
				Call = mergedCall;
			}

			UpdateResult updateResult = new UpdateResult();
			if (!contactModel.DisplayTel.IsNullOrEmpty() && contactModel.DisplayTel != Number)
			{
				Number = contactModel.DisplayTel;
				updateResult.Add(nameof(Number));
			}
			if (!contactModel.DisplayName.IsNullOrEmpty() && contactModel.DisplayName != Name && !IsNameFromCrm)
			{
				Name = contactModel.DisplayName;
				Department = null;
				updateResult.Add(nameof(Name));
				updateResult.Add(nameof(Department));
			}
			if (!contactModel.Email.IsNullOrEmpty() && contactModel.Email != Email)
			{
				Email = contactModel.Email;
				updateResult.Add(nameof(Email));
			}
			if (!contactModel.Department.IsNullOrEmpty() && contactModel.Department != Department)
			{
				Department = contactModel.Department;
				updateResult.Add(nameof(Department));
			}
			// Internal contacts always show the fixed text; otherwise the model's location is
			// used, then the area name of its number. Unlike the fields above, a null result does
			// overwrite the current location.
			string location = contactModel.Type == ContactModel.ContactType.Internal ? "Internal call" : contactModel.Location ?? contactModel.Number?.AreaName;
			if (Location != location)
			{
				Location = location;
				updateResult.Add(nameof(Location));
			}
			// Runs on every update, even with no changes, so the colour and actions are recomputed
			// against the new model and call.
			UpdateThumbnailWithHookState();
			UpdateActions();
			return updateResult;
		}

		public bool IsUnknown => Id == ContactViewModel.UnknownId;

		/// <summary>
		/// Builds display name and department, optionally splitting CRM aliases into a
		/// parenthesised part. Aliases come only from CrmInfo, with empties and duplicates removed;
		/// the first is the main value and the rest are joined with the separator. Example: names
		/// A, B, C with showAka give name "A" and akaName "(" + prefix + "B; C)". fullLine reads
		/// "name aka, dpt aka", or only the department part when there is no name.
		/// </summary>
		public void CalcAkaString(bool showAka, out string name, out string akaName, out string dpt, out string akaDpt, out string fullLine, string akaSeparator = "; ")
		{
			string[] allNames = new string[0];
			string[] allDepartments = new string[0];

			String akaIndent = Branding.General.AkaString.Value;
			// The branded prefix is used as-is for English; other languages need a translation,
			// otherwise the prefix is dropped rather than shown untranslated.
			if (Translator.Default.ResolvedLanguage != Language.English && Translator.Default.ResolvedLanguage != Language.AmericanEnglish)
			{
	            if (!Translator.Default.Translate(ref akaIndent))
	                akaIndent = string.Empty;
			}
			// Normalises a non-empty prefix to exactly one trailing space.
			if (!akaIndent.IsNullOrEmpty())
				akaIndent = akaIndent.Trim() + " ";

			if (CrmInfo != null)
			{
				allNames = CrmInfo.AllNames.WhereIsNotNullOrEmpty().Distinct().ToArray();
				allDepartments = CrmInfo.AllDepartments.WhereIsNotNullOrEmpty().Distinct().ToArray();
			}

			if (showAka && allNames.Length > 1)
			{
				name = allNames.First();
				akaName = "(" + akaIndent + string.Join(akaSeparator, allNames.Skip(1)) + ")";
			}
			else
			{
				akaName = null;
				// Without aliases the translated name is shown, which may carry the family suffix.
				name = TranslatedName;
			}
			if (showAka && allDepartments.Length > 1)
			{
				dpt = allDepartments.First();
				akaDpt = "(" + akaIndent + string.Join(akaSeparator, allDepartments.Skip(1)) + ")";
			}
			else
			{
				dpt = Department;
				akaDpt = null;
			}
			fullLine = name;
			string dptAka = (dpt ?? string.Empty);
			if (!akaDpt.IsNullOrEmpty())
				dptAka += dpt.IsNullOrEmpty() ? akaDpt : " " + akaDpt;
			if (fullLine.IsNullOrEmpty())
				fullLine = dptAka;
			else
			{
				if (!akaName.IsNullOrEmpty())
					fullLine = name + " " + akaName;
				if (!dptAka.IsNullOrEmpty())
					fullLine += ", " + dptAka;
			}
		}

		/// <summary>
		/// Searches CRM by number first, else by email, unless the view model was built with CRM
		/// info, in which case the current CrmInfo is used. With withRelatedData, related records
		/// are fetched one after another for the first record of each search result and merged by
		/// UniqueId, with the last fetched winning. The result is applied on the UI context because
		/// the awaits continue without it.
		/// </summary>
		public async Task FetchCrmInfo(bool withRelatedData = false, bool force = false, ISet<string> ignoreRelatedDataTypes = null)
		{
			CrmContactInfoModel info = CrmInfo;

			if (!IsCreatedWithCrmInfo)
			{
				if (ContactModel.Number != null)
				{
					CrmContactInfoModel result = await _services.CrmAddinManager.SearchByNumber(ContactModel.Number, 2, Call, null).ConfigureAwait(false);
					info = result;
				}
				else if (ContactModel.Email != null)
				{
					CrmContactInfoModel result = await _services.CrmAddinManager.SearchByEmail(ContactModel.Email, 2).ConfigureAwait(false);
					info = result;
				}
			}

			// Without a search key or a match, nothing in the view model is touched.
			if (info == null) return;

			Dictionary<string, CrmAddressBookRelatedDataRecordModel> related = null;
			if (withRelatedData)
			{
				related = new Dictionary<string, CrmAddressBookRelatedDataRecordModel>();
				foreach (CrmAddressBookRecordModel record in info.OriginalResults.Select(s => s.Records?.FirstOrDefault()).Where(w => w != null))
				{
					foreach (CrmAddressBookRelatedDataRecordModel model in await _services.CrmAddinManager.FetchRelatedData(record, force, ignoreRelatedDataTypes).ConfigureAwait(false))
					{
						related[model.UniqueId] = model;
					}
				}
			}

			UiContext.Execute(() => UpdateFromCrmContact(info, related?.Values.ToArray()));
		}

		/// <summary>
		/// Looks up a peer avatar by the current Number and, only when one is found, replaces the
		/// photos on the UI context; a missing avatar never clears an existing photo.
		/// </summary>
		public async Task FetchAvatar()
		{
			try
			{
				RawImage photo = await _services.PeerHubManager.FetchAvatarByTel(Number).ConfigureAwait(false);
				UiContext.Execute(() =>
				{
					if (photo != null)
						Photo = photo;
				});
			}
			catch
			{
			}
		}

		/// <summary>
		/// Visible actions sorted by Ordinal, recomputed each time it is enumerated.
		/// </summary>
		public IEnumerable<CrmAddinActionViewModel> VisibleOrderedActions => from w in Actions where w.IsVisible orderby w.Ordinal select w;

		public AvailabilityViewModel Availability
		{
			get => _availability;
			set
			{
				// Availability feeds both the colour and the thumbnail overlay, so both are
				// refreshed when it changes.
				if (SetField(ref _availability, value))
				{
					UpdateHookStateColor();
					UpdateThumbnailWithHookState();
				}
			}
		}

		public bool IsNameFromCrm
		{
			get => _isNameFromCrm;
			private set => SetField(ref _isNameFromCrm, value);
		}

		public bool IsNameAFamily
		{
			get => _isNameAFamily;
			private set => SetField(ref _isNameAFamily, value);
		}

		public HookState HookState
		{
			get => _hookState;
			set
			{
				// Besides recolouring, each change starts or stops the flashing timer through
				// PrepareFlashing.
				if (SetField(ref _hookState, value))
				{
					UpdateHookStateColor();
					UpdateThumbnailWithHookState();
					PrepareFlashing();
				}
			}
		}

		public RawImage[] Photos
		{
			get => _photos;
			private set
			{
				// Photo is derived from the first element, so its change notification is raised
				// here as well, along with refreshes of both thumbnails.
				if (SetField(ref _photos, value))
				{
					UpdateThumbnail();
					UpdateThumbnailWithHookState();
					OnPropertyChanged(nameof(Photos));
					OnPropertyChanged(nameof(Photo));
				}
			}
		}

		/// <summary>
		/// Builds new edit images from every photo each time it is read.
		/// </summary>
		public RawImage[] PhotosForEditing => Photos.ToEnumerableWithNullCheck().Select(s => ImageService.Default.CreateEditImage(s)).ToArray();

		public RawImage Photo
		{
			get => Photos?.FirstOrDefault();
			// Setting null clears all photos; any other value replaces the whole set with that
			// single photo.
			set => Photos = value == null ? null : new[] { value };
		}

		public string Initials
		{
			get => _initials;
			private set
			{
				// Both thumbnails draw the initials when there is no photo, so they are refreshed
				// when the initials change.
				if (SetField(ref _initials, value))
				{
					UpdateThumbnail();
					UpdateThumbnailWithHookState();
				}
			}
		}

		public string Email
		{
			get => _email;
			private set => SetField(ref _email, value);
		}

		public string Number
		{
			get => _number;
			private set => SetField(ref _number, value);
		}

		public string ParticipantName
		{
			get
			{
				return Name;
			}
		}

		public string ParticipantNameWithEmail
		{
			get
			{
				// Example: Name "Ann", no email, Number "123" gives "Ann  (123)", with two spaces
				// before the parenthesis.
				return Name + "  (" + (Email ?? Number) + ")";
			}
		}

		public string TranslatedName
		{
			get => _translatedName;
			set => SetField(ref _translatedName, value);
		}

		/// <summary>
		/// The translated form comes from Name and IsNameAFamily: for a family name the pattern
		/// appends the word family after the name.
		/// </summary>
		[Translatable(nameof(TranslatedName), FormattedString = "{IsNameAFamily||true =><1> family||false =><1>}", ParameterProperties = new[] { nameof(Name) })]
		public string Name
		{
			get => _name;
			private set
			{
				// Every name change recomputes Initials: the unknown-call Id takes precedence over
				// any name, the two placeholder texts map to their fixed markers, and any other
				// name goes through ExtractInitials.
				if (SetField(ref _name, value))
				{
					if (Id == ContactViewModel.UnknownId)
					{
						Initials = ContactViewModel.UnknownInitials;
					}
					else
					{
						switch (value)
						{
						case "(Multiple matches)":
							Initials = ContactViewModel.MultipleMatchesInitials;
							break;
						case "(Shared household)":
							Initials = ContactViewModel.SharedHouseholdInitials;
							break;
						default:
							Initials = value.ExtractInitials();
							break;
						}
					}
					OnPropertyChanged(nameof(ParticipantName));
				}
			}
		}

		public string[] AllNotes
		{
			get => _allNotes;
			private set => SetField(ref _allNotes, value);
		}

		public string Department
		{
			get => _department;
			set
			{
				if (!SetField(ref _department, value))
					return;

				// A department supplies the initials only while there is no name; for example, an
				// unnamed contact in department "Sales" gets its initials from "Sales".
				if (Name.IsNullOrEmpty())
					Initials = value.ExtractInitials();
			}
		}

		public string TranslatedLocation
		{
			get => _translatedLocation;
			set => SetField(ref _translatedLocation, value);
		}

		[Translatable(nameof(TranslatedLocation))]
		public string Location
		{
			get => _location;
			private set => SetField(ref _location, value);
		}

		/// <summary>
		/// Rendered only when a profile exists; while flashing, _isHookStateHollow switches between
		/// the real state and Unknown, so the icon blinks.
		/// </summary>
		public RawImage HookStateIcon
			=> _services.HookStateImageProfileProvider?.HookStateImageProfile != null ? ImageService.Default.CreateImageForHookStateInPresence(_isHookStateHollow ? HookState : HookState.Unknown, _services.HookStateImageProfileProvider.HookStateImageProfile) : null;

		public RawImage Thumbnail
			=> _services.ThumbnailImageProfileProvider?.ThumbnailImageProfile != null ? ImageService.Default.CreateThumbnail(_services.ThumbnailImageProfileProvider.ThumbnailImageProfile, Photo, Initials ?? "") : null;

		public UcColor? HookStateColor
		{
			get => _hookStateColor;
			private set => SetField(ref _hookStateColor, value);
		}

		/// <summary>
		/// With more than one photo a compound thumbnail is drawn; otherwise a single one from
		/// Photo or the initials. Missing availability counts as not available.
		/// </summary>
		public RawImage ThumbnailWithHookState
		{
			get
			{
				if (_services.HookStateThumbnailImageProfileProvider?.ThumbnailWithHookStateProfile == null) return null;
				if (Photos?.Length > 1)
				{
					return ImageService.Default.CreateCompoundThumbnailWithHookState(_services.HookStateThumbnailImageProfileProvider.ThumbnailWithHookStateProfile, Photos, Initials ?? "", HookState, Availability?.Availability ?? IXRIRIX.Common.Availability.NotAvailable, _isThumbnailHollow);
				}
				else
					return ImageService.Default.CreateThumbnailWithHookState(_services.HookStateThumbnailImageProfileProvider.ThumbnailWithHookStateProfile, Photo, Initials ?? "", HookState, Availability?.Availability ?? IXRIRIX.Common.Availability.NotAvailable, _isThumbnailHollow);
			}
		}

		public override string ToString()
		{
			return Number ?? "";
		}

		/// <summary>
		/// Off-hook is always red and ringing always yellow, whatever the availability; other
		/// states take their colour from ColorUtils. With isHollow the colour is white, which is
		/// the off phase of flashing.
		/// </summary>
		private void UpdateHookStateColor(bool isHollow = false)
		{
			bool isCallingHookState = HookState == HookState.OffHook;
			bool isIncomingCallHookState = HookState == HookState.Ringing;
			UcColor? hookStateColor = isCallingHookState ? (UcColor?)UcColor.Red : isIncomingCallHookState ? (UcColor?)UcColor.Yellow : ColorUtils.GetColorForHookStateAndAvailability(HookState, Availability?.Availability ?? IXRIRIX.Common.Availability.NotAvailable, false);
			HookStateColor = isHollow ? (UcColor?)UcColor.White : hookStateColor;
		}

		private void UpdateThumbnail()
		{
			if (_services.ThumbnailImageProfileProvider?.ThumbnailImageProfile != null)
			{
				OnPropertyChanged(nameof(Thumbnail));
			}
		}

		/// <summary>
		/// Every caller also refreshes the colour, even without a thumbnail profile; only the
		/// overlay notification is skipped then. Non-timer callers pass false, so any state change
		/// ends a hollow phase.
		/// </summary>
		private void UpdateThumbnailWithHookState(bool isHollow = false)
		{
			UpdateHookStateColor(isHollow);
			if (_services.HookStateThumbnailImageProfileProvider?.ThumbnailWithHookStateProfile == null) return;
			_isThumbnailHollow = isHollow;
			OnPropertyChanged(nameof(ThumbnailWithHookState));
		}

		/// <summary>
		/// Off-hook subscribes with interval 500 and ringing with 250, so the two flash at
		/// different rates; any other state cancels all subscriptions of this instance.
		/// </summary>
		private void PrepareFlashing()
		{
			bool isCallingHookState = HookState == HookState.OffHook;
			bool isIncomingCallHookState = HookState == HookState.Ringing;
			if (isCallingHookState || isIncomingCallHookState)
			{
				GlobalTimerService.Default.Subscribe(this, isCallingHookState ? 500 : 250);
			}
			else
			{
				GlobalTimerService.Default.UnsubscribeAll(this);
			}
		}

		/// <summary>
		/// Even iterations are the hollow phase and odd ones are solid, so each tick alternates the
		/// icon, thumbnail and colour.
		/// </summary>
		public void HandleTimer(int interval, long iteration)
		{
			if (_services.HookStateImageProfileProvider?.HookStateImageProfile != null)
			{
				_isHookStateHollow = iteration % 2 == 0;

			}
			UpdateThumbnailWithHookState(iteration % 2 == 0);
		}

		/// <summary>
		/// Undoes activation: the config handler is removed, child record types activated with this
		/// owner are deactivated, and flashing stops so no more ticks arrive.
		/// </summary>
		protected override void InnerDeactivate()
		{
			base.InnerDeactivate();
			_services.ConfigManager.ConfigUpdated -= ConfigManagerOnConfigUpdated;
			RecordTypes.ForEach(f => f.Deactivate(this));
			GlobalTimerService.Default.UnsubscribeAll(this);
		}

		protected override void InnerActivate()
		{
			base.InnerActivate();
			// Config changes can alter which actions are visible; the handler stays subscribed
			// only while the view model is active.
			_services.ConfigManager.ConfigUpdated += ConfigManagerOnConfigUpdated;
		}

		private void ConfigManagerOnConfigUpdated(object sender, System.EventArgs e)
		{
			// Actions is updated on the UI context, like the other collection changes in this
			// class.
			UiContext.Execute(UpdateActions);
		}

		private void UpdateActions()
		{
			// Activity actions are left out while a call is attached; otherwise they are included
			// subject to configuration. Related-data children get the same call so their actions
			// agree.
			ViewModelUtils.UpdateActions(Actions.ToArray(), _services.ConfigManager, Call != null ? CrmActionUtils.IncludeActivitesKind.DoNotInclude : CrmActionUtils.IncludeActivitesKind.IncludeButCheckConfig);
			foreach (CrmRelatedDataRecordViewModel model in RelatedData.ToEnumerableWithNullCheck())
			{
				model.UpdateActions(Call);
			}
		}

		/// <summary>
		/// Flattens the fields of all CRM records and merges fields whose name and value match
		/// ignoring case; the first field in each group supplies name, type, kind and value.
		/// Example: "Phone"="123" from two add-ins yields one field.
		/// </summary>
		public IEnumerable<ContactFieldViewModel> GetAllFields(string valueSeparator = ";")
		{
			if (CrmInfo == null)
				return Enumerable.Empty<ContactFieldViewModel>();

			return
				from s in CrmInfo.OriginalResults.ToEnumerableWithNullCheck().SelectMany(s => s.Records)
				from f in s.Fields.Select(z => new { s.Addin.AddinId, Field = z }).ToArray()
				group f by (f.Field.Name + f.Field.Value.ToSafeString()).ToUpper() into z
				select new
				{
					Name = z.First().Field.Name,
					Type = z.First().Field.Type,
					Kind = z.First().Field.WellKnownName,
					Value = z.First().Field.Value.ToSafeString()
				} into s
				select new ContactFieldViewModel(s.Name, s.Value, s.Type, s.Kind);
		}

		public CrmContactInfoModel CrmInfo { get; private set; }

		/// <summary>
		/// Related-data records are always synchronised first. For a view model built with CRM
		/// info, later calls stop after that step. A null crmContact keeps the previous CrmInfo,
		/// and a null or empty one gives the name back to Update from ContactModel.
		/// </summary>
		public void UpdateFromCrmContact(CrmContactInfoModel crmContact = null, CrmAddressBookRelatedDataRecordModel[] related = null, CustomCallActionModel[] custom = null)
		{
			RelatedData.BeginUpdate();
			try
			{
				RelatedData.Synchronize2(related.ToEnumerableWithNullCheck(), m => m.Id, vm => vm.Id, add => new CrmRelatedDataRecordViewModel(add, Call, _services), true, null, (vm, m) =>
				{
					vm.Update(m);
				});
			}
			finally
			{
				RelatedData.EndUpdate();
			}

			if (IsCreatedWithCrmInfo)
				return;

			if (crmContact != null)
				CrmInfo = crmContact;

			if (crmContact != null && !crmContact.IsEmpty)
			{
				IsNameFromCrm = true;
				IsNameAFamily = crmContact.NameType == CrmContactInfoModel.CrmNameType.Family;
				Name = crmContact.Name;
				Department = crmContact.Department;
				// Empty notes are dropped and each note is cut to at most 200 characters.
				AllNotes = crmContact.Notes.Where(w => !string.IsNullOrEmpty(w)).Select(s => s.SafeSubstring(0, 200)).ToArray();
				Photos = crmContact.Photos.ToArray();
			}
			else
			{
				IsNameFromCrm = false;
				Update(this.ContactModel, Call);
			}

			if (crmContact?.ContactTypes != null)
			{
				// Contact types are matched by their text, and each new type gets a view model
				// with its own colour.
				ContactTypes.Synchronize2(crmContact.ContactTypes, vm => vm.Text, m => m, m => new ColoredTextViewModel(m, ColorUtils.GetContactTypeColor(m)));
			}

			if (crmContact?.RecordTypes != null)
			{
				RecordTypes.Synchronize2(crmContact.RecordTypes, vm => vm.RecordTypeModel.UniqueId, m => m.UniqueId, m => new AddressBookRecordTypeViewModel(m, _services).ActivateInline(this), true, vm => vm.Deactivate(this));
			}

			var canActivity = _services.Session.CheckFeature(ControlledFeature.Pim_Activity);

			// Collects one mixed list of models; the Id and factory switches below decide which
			// action view model each becomes.
			List<object> objects = new List<object>();
			if (crmContact != null)
			{
				// Call actions need the activity feature and an attached call; the
				// CreatePhoneActivity action is always left out.
				objects.AddRange(crmContact.AddinActionsShort.Where(w =>
				{
					return w.SpecialKind != AddinActionKind.CallAction || canActivity;
				}).Where(w => w.ActionId != "CreatePhoneActivity" && (w.SpecialKind != AddinActionKind.CallAction || Call != null)).Cast<object>());
				objects.AddRange(crmContact.OtherActions);
			}
			// The add-contact action is represented by the contact info itself and needs at least
			// one addable record type plus the create-contact feature.
			bool canAddContact =
				crmContact?.CanAddRecordTypes?.IfNull(() => false, models => models.Any()) == true &&
				_services.Session.CheckFeature(ControlledFeature.Pim_AddressBook_CreateContact);
			if (canAddContact)
				objects.Add(crmContact);

			var includeRelated = _services.Session.CheckFeature(ControlledFeature.Pim_AddressBook_RelatedData);
			// A show-contact entry is added for each add-in result that has exactly one record and
			// related-data add-ins, but only when the name came from CRM.
			if (IsNameFromCrm && UcEnvironment.IsRelatedDataEnabled && crmContact != null && includeRelated)
 			{
				foreach (CrmAddinSearchResultModel result in crmContact.OriginalResults.ToEnumerableWithNullCheck().Where(w => w.Records != null && w.Records.Length == 1 && w.Addin.HasRelatedDataEnabledAddins))
				{
					CrmAddressBookRecordModel record = result.Records.First();
					objects.Add(record);
				}
			}

			// Custom actions are sorted by ActionId, so the index used for each Ordinal does not
			// depend on input order.
			CustomCallActionModel[] orderedCustom = Array.Empty<CustomCallActionModel>();
			if (custom != null)
			{
				objects.AddRange(custom);
				orderedCustom = custom.OrderBy(o => o.ActionId).ToArray();
			}

			// Ids are ActionId for custom actions, UniqueId for add-in actions, "#add" for the
			// add-contact entry and "#showContact" for contact and address-book records.
			Actions.Synchronize2(objects, vm => vm.Id, model =>
			{
				switch (model)
				{
				case CustomCallActionModel co:
					return co.ActionId;
				case CrmAddinActionModel ca:
					return ca.UniqueId;
				case CrmContactInfoModel _:
					return "#add";
				case ContactModel _:
				case CrmAddressBookRecordModel _:
					return "#showContact";
				default:
					throw new NotSupportedException("Not supported type");
				}
			}, model =>
			{
				switch (model)
				{
				case CustomCallActionModel co:
					return CrmAddinActionViewModel.CustomAction(co, _services, Array.IndexOf(orderedCustom, co)).ActivateInline(this);
				case CrmAddinActionModel ca:
					return new CrmAddinActionViewModel(ca, _services, Call).ActivateInline(this);
				case CrmContactInfoModel co:
					return CrmAddinActionViewModel.AddContact(co, _services, Call).ActivateInline(this);
				case ContactModel co:
					return CrmAddinActionViewModel.ShowContact(co, _services, Call).ActivateInline(this);
				case CrmAddressBookRecordModel co:
					return CrmAddinActionViewModel.ShowContactFromAddressBook(co, _services, Call).ActivateInline(this);
				default:
					throw new NotSupportedException("Not supported type");
				}
			}, true, vm => vm.Deactivate(this), (vm, obj) =>
			{
				vm.UpdateFrom(obj, Call);
				if (obj is CustomCallActionModel co)
					vm.Ordinal = CrmAddinActionViewModel.GetOrdinalFormCustomCallAction(Array.IndexOf(orderedCustom, co));
			});

			// Re-evaluates visibility of the new action set against the config and the current
			// call.
			UpdateActions();
		}
	}
}
