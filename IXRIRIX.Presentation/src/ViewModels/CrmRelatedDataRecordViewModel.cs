/*
 * Wraps one CRM related-data record for display: its title, description, local time, icon and
 * group heading, plus a list of action view models. The constructor fixes Id and kind, then calls
 * Update, UpdateGroupName and UpdateActions in that order. The last two read RelatedDataRecord and
 * DateTime, which Update sets, so Update has to run first. A later Update refreshes the displayed
 * fields but does not recompute the group name; only a language change does. UpdateActions can be
 * called again with another call to rebuild the actions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Utils;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CrmRelatedDataRecordViewModel : TranslatableViewModel
    {
        private readonly IServices _services;
        /// <summary>
        /// The combined services are handed on to every action view model, and ConfigManager is
        /// read when the actions' settings are applied.
        /// </summary>
        public interface IServices : CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices
        {
            IConfigManager ConfigManager { get; }
        }

        private string _translatedGroupName;
        private string _groupName;
        private RawImage _icon;
        private string _timeFormatted;
        private string _title;
        private string _description;
        private DateTime _dateTime;
        public ObservableCollectionEx<CrmAddinActionViewModel> Actions { get; } = new ObservableCollectionEx<CrmAddinActionViewModel>();

        public CrmRelatedDataRecordViewModel(CrmAddressBookRelatedDataRecordModel m, ICallSourceModel call, IServices services)
        {
            _services = services;
            Id = m.Id;
            RelatedDataKind = m.RelatedRecordType.Kind;
            Update(m);
            UpdateGroupName();
            UpdateActions(call);
        }

        public void Update(CrmAddressBookRelatedDataRecordModel m)
        {
            // A view model stays bound to one record, so an update carrying a different id or kind
            // throws instead of silently rebinding.
            if (Id != m.Id || RelatedDataKind != m.RelatedRecordType.Kind) throw new InvalidOperationException("Ids/kind mismatch!");
            // The stored model is replaced so that a later UpdateActions reads the new record's
            // actions.
            RelatedDataRecord = m;
            Title = m.Title; DateTime = m.DateTimeUtc; Description = m.Description;

            // Time
            var localTime = m.DateTimeUtc.ToLocalTime();
            // DateTime ends up holding the local time, which UpdateGroupName formats into the date
            // heading.
            DateTime = localTime;
            // A local time of exactly midnight shows no time text; for example 00:00 gives "",
            // while 14:30 gives the long time string of the current culture.
            TimeFormatted = localTime.IsMidnight() ? "" : localTime.ToLongTimeString();

            // Icon
            bool smallIcon;
            // Takes the image variant closest to 32 and ignores the small-icon flag; a record
            // without an icon leaves Icon null.
            Icon = m.Icon?.GetClosest(UcSizeF.Size32, out smallIcon);
        }

        public void UpdateActions(ICallSourceModel call)
        {
            // Actions can be updated without recreating the VM
            var models = RelatedDataRecord.Actions.Cast<object>().ToList<object>();
            // With the collection cleared first, Synchronize2 finds nothing to match, so every
            // action view model is created anew.
            Actions.Clear();
            Actions.BeginUpdate();
            // Add-in actions are keyed by UniqueId and a contact by the fixed key "#showContact";
            // any other model type throws NotSupportedException in both the key and the factory
            // function.
            Actions.Synchronize2(
                models,
                vm => vm.Id,
                model => model switch
                {
                    CrmAddinActionModel aa => aa.UniqueId,
                    ContactModel _ => "#showContact",
                    _ => throw new NotSupportedException("Not supported type"),
                },
                model => model switch
                {
                    CrmAddinActionModel aa => new CrmAddinActionViewModel(aa, _services, call),
                    ContactModel contact => CrmAddinActionViewModel.ShowContact(contact, _services, call),
                    _ => throw new NotSupportedException("Not supported type")

                }, updateExisting: true);

            // With a call, activity actions are included subject to configuration; without one
            // they are left out. This step runs only when at least one action exists.
            if (Actions.Any()) ViewModelUtils.UpdateActions(Actions.ToArray(), _services.ConfigManager, call != null ? CrmActionUtils.IncludeActivitesKind.IncludeButCheckConfig : CrmActionUtils.IncludeActivitesKind.DoNotInclude);

            // Closes the batch opened by BeginUpdate above.
            Actions.EndUpdate();
        }
        
        public CrmAddressBookRelatedDataRecordModel RelatedDataRecord { get; private set; }
        public RelatedDataKind RelatedDataKind { get; }

        public string TimeFormatted
        {
            get => _timeFormatted;
            set => SetField(ref _timeFormatted, value, nameof(TimeFormatted));
        }
        public string Title
        {
            get => _title;
            set => SetField(ref _title, value, nameof(Title));
        }
        public string Description
        {
            get => _description;
            set => SetField(ref _description, value, nameof(Description));
        }
        public DateTime DateTime
        {
            get => _dateTime;
            set => SetField(ref _dateTime, value, nameof(DateTime));
        }

        public string TranslatedGroupName
        {
            get => _translatedGroupName;
            private set => SetField(ref _translatedGroupName, value, nameof(TranslatedGroupName));
        }
        [Translatable(nameof(TranslatedGroupName))]
        public string GroupName
        {
            get => _groupName;
            set => SetField(ref _groupName, value, nameof(GroupName));
        }

        private void UpdateGroupName()
        {
            // Child records are grouped under their record type's name; all other kinds are
            // grouped by date, shown as today, yesterday or the long date pattern.
            if (RelatedDataKind == RelatedDataKind.Child)
            {
                GroupName = RelatedDataRecord.RelatedRecordType.Name;
            }
            else
            {
                // The culture comes from the translator's resolved language, so the date heading
                // follows the UI language and not the system culture.
                var currentCulture = LocalizationUtils.CreateCultureInfo(Common.Localization.Translator.Default.ResolvedLanguage);
                GroupName = DateTime.ToStringTodayYesterday(currentCulture.DateTimeFormat.LongDatePattern, currentCulture);
            }
        }

        public RawImage Icon
        {
            get => _icon;
            set => SetField(ref _icon, value, nameof(Icon));
        }

        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // The group name is rebuilt in the new language before the base handling runs.
            UpdateGroupName();
            base.OnLanguageChanged(sender, e);
        }
    }
}
