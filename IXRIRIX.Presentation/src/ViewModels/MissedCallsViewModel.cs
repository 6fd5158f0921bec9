/*
 * Prepares a group of missed calls for display. Update stores the model, replaces the call-history
 * view model built from the first call, takes its contact and starts an avatar fetch, then calls
 * Refresh. Refresh recomputes the count and the same-number flag and starts a CRM lookup.
 * TranslatedDescription is formatted from MissedCallsCount and TranslatedDateTime, the time of the
 * latest call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
    public class MissedCallsViewModel : TranslatableViewModel, ViewModelWithLifecycle.IOwner
    {
        private readonly ContactViewModel.IServices _services;
        public MissedCallsViewModel(MissedCallsModel models, ContactViewModel.IServices services) {
            _services = services;
            Update(models);
        }

        /// <summary>
        /// A null MissedCalls gives a count of 0 and a flag of true, because the missing distinct
        /// count defaults to 1. Three calls from two dial strings give a count of 3 and a flag of
        /// false.
        /// </summary>
        public void Refresh()
        {
            MissedCallsCount = MissedCalls?.Calls.Length ?? 0;
            IsAllOfTheSameNumber = (MissedCalls?.Calls.Select(m => m.Contact.DialString).Distinct().Count() ?? 1) == 1;

            if (Contact != null)
            {
                var copy = Contact;
                Task.Run(() => copy.FetchCrmInfo());
            }
        }

        public void Update(MissedCallsModel missedCalls)
        {
            MissedCalls = missedCalls;
            // The previous history view model is released before being replaced, so only one is
            // owned at a time.
            _callHistory?.Deactivate(this);
            _callHistory = null;
            // The first element of Calls supplies the history entry and the contact.
            var last = MissedCalls?.Calls.First();
            if (last != null)
            {
                _callHistory = new CallHistoryViewModel(last, _services, "T", false).ActivateInline(this);
                Contact = _callHistory.Contact;
                var copy = Contact;
                if (copy != null)
                {
                    Task.Run(() => copy.FetchAvatar());
                }
            }
            Refresh();
        }
        public bool IsAllOfTheSameNumber { get => _isAllOfTheSameNumber; private set => SetField(ref _isAllOfTheSameNumber, value); }
        public string TranslatedDescription { get => _translatedDescription; set => SetField(ref _translatedDescription, value); }
        [Translatable(nameof(TranslatedDescription), FormattedString = "Missed calls: <1>. Last at <2>", ParameterProperties = new[] {nameof(MissedCallsCount), nameof(TranslatedDateTime)})]
        public int MissedCallsCount { get => _missedCallsCount; private set => SetField(ref _missedCallsCount, value); }
        public MissedCallsModel MissedCalls { get; private set; }
        /// <summary>
        /// Picks the latest start among all calls, whatever their order in the array.
        /// </summary>
        public DateTime MaxTimeUtc => MissedCalls.Calls.Max(m => m.StartTimeUtc);
        CallHistoryViewModel _callHistory { get; set; }
        public ContactViewModel Contact { get => _contact; private set => SetField(ref _contact, value); }

        /// <summary>
        /// Converts the latest start time to local time and renders its date with the long date
        /// pattern of the current UI language's culture, using today/yesterday wording where it
        /// applies. The short time is placed in front.
        /// </summary>
        public string TranslatedDateTime
        {
            get
            {
                var dt = MaxTimeUtc.ToLocalTime();
                var ci = Translator.Default.ResolvedLanguage.GetAttributeOfType<CultureNameAttribute>().GetCultureInfo();
                var translatedDate = (TranslatedString) dt.Date.ToStringTodayYesterday(ci.DateTimeFormat.LongDatePattern, ci);
                return $"{dt.ToShortTimeString()}, {(string)translatedDate}";
            }
        }

        private string _translatedDescription;
        private bool _isAllOfTheSameNumber;
        private int _missedCallsCount;
        private ContactViewModel _contact;
    }
}
