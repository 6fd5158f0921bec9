/*
 * Builds the list of feature rows shown for a CRM add-in, each a description with an enabled flag,
 * and translates each description on construction. GetFeatures maps the add-in's capability flags
 * to fixed rows. It adds a related-data row only when branding enables it, and replaces the whole
 * list when nothing is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CrmAddinInfoFeatureViewModel : TranslatableViewModel
    {
        private string _translatedDescription;

        [Translatable(nameof(TranslatedDescription))]
        public string Description { get; }
        public bool Enabled { get; }
        public string TranslatedDescription { get => _translatedDescription; set => SetField(ref _translatedDescription, value); }

        public static CrmAddinInfoFeatureViewModel[] GetFeatures(CrmAddinInfo info)
        {
            var type = info.Type;
            // An unrecognized type short-circuits to a single enabled row; info must be non-null,
            // since Type is read first.
            if (type.IsUnrecognized)
                return new[] { new CrmAddinInfoFeatureViewModel("CRM is new, and requires a download", true) };

            // Search or cursor support enables the first two rows. For example, with only
            // HasSearchFeature set, Address Book search, Caller details preview and Live mode are
            // enabled and the rest are disabled.
            var patternedFeatures = info.HasSearchFeature || info.HasCursorFeature;
            List<CrmAddinInfoFeatureViewModel> features = new List<CrmAddinInfoFeatureViewModel>()
            {
                new CrmAddinInfoFeatureViewModel("Address Book search", patternedFeatures),
                new CrmAddinInfoFeatureViewModel("Caller details preview", patternedFeatures),
                new CrmAddinInfoFeatureViewModel("Screen pop", info.HasActionFeatureShow),
                new CrmAddinInfoFeatureViewModel("Call activity logging", info.HasActivityFeatureCreate || info.HasActivityFeatureShow),
                new CrmAddinInfoFeatureViewModel("Add contact", info.HasModifyFeatureAddContact),
                new CrmAddinInfoFeatureViewModel("Live mode", info.HasSearchFeature),
                new CrmAddinInfoFeatureViewModel("Cached mode", info.HasCursorFeature),
            };

            if (Branding.General.RelatedDataEnabled.Value)
                features.Add(new CrmAddinInfoFeatureViewModel("Related data", info.HasRelatedDataFeature));

            // When every row is disabled, the list becomes a single enabled vendor row, so the
            // result always has at least one enabled entry.
            if (features.All(a => !a.Enabled))
            {
                features.Clear();
                features.Add(new CrmAddinInfoFeatureViewModel("Features provided by application vendor", true));
            }

            return features.ToArray();
        }

        public CrmAddinInfoFeatureViewModel(string description, bool enabled)
        {
            Description = description;
            Enabled = enabled;
            // Translate runs after Description is set, so TranslatedDescription gets filled.
            Translate();
        }
    }
}
