/*
 * Holds one CRM addin's settings and capability flags, with most properties set only through the
 * static factories. FromAddin and FromBlob both end in Create, which copies capability flags from
 * a CrmAddinInfo and combines them with caller settings. Create also derives some values, such as
 * Cached and CreateActivityOnCallEnd, from both. The parameterless constructor serves JSON
 * deserialization, while the private constructor that takes a type is the only place Type is set.
 * Error stays out of JSON, and only its message is written through ErrorText.
 */
using Newtonsoft.Json;
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Domain.Misc;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddinModel
    {
        public int Priority { get; private set; }

        /// <summary>
        /// Reads through Type, so it depends on the model having been built with the constructor
        /// that takes a type.
        /// </summary>
        public string CrmAddinTypeId => Type.AddinTypeId;

        public string AddinId { get; private set; }

        public bool Cached { get; private set; }

        public bool Enabled { get; private set; }

        public string Name { get; private set; }

        [JsonIgnore]
        public Exception Error { get; set; }

        /// <summary>
        /// Serialized in place of Error, carrying only the exception message; null when there is no
        /// error.
        /// </summary>
        [JsonProperty]
        private string ErrorText => Error?.Message;

        public bool HasError => Error != null;

        public int CacheFrequency { get; private set; }

        public CacheFrequencyUnit CacheFrequencyUnit { get; private set; }

        public bool IsEventsAddin { get; private set; }

        public CrmAddinPersistence Persistence { get; private set; }

        public string Description { get; private set; }

        public bool HasModifyFeature { get; private set; }

        public bool HasCursorFeature { get; private set; }

        public bool HasSearchFeature { get; private set; }

        public bool HasActivityActionFeatureCreate { get; private set; }

        public bool HasActivityActionFeatureShow { get; private set; }

        public bool HasActionFeatureShow { get; private set; }

        public bool ShowActivityOnCall { get; private set; }

        public bool EnableActivitiesOnInternalNumbers { get; private set; }

        public bool CreateActivityOnCallEnd { get; private set; }

        public CrmActivityAutoPopOption AutoPopOption { get; private set; }

        public CrmAddinType Type { get; }

        [JsonIgnore]
        public ImageSet ImageSet { get; private set; }

        public bool HasRelatedDataFeature { get; private set; }

        public bool RelatedDataEnabled { get; private set; }

        [JsonIgnore]
        public string[] RelatedDataEnabledAddins { get; set; }

        /// <summary>
        /// False for both a null array and an empty one, so callers need no separate null check.
        /// </summary>
        [JsonIgnore]
        public bool HasRelatedDataEnabledAddins => RelatedDataEnabledAddins != null && RelatedDataEnabledAddins.Length > 0;

        public bool IsOsab => Persistence == CrmAddinPersistence.Osab;

        public bool IsReady { get; set; }

        public OsabKind OsabKind { get; private set; }

        /// <summary>
        /// Describes the addin by its runtime type and keeps the addin's own Id, with every other
        /// setting at the Create defaults: enabled, priority 0, not persistent and no error.
        /// </summary>
        public static CrmAddinModel FromAddin(ICrmAddin addin)
        {
            var info = new CrmAddinInfo(new CrmAddinType(addin.GetType()));

            return Create(info, addin.Id);
        }

        public static CrmAddinModel Create(CrmAddinInfo info, string id = null, bool enabled = true, int priority = 0, string name = null,
        CrmAddinPersistence persitence = CrmAddinPersistence.NotPersistent,
        bool isCached = false, int cacheFreq = 60, CacheFrequencyUnit cacheFrequencyUnit = CacheFrequencyUnit.MinutesHourly,
            bool createActivityOnCallEnd = false, bool showActivityOnCall = false, bool enableActivitiesOnInternalNumber = false, CrmActivityAutoPopOption autoPop = CrmActivityAutoPopOption.Never,
            bool relatedDataEnabled = false,
            Exception error = null,
            OsabKind osabKind = OsabKind.NotAnOsab
            )
        {
            // Cached can be true only for an addin with a cursor feature: without a search feature
            // it is forced true, otherwise it follows isCached. For example, cursor plus search
            // with isCached false gives false, and cursor alone gives true.
            return new CrmAddinModel(info.Type)
            {
                Cached = info.HasCursorFeature && (!info.HasSearchFeature || isCached),
                CacheFrequency = cacheFreq,
                CacheFrequencyUnit = cacheFrequencyUnit,
                Enabled = enabled,
                Persistence = persitence,
                OsabKind = osabKind,
                Name = name ?? info.GetDescription(),
                ImageSet = info.IconSet,
                Priority = priority
            }.Do(s =>
            {
                // With no id a new GUID is generated in the 32-hex-digit "N" format, so each call
                // without an id gets a distinct AddinId. Name falls back to the info description,
                // while Description always takes it.
                s.AddinId = id ?? Guid.NewGuid().ToString("N");
                s.Description = info.GetDescription();
                // A request to create an activity on call end is dropped when the addin lacks the
                // create activity feature.
                s.CreateActivityOnCallEnd = createActivityOnCallEnd && info.HasActivityFeatureCreate;
                s.AutoPopOption = autoPop;
                s.ShowActivityOnCall = showActivityOnCall;
                s.HasActivityActionFeatureCreate = info.HasActivityFeatureCreate;
                s.HasActivityActionFeatureShow = info.HasActivityFeatureShow;
                s.HasActionFeatureShow = info.HasActionFeatureShow;
                s.HasCursorFeature = info.HasCursorFeature;
                s.HasSearchFeature = info.HasSearchFeature;
                s.HasModifyFeature = info.HasModifyFeature;
                s.HasRelatedDataFeature = info.HasRelatedDataFeature;
                s.IsEventsAddin = info.IsEventsAddin;
                s.RelatedDataEnabled = relatedDataEnabled;
                s.EnableActivitiesOnInternalNumbers = enableActivitiesOnInternalNumber;
                s.Error = error;
            });
        }

        /// <summary>
        /// Rebuilds a model from a stored configuration blob, passing every blob setting on to
        /// Create.
        /// </summary>
        public static CrmAddinModel FromBlob(CrmAddinInfo info, Common.Core.ConfigurationBlob.CrmAddinBlob blob, string id = null, Exception error = null, CrmAddinPersistence persistence = CrmAddinPersistence.NotPersistent)
        {
            // A blob in HourHourly unit becomes MinutesHourly using CacheFrequencyMinutes, e.g.
            // HourHourly with 30 minutes gives 30 MinutesHourly. Any other unit keeps
            // CacheFrequency and its unit unchanged.
            var freq = blob.CacheFrequencyUnit == CacheFrequencyUnit.HourHourly ? blob.CacheFrequencyMinutes : blob.CacheFrequency;
            var unit = blob.CacheFrequencyUnit == CacheFrequencyUnit.HourHourly ? CacheFrequencyUnit.MinutesHourly : blob.CacheFrequencyUnit;
            return Create(info, id, blob.Enabled, blob.Priority, blob.Name, persistence, blob.Cached, freq, unit, blob.CreateActivityOnCallEnd, blob.ShowActivityOnCall, blob.EnableActivitiesOnInternalNumbers, blob.AutoPopOption, blob.RelatedDataEnabled, error, blob.OsabKind);
        }

        /// <summary>
        /// Used by JSON deserialization; Type is not assigned here, since only the other
        /// constructor sets it.
        /// </summary>
        [JsonConstructor]
        CrmAddinModel() { }

        CrmAddinModel(CrmAddinType type)
        {
            Type = type;
        }
    }
}
