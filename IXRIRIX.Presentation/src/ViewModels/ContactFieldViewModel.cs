/*
 * A single contact field with its name, value, type and well-known name, plus an action derived
 * from that well-known name. The constructor picks an action description and a branding icon name.
 * Assigning the icon name loads the matching image into ActionIcon. Name and ActionDescription are
 * each paired with a translated counterpart, and Translate runs once, after both have been set.
 * Type, WellKnownName and Value are fixed at construction.
 */
namespace IXRIRIX.Presentation.ViewModels
{
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Presentation;

    public class ContactFieldViewModel : TranslatableViewModel
    {
        private int _ordinal;
        private RawImage _actionIcon;
        private string _actionIconName;
        private string _actionDescription;
        private string _translatedActionDescription;
        private string _name;
        private string _translatedName;

        public FieldType Type { get; }

        public FieldWellKnownName WellKnownName { get; }

        public string Value { get; }

        [Translatable(nameof(TranslatedName))]
        public string Name
        {
            get { return _name; }
            set { this.SetField(ref _name, value); }
        }

        public string TranslatedName
        {
            get { return _translatedName; }
            set { this.SetField(ref _translatedName, value); }
        }

        public ContactFieldViewModel(string name, string value, FieldType type, FieldWellKnownName wellKnownName)
        {
            this.Type = type;
            this.WellKnownName = wellKnownName;
            this.Name = name;
            this.Value = value;
            // Only phone, email and website fields get an action. For example, Email sets the
            // description to "E-mail" and loads the ActionEmailImage branding image. Every other
            // well-known name gets an empty description and never assigns an icon name, so
            // ActionIcon stays unset.
            switch (wellKnownName)
            {
                case FieldWellKnownName.Phone:
                    this.ActionDescription = "Dial";
                    this.ActionIconName = "ActionDialImage";
                    break;
                case FieldWellKnownName.Email:
                    this.ActionDescription = "E-mail";
                    this.ActionIconName = "ActionEmailImage";
                    break;
                case FieldWellKnownName.Website:
                    this.ActionDescription = "Open Url";
                    this.ActionIconName = "ActionWebsiteImage2";
                    break;
                default:
                    this.ActionDescription = string.Empty;
                    break;
            }
            // Translate is called last, so it sees the final Name and ActionDescription values.
            this.Translate();
        }
        
        public RawImage ActionIcon
        {
            get { return _actionIcon; }
            set { this.SetField(ref _actionIcon, value); }
        }

        public string ActionIconName
        {
            get { return _actionIconName; }
            set
            {
                // The image is reloaded only when SetField reports a change, so assigning the same
                // icon name again does no reload.
                if (this.SetField(ref _actionIconName, value))
                    this.UpdateActionIcon();
            }
        }

        public string TranslatedActionDescription
        {
            get { return _translatedActionDescription; }
            set { this.SetField(ref _translatedActionDescription, value); }
        }

        [Translatable(nameof(TranslatedActionDescription))]
        public string ActionDescription
        {
            get { return _actionDescription; }
            set { this.SetField(ref _actionDescription, value); }
        }

        private void UpdateActionIcon()
        {
            // Looks up the branding image set named by ActionIconName and keeps the variant that
            // best matches the platform's display density.
            this.ActionIcon = ImageSet.FromBranding(this.ActionIconName).GetBestToPlatformDensityImage();
        }
    }
}
