using System.Collections.Generic;
using System.Reflection;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// What an add-in kind offers, read from its interfaces and attributes (or, for legacy add-ins,
    /// from the capabilities they report).
    /// </summary>
    public class CrmAddinInfo
    {
        private readonly string _brandingDescription;

        public CrmAddinInfo(CrmAddinType type)
        {
            Type = type;
            var t = type.GetRealType();
            if (t == null)
            {
                Description = type.TypeFullName;
                IconSet = new ImageSet();
                return;
            }

            var descr = t.GetCustomAttribute<CrmAddinDescriptionAttribute>();
            var action = t.GetCustomAttribute<CrmAddinActionFeatureParametersAttribute>();
            var modify = t.GetCustomAttribute<CrmAddinModifyFeatureParametersAttribute>();
            Description = descr?.Description ?? t.Name;
            _brandingDescription = descr?.BrandingDescription;
            IsEventsAddin = descr?.WithEvents == true;
            IconSet = ImageSet.FromResources(t.Assembly, t.Name);

            HasSearchFeature = typeof(ISearchFeature).IsAssignableFrom(t);
            HasCursorFeature = typeof(ICursorFeature).IsAssignableFrom(t);
            HasActionFeature = typeof(IActionFeature).IsAssignableFrom(t);
            HasRelatedDataFeature = typeof(IRelatedDataFeature).IsAssignableFrom(t);
            HasModifyFeature = typeof(IModifyFeature).IsAssignableFrom(t);
            var activity = typeof(IActivityActionFeature).IsAssignableFrom(t);
            // Without the attribute, the interfaces alone decide.
            HasActionFeatureShow = HasActionFeature && (action?.CanShowRecord ?? true);
            HasActivityFeatureCreate = activity && (action?.CanCreateActivity ?? true);
            HasActivityFeatureShow = activity && (action?.CanShowActivity ?? true);
            HasModifyFeatureAddContact = HasModifyFeature && (modify?.CanAddContact ?? true);
        }

        /// <summary>
        /// A V3 add-in; capabilities use the legacy server's keys (LIVE, CACHE, SHOWCONTACT, ...).
        /// </summary>
        public static CrmAddinInfo Legacy(string typeName, string assemblyName, IDictionary<string, bool> capabilities, string displayName, ImageSet icons)
        {
            bool Cap(string key) => capabilities != null && capabilities.TryGetValue(key, out var v) && v;
            return new CrmAddinInfo(new CrmAddinType(typeName, assemblyName, true))
            {
                Description = displayName ?? typeName,
                IconSet = icons ?? new ImageSet(),
                HasSearchFeature = Cap("LIVE"),
                HasCursorFeature = Cap("CACHE"),
                HasActionFeature = Cap("SHOWCONTACT") || Cap("ACTIVITYCREATE") || Cap("ACTIVITYSHOW"),
                HasActionFeatureShow = Cap("SHOWCONTACT"),
                HasActivityFeatureCreate = Cap("ACTIVITYCREATE"),
                HasActivityFeatureShow = Cap("ACTIVITYSHOW"),
                HasModifyFeature = Cap("CREATECONTACT"),
                HasModifyFeatureAddContact = Cap("CREATECONTACT"),
                IsEventsAddin = Cap("EVENTS"),
            };
        }

        public CrmAddinType Type { get; }
        public string Description { get; private set; }
        public ImageSet IconSet { get; private set; }
        public bool HasSearchFeature { get; private set; }
        public bool HasCursorFeature { get; private set; }
        public bool HasActionFeature { get; private set; }
        public bool HasActionFeatureShow { get; private set; }
        public bool HasActivityFeatureCreate { get; private set; }
        public bool HasActivityFeatureShow { get; private set; }
        public bool HasModifyFeature { get; private set; }
        public bool HasModifyFeatureAddContact { get; private set; }
        public bool HasRelatedDataFeature { get; private set; }
        public bool IsEventsAddin { get; private set; }

        /// <summary>
        /// The branded description when the add-in names a branding key that is set, else Description.
        /// </summary>
        public string GetDescription() =>
            _brandingDescription.IsNullOrEmpty()
                ? Description
                : Branding.Branding.Current.TryGetStringOrDefault(_brandingDescription, Description);

        public override string ToString() => $"{Description} ({Type})";
    }
}
