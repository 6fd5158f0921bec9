/*
 * Wraps one CrmAddinModel for a settings screen: the constructor copies the add-in's values and
 * capability flags into bindable properties, then builds the cache status once. Changes to cache
 * state, error, counts or last cache time each go through UpdateCacheStatusText, which picks one
 * status parameter. The Translatable attributes turn that parameter and the record counts into
 * TranslatedCacheStatusText, choosing the full or delta layout. Setting VersionInfo updates the
 * update flag, phrases and Version together. No setter here writes back to the wrapped model.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    /// <summary>
    /// Editable settings and live cache status for one connected add-in.
    /// </summary>
    public class CrmAddinModelViewModel : TranslatableViewModel
    {
        private string _name;
        private bool _enabled;
        private bool _cached;
        private int _cacheFrequency;
        private CacheFrequencyUnit _cacheFrequencyUnit;
        private int _priority;
        private bool _isCacheInProgress;
        /// <summary>
        /// Stays DateTime.MinValue until a cache time is set, which UpdateCacheStatusText reads as
        /// no cache yet.
        /// </summary>
        private DateTime _lastCacheTime;
        /// <summary>
        /// Backs RecordsCountInProgress.
        /// </summary>
        private int _cacheRecordsCount;
        private string _translatedCacheStatusText;
        private string _cacheError;
        /// <summary>
        /// Backs both TranslatedCacheStatusParameter and TranslatedDeltaCacheStatusParameter. Its
        /// runtime type (null, String, Int32 or DateTime) selects the branch of the status format.
        /// </summary>
        private object _translatedCacheStatusParameter;
        private bool _createActivityOnCallEnd;
        private bool _showActivityOnCall;
        private bool _enableActivitiesOnInternalNumbers;
        private int _totalRecordsCount;
        private CrmActivityAutoPopOption _autoPopOption;
        private VersionResult _versionInfo;
        private bool _canUpdate;
        private string _updatePhrase;
        private bool _isDeltaCache;
        private int _cacheRecordsRemoved;
        private bool _relatedDataEnabled;
        private string _translatedUpdatePhrase;
        private string _updateAdvisory;

        /// <summary>
        /// Kept for the values read live, NameOrDefault's fallback and the two Osab pass-throughs;
        /// the other settings are copies taken in the constructor.
        /// </summary>
        public CrmAddinModel AddinModel { get; }

        public CrmAddinModelViewModel(CrmAddinModel addin, UcSession session)
        {
            AddinModel = addin;

            Enabled = addin.Enabled;
            // If this is true, the setter already builds a status here, before CacheError and the
            // counts have values; the call at the end rebuilds it from the final state.
            Cached = addin.Cached;
            
            // The capability flags are fixed at construction; the settings below stay editable.
            CanCache = addin.HasCursorFeature;
            CanSearch = addin.HasSearchFeature;
            CanShowRecord = addin.HasActionFeatureShow;
            CanCreateActivity = addin.HasActivityActionFeatureCreate;
            CanShowActivity = addin.HasActivityActionFeatureShow;
            CreateActivityOnCallEnd = addin.CreateActivityOnCallEnd;
            AutoPopOption = addin.AutoPopOption;
            ShowActivityOnCall = addin.ShowActivityOnCall;
            EnableActivitiesOnInternalNumbers = addin.EnableActivitiesOnInternalNumbers;
            
            Name = addin.Name;
            TypeName = addin.Description;
            Priority = addin.Priority;
            CacheFrequency = addin.CacheFrequency;
            CacheFrequencyUnit = addin.CacheFrequencyUnit;
            // Related data is on only when both the add-in setting and the session feature allow
            // it.
            RelatedDataEnabled = addin.RelatedDataEnabled && session.CheckFeature(ControlledFeature.RelatedData);
            // Unlike RelatedDataEnabled, this flag depends only on the add-in, not on the session
            // feature check.
            CanShowRelatedData = addin.HasRelatedDataFeature;
            // Called last so the status reflects Cached and the other values already set.
            UpdateCacheStatusText();
        }

        public bool IsOsab => AddinModel.IsOsab;
        public OsabKind OsabKind => AddinModel.OsabKind;
        public bool CanShowRelatedData { get; }
        public bool CanShowRecord { get; }
        public bool CanShowActivity { get; }
        public bool CanCreateActivity { get; }

        public bool RelatedDataEnabled { get => _relatedDataEnabled; set => SetField(ref _relatedDataEnabled, value); }
        public int Priority { get => _priority; set => SetField(ref _priority, value); }
        public bool CanCache { get; }
        public bool CanSearch { get; }
        public string TypeName { get; }

        /// <summary>
        /// Every input to the status text rebuilds it when its value really changes.
        /// </summary>
        public bool IsCacheInProgress { get => _isCacheInProgress; set { if (SetField(ref _isCacheInProgress, value)) UpdateCacheStatusText(); }}

        public bool IsDeltaCache { get => _isDeltaCache; set { if (SetField(ref _isDeltaCache, value)) UpdateCacheStatusText(); } }
        
        /// <summary>
        /// The total has no branch of its own in UpdateCacheStatusText; it only fills &lt;2&gt; in
        /// both status formats.
        /// </summary>
        public int TotalRecordsCount { get => _totalRecordsCount; set { if (SetField(ref _totalRecordsCount, value)) UpdateCacheStatusText(); } }
        /// <summary>
        /// Fills &lt;1&gt; of the in-progress text and &lt;3&gt; (new/modified records) of the
        /// delta last-cache text.
        /// </summary>
        public int RecordsCountInProgress { get => _cacheRecordsCount; set { if (SetField(ref _cacheRecordsCount, value)) UpdateCacheStatusText(); } }
        /// <summary>
        /// Used only by the delta format, as &lt;4&gt; (deleted records).
        /// </summary>
        public int RecordsRemovedInProgress { get => _cacheRecordsRemoved; set { if (SetField(ref _cacheRecordsRemoved, value)) UpdateCacheStatusText(); } }
        public string CacheError {get => _cacheError; set { if (SetField(ref _cacheError, value)) UpdateCacheStatusText(); } }
        /// <summary>
        /// Setting this back to DateTime.MinValue sends the status to the Unknown branch unless an
        /// earlier branch applies.
        /// </summary>
        public DateTime LastCacheTime { get => _lastCacheTime; set { if (SetField(ref _lastCacheTime, value)) UpdateCacheStatusText(); } }

        /// <summary>
        /// The precedence is not cached, then error, then progress count, then last cache time,
        /// then unknown; the type of the stored parameter selects the format branch.
        /// </summary>
        private void UpdateCacheStatusText()
        {
            // Example: Cached false stores null, and the format's empty branch shows "Unknown"
            // whatever the error or counts are.
            if (!Cached)
            {
                // Delta and full status share one backing field and differ only in the format and
                // parameters used to translate them.
                if (IsDeltaCache)
                    TranslatedDeltaCacheStatusParameter = null;
                else 
                    TranslatedCacheStatusParameter = null;
            }
            else if (!CacheError.IsNullOrEmpty())
            {
                // An error outranks progress, so a failed run still showing IsCacheInProgress true
                // displays the error text.
                if (IsDeltaCache)
                    TranslatedDeltaCacheStatusParameter = CacheError;
                else
                    TranslatedCacheStatusParameter = CacheError;
            }
            else if (IsCacheInProgress) 
            {
                // Example: Cached true, no error, in progress with RecordsCountInProgress 250
                // stores Int32 250, giving "Caching in progress, 250 records complete".
                if (IsDeltaCache)
                    TranslatedDeltaCacheStatusParameter = RecordsCountInProgress;
                else
                    TranslatedCacheStatusParameter = RecordsCountInProgress;
            }
            else if (LastCacheTime != DateTime.MinValue)
            {
                if (IsDeltaCache)
                    TranslatedDeltaCacheStatusParameter = LastCacheTime;
                else
                    TranslatedCacheStatusParameter = LastCacheTime;
            }
            else
            {
                if (IsDeltaCache)
                    TranslatedDeltaCacheStatusParameter = null;
                else
                    TranslatedCacheStatusParameter = null;
            }
        }

        /// <summary>
        /// The parameter type selects the text: a DateTime gives the last cache time and total, an
        /// Int32 gives progress, and a String shows the error.
        /// </summary>
        [Translatable(nameof(TranslatedCacheStatusText), 
            FormattedString = "{TranslatedCacheStatusParameter" +
                              "||(DateTime)=>Last cache: <1> (total records: <2>)" +
                              "||(Int32)=>Caching in progress, <1> records complete" +
                              "||(String)=><1>" +
                              "||=>Unknown}",
            ParameterProperties = new string[] {nameof(TranslatedCacheStatusParameter), nameof(TotalRecordsCount)})]
        public object TranslatedCacheStatusParameter 
        { 
            get => _translatedCacheStatusParameter; 
            private set => SetField(ref _translatedCacheStatusParameter, value); 
        }

        /// <summary>
        /// Targets the same TranslatedCacheStatusText as the full format. Its extra parameters add
        /// &lt;3&gt; from RecordsCountInProgress and &lt;4&gt; from RecordsRemovedInProgress, so
        /// after a delta run the counts from that run are shown next to the total.
        /// </summary>
        [Translatable(nameof(TranslatedCacheStatusText),
            FormattedString = "{TranslatedDeltaCacheStatusParameter" +
                              "||(DateTime)=>Last cache: <1> (total records: <2>, new/modified records: <3>, deleted records: <4>)" +
                              "||(Int32)=>Caching in progress, <1> records complete" +
                              "||(String)=><1>" +
                              "||=>Unknown}",
            ParameterProperties = new[] { nameof(TranslatedDeltaCacheStatusParameter), nameof(TotalRecordsCount), nameof(RecordsCountInProgress), nameof(RecordsRemovedInProgress) })]
        public object TranslatedDeltaCacheStatusParameter
        {
            get => _translatedCacheStatusParameter;
            private set => SetField(ref _translatedCacheStatusParameter, value);
        }
        /// <summary>
        /// Both Translatable attributes name this property as their output; no code in this class
        /// assigns it directly.
        /// </summary>
        public string TranslatedCacheStatusText { get => _translatedCacheStatusText; private set => SetField(ref _translatedCacheStatusText, value); }

        /// <summary>
        /// Falls back to the add-in description when no name has been set.
        /// </summary>
        public string NameOrDefault => Name.IsNullOrEmpty() ? AddinModel.Description : Name; 

        public string Name { get => _name; set => SetField(ref _name, value); }
        public CacheFrequencyUnit CacheFrequencyUnit { get => _cacheFrequencyUnit; set => SetField(ref _cacheFrequencyUnit, value); }
        public int CacheFrequency { get => _cacheFrequency; set => SetField(ref _cacheFrequency, value); }
        /// <summary>
        /// Not cached is the first check in UpdateCacheStatusText, so turning caching off or on
        /// switches the text between Unknown and the real state.
        /// </summary>
        public bool Cached { get => _cached; set { if (SetField(ref _cached, value)) UpdateCacheStatusText(); } }
        public bool Enabled { get => _enabled; set => SetField(ref _enabled, value); }

        public bool CreateActivityOnCallEnd { get => _createActivityOnCallEnd; set => SetField(ref _createActivityOnCallEnd, value); }
        public bool ShowActivityOnCall { get => _showActivityOnCall; set => SetField(ref _showActivityOnCall, value); }
        public bool EnableActivitiesOnInternalNumbers { get => _enableActivitiesOnInternalNumbers; set => SetField(ref _enableActivitiesOnInternalNumbers, value); }
        public CrmActivityAutoPopOption AutoPopOption { get => _autoPopOption; set => SetField(ref _autoPopOption, value); }

        public bool CanUpdate { get => _canUpdate; private set => SetField(ref _canUpdate, value); }

        /// <summary>
        /// Version is a parameter of this format, so the change notice for Version in the
        /// VersionInfo setter matters as much as the change to UpdatePhrase.
        /// </summary>
        [Translatable(nameof(TranslatedUpdatePhrase), FormattedString = "{UpdatePhrase} ({Version})")]
        public string UpdatePhrase { get => _updatePhrase; private set => SetField(ref _updatePhrase, value); }

        public string TranslatedUpdatePhrase { get => _translatedUpdatePhrase; private set => SetField(ref _translatedUpdatePhrase, value); }

        public string Version => VersionInfo?.NewVersion;

        public VersionResult VersionInfo
        {
            get => _versionInfo;
            set
            {
                // The update fields follow the latest check result.
                if (!SetField(ref _versionInfo, value)) return;
                // A null result or an UpdateAction of None both leave CanUpdate false. Clearing
                // VersionInfo also clears both phrases.
                CanUpdate = value != null && value.UpdateAction != VersionUpdateAction.None;
                UpdatePhrase = value?.HeaderPhrase;
                UpdateAdvisory = value?.PromptPhrase;
                // Version has no setter and is derived from VersionInfo, so its change has to be
                // raised here by hand.
                OnPropertyChanged(nameof(Version));
            }
        }

        public string UpdateAdvisory { get => _updateAdvisory; private set => SetField(ref _updateAdvisory, value); }
    }
}
