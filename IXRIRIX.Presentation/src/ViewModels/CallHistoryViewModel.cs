/*
 * Presents one call history entry. It picks the contact to show from the call direction, maps
 * direction and answered state to a history direction, and formats the start time for the row and
 * for a day group name. Caller and called contacts are activated and deactivated with this view
 * model. While active, changes to the shown contact and its actions are relayed as changes to this
 * class's own properties. Group names are rebuilt on language change or through
 * UpdateTimeRelatedData, and GroupNameForSorting orders groups newest first as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Extensions;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CallHistoryViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
    {
        private string _translatedGroupName;
        private string _groupName;
        private string _translatedDateTimeFormatted;
        private ContactViewModel.IServices _services;
        /// <summary>
        /// Format string for the local start time. The default "T" is the long time pattern.
        /// </summary>
        private readonly string _dateTimeFormat;
        /// <summary>
        /// When set, formatting goes through ToStringTodayYesterday instead of a plain ToString.
        /// </summary>
        private readonly bool _replaceTodayYesterday;
        private string _groupNameForSorting;
        private string _dateTimeFormatted;

        public CallHistoryViewModel(CallHistoryItemModel item, ContactViewModel.IServices services, string dateTimeFormat = "T", bool replaceTodayYesterday = false)
        {
            _services = services;
            _dateTimeFormat = dateTimeFormat;
            _replaceTodayYesterday = replaceTodayYesterday;
            Item = item;
            Id = item.UniqueId;
            // Stored in local time. All formatting and grouping work on this value.
            var startTimeLocal = item.StartTimeUtc.ToLocalTime();
            DateTime = startTimeLocal;

            IsAnswered = item.IsAnswered;

            // UpdateTimeRelatedData formats the same value again and also sets the group name.
            DateTimeFormatted = replaceTodayYesterday ? startTimeLocal.ToStringTodayYesterday(dateTimeFormat) : startTimeLocal.ToString(dateTimeFormat);
            UpdateTimeRelatedData();

            // Called stays null when the item has no called contact, so Contact can be null for
            // outgoing or internal calls. A contact of unknown type becomes an unknown
            // placeholder.
            if (item.CalledContact != null)
            {
                Called = item.CalledContact.Type == ContactModel.ContactType.Unknown ? ContactViewModel.Unknown("Unknown caller", services, item) : new ContactViewModel(item.CalledContact, services, item);
            }
            if (item.CallerContact != null)
            {
                Caller = item.CallerContact.Type == ContactModel.ContactType.Unknown ? ContactViewModel.Unknown("Unknown caller", services, item) : new ContactViewModel(item.CallerContact, services, item);
            }
            else
            {
                // Caller is always set, falling back to an unknown placeholder.
                Caller = ContactViewModel.Unknown("Unknown caller", services, item);
            }
            // Outgoing and internal calls show the called party; other directions show the caller,
            // which is never null.
            Contact = item.Direction == CallDirection.Outgoing || item.Direction == CallDirection.Internal ? Called : Caller;

            // Answered incoming calls are Inbound, and any other answered call is Outbound.
            // Unanswered incoming calls are Missed, and any other unanswered call gets All.
            if (item.IsAnswered)
            {
                Direction = item.Direction == CallDirection.Incoming ? CallHistoryDirection.Inbound : CallHistoryDirection.Outbound;
            }
            else
            {
                Direction = item.Direction == CallDirection.Incoming ? CallHistoryDirection.Missed : CallHistoryDirection.All;
            }

            UpdateGroupName();
            Translate();
        }

        /// <summary>
        /// Re-formats from the stored DateTime. A later call can therefore change the today and
        /// yesterday labels as the current date moves.
        /// </summary>
        public void UpdateTimeRelatedData()
        {
            DateTimeFormatted = _replaceTodayYesterday ? DateTime.ToStringTodayYesterday(_dateTimeFormat) : DateTime.ToString(_dateTimeFormat);
            UpdateGroupName();
        }

        public bool IsAnswered { get; }

        /// <summary>
        /// An entry with no contact counts as unknown.
        /// </summary>
        public bool IsUnknown => Contact?.IsUnknown ?? true;

        /// <summary>
        /// Child contacts are activated with this as owner. Contact is either Caller or Called, and
        /// its handlers are removed again in InnerDeactivate.
        /// </summary>
        protected override void InnerActivate()
        {
            base.InnerActivate();
            Caller?.Activate(this);
            Called?.Activate(this);
            if (Contact != null)
            {
                Contact.Actions.CollectionChanged += ActionsOnCollectionChanged;
                Contact.Actions.ItemPropertyChanged += ActionsOnItemPropertyChanged;
                Contact.PropertyChanged += ContactOnPropertyChanged;
            }
        }

        /// <summary>
        /// Any change to an action's properties is reported as a change of the whole ordered list.
        /// </summary>
        private void ActionsOnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(VisibleOrderedActions));
        }

        private void ActionsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(VisibleOrderedActions));
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            Caller?.Deactivate(this);
            Called?.Deactivate(this);
            if (Contact != null)
            {
                Contact.Actions.CollectionChanged -= ActionsOnCollectionChanged;
                Contact.Actions.ItemPropertyChanged -= ActionsOnItemPropertyChanged;
                Contact.PropertyChanged -= ContactOnPropertyChanged;
            }
        }

        [CanBeNull]
        public ContactViewModel Contact { get; }

        [CanBeNull]
        public ContactViewModel Caller { get; }

        [CanBeNull]
        public ContactViewModel Called { get; }

        public string TranslatedGroupName
        {
            get => _translatedGroupName;
            private set => SetField(ref _translatedGroupName, value, nameof(TranslatedGroupName));
        }

        [Translatable(nameof(TranslatedGroupName))]
        public string GroupName
        {
            get => _groupName;
            set
            {
                if (SetField(ref _groupName, value, nameof(GroupName)))
                {
                    // Skips the sort key for a default date. The key is long.MaxValue minus the
                    // day's Unix seconds, so a day one day later gets a key 86400 lower. For dates
                    // after 1970 the key keeps 19 digits, so text order matches numeric order and
                    // newer days sort first.
                    if (DateTime.Date != DateTime.MinValue)
                    {
                        GroupNameForSorting = (long.MaxValue - DateTimeUtils.DateTimeToUnixTimestampSeconds(DateTime.Date)).ToString();
                    }
                }
            }
        }

        public CallHistoryItemModel Item { get; }

        public DateTime DateTime { get; }

        [Translatable(nameof(TranslatedDateTimeFormatted))]
        public string DateTimeFormatted
        {
            get => _dateTimeFormatted;
            private set => SetField(ref _dateTimeFormatted, value, nameof(DateTimeFormatted));
        }

        public string TranslatedDateTimeFormatted
        {
            get => _translatedDateTimeFormatted;
            private set => SetField(ref _translatedDateTimeFormatted, value, nameof(TranslatedDateTimeFormatted));
        }
        public CallHistoryDirection Direction { get; }

        /// <summary>
        /// Property names from the contact are matched against this class's own member names.
        /// TranslatedName and Department both feed DisplayName.
        /// </summary>
        private void ContactOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Initials))
                OnPropertyChanged(nameof(Initials));
            else if (e.PropertyName == nameof(Thumbnail))
                OnPropertyChanged(nameof(Thumbnail));
            else if (e.PropertyName == nameof(ContactViewModel.TranslatedName) || e.PropertyName == nameof(ContactViewModel.Department))
                OnPropertyChanged(nameof(DisplayName));
            else if (e.PropertyName == nameof(Number))
                OnPropertyChanged(nameof(Number));
        }

        /// <summary>
        /// Empty when there is no contact, so bindings never receive null.
        /// </summary>
        public IEnumerable<CrmAddinActionViewModel> VisibleOrderedActions => Contact?.VisibleOrderedActions ?? Enumerable.Empty<CrmAddinActionViewModel>();

        public RawImage CallStatusImage => ImageService.Default.GetImageForCallHistory(Direction);

        public RawImage Thumbnail => Contact?.Thumbnail;
        public string Initials => Contact?.Initials;

        /// <summary>
        /// Falls back to the department when the translated name is null or empty, and gives null
        /// when there is no contact.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var result = Contact?.TranslatedName;
                if (result.IsNullOrEmpty())
                    result = Contact?.Department;
                return result;
            }
        }

        public string Number => Contact?.Number;

        /// <summary>
        /// Uses the resolved language's long date pattern, so the group name follows the current
        /// language.
        /// </summary>
        private void UpdateGroupName()
        {
            var ci = LocalizationUtils.CreateCultureInfo(Translator.Default.ResolvedLanguage);
            GroupName = DateTime.ToStringTodayYesterday(ci.DateTimeFormat.LongDatePattern, ci);
        }

        public string GroupNameForSorting
        {
            get => _groupNameForSorting;
            protected set => SetField(ref _groupNameForSorting, value, nameof(GroupNameForSorting));
        }

        /// <summary>
        /// Rebuilt before the base handler runs, so any translation it triggers works on the group
        /// name in the new date pattern.
        /// </summary>
        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            UpdateGroupName();
            base.OnLanguageChanged(sender, e);
        }

        public void CopyToClipboard()
        {
            // Action lines are appended directly after the description, each ending with a line
            // break.
            var s = new StringBuilder(Item.ToActivityObject().Description);
            foreach (var a in ViewModelUtils.SaveVisibleActionsWithUrls(VisibleOrderedActions))
            {
                s.AppendLine(a);
            }
            Platform.Current.CopyToClipboard(s.ToString());
        }
    }
}
