/*
 * Presents a dialing endpoint with a translatable, editable name, an enabled flag and a wizard
 * description. A view model is built either from a DialingEndpointModel or by
 * CreateArtificialTeamsForWizard, which yields a Teams entry with no model behind it
 * (DialingEndpoint stays null). Both paths call Translate after setting the names so the
 * translated properties are filled. HasNameChanged compares the translated original and current
 * names.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class DialingEndpointViewModel : TranslatableViewModel
    {
        /// <summary>
        /// Reserved id of the artificial Teams entry; IsArtificial compares Id against it.
        /// </summary>
        public const string ArtificialTeamsId = "#Artificial_Teams_For_Wizard";

        public DialingEndpointModel DialingEndpoint { get; private set; }
        public bool IsXsiNoneSet { get; }
        public string Identity { get; private set; }

        public bool IsArtificial => Id.Equals( ArtificialTeamsId );
        
        private bool _enabled;

        public static DialingEndpointViewModel CreateArtificialTeamsForWizard(bool enabled, bool telephonyEnabled)
        {
            const string teamsRequiresLogin = "Requires login";

            var translatedTeamsRequiresLogin = (TranslatedString)teamsRequiresLogin;

            var result = new DialingEndpointViewModel
            {
                Id = ArtificialTeamsId,
                Identity = "Teams",
                DeviceClass = DeviceClass.Teams,
                Name = "Teams",
                OriginalName = "Teams",
                Ordinal = int.MaxValue,
                Enabled = enabled,
                DeviceType = DeviceClass.Teams.ToString(),
                IsTelephonyEnabled = telephonyEnabled,
                DeviceWizardDescription = $"Teams ({translatedTeamsRequiresLogin})"
            };

            result.Translate(null);


            return result;
        }

        /// <summary>
        /// Defaults to true; only the artificial factory sets it to anything else.
        /// </summary>
        public bool IsTelephonyEnabled { get; private set; } = true;

        /// <summary>
        /// Used only by the factory, whose object initializer fills the private setters.
        /// </summary>
        private DialingEndpointViewModel()
        {
            
        }

        public DialingEndpointViewModel(DialingEndpointModel dep)
        {
            DeviceType = $"{dep.DeviceClass}";

            DeviceClass = dep.DeviceClass;
            
            // The name followed by the class description, separated by a space.
            DeviceWizardDescription = dep.Name + " " + dep.DeviceClass.GetDescription();

            DialingEndpoint = dep;
            // Id takes the model's UniqueId, while Identity keeps the model's own Id, so the two
            // hold different identifiers.
            Id =  dep.UniqueId;
            IsXsiNoneSet = dep.IsXsiNoneSet;
            Identity = dep.Id;

            OriginalName = dep.Name;
            Name = dep.Name;
            Ordinal = dep.Ordinal;


            Translate(null);
        }
        
        public int Ordinal { get; private set; }

        private string _translatedOriginalName;
        private string _translatedName;

        /// <summary>
        /// True once TranslatedName differs from TranslatedOriginalName, for example after a user
        /// edits the name; while both still hold "Teams" it is false.
        /// </summary>
        public bool HasNameChanged => !Equals(TranslatedOriginalName, TranslatedName);

        public string TranslatedOriginalName {
            get => _translatedOriginalName;
            private set => SetField(ref _translatedOriginalName, value, nameof(TranslatedOriginalName));
        }
        
        public string TranslatedName {
            get => _translatedName;
            set => SetField(ref _translatedName, value, nameof(TranslatedName));
        }
        
        [Translatable(nameof(TranslatedOriginalName))]
        public string OriginalName { get; private set; }

        [Translatable(nameof(TranslatedName))]
        public string Name
        {
            get => _name;
            set => SetField(ref _name, value, nameof(Name));
        }

        private string _name;

        public bool Enabled {
            get => _enabled;
            set => SetField( ref _enabled, value, nameof( Enabled ) );
        }

        public DeviceClass DeviceClass { get; private set; }
        public string DeviceType { get; private set; }
        public string DeviceWizardDescription { get; private set; }
    }
}
