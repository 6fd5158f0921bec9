/*
 * Turns one of four payload kinds into a single action item with an id, label, tool tip, icons,
 * border color and sort ordinal. The payload kinds are a custom call action, a CRM add-in action,
 * contact info for adding, and a contact or address-book record. The constructor first runs
 * UpdateFrom, which switches on the payload type to fill id and text and to create record-type
 * children activated inline against this instance. It then runs UpdateThumbnail, which reads the
 * stored Payload and the services' image profiles to set up lazily rendered icons, and finally
 * Translate. The static factories fix Ordinal per kind, so custom actions get lower ordinals than
 * add-contact, which sits one below show-contact. InnerDeactivate releases the RecordType child
 * that was activated against this instance.
 */
using System;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using System.Diagnostics.CodeAnalysis;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CrmAddinActionViewModel : TranslatableViewModel,
        ViewModelWithLifecycle.IOwner
    {
        /// <summary>
        /// Template referenced by both Translatable attributes that target
        /// TranslatedFullDisplayText; it names DisplayText and TranslatedAddinName, and
        /// TranslatedAddinName is also listed there as a parameter property.
        /// </summary>
        public const string DisplayTextFormat =
            "{DisplayText}" +
            "{TranslatedAddinName||null=>||=> (<1>)}";

        /// <summary>
        /// Fixed ids for the add-contact item and for show-contact items, so these share one Id
        /// whatever the payload; custom and CRM add-in actions take their Id from the payload
        /// instead.
        /// </summary>
        public const string AddId = "#add";
        public const string ShowContactId = "#showContact";

        /// <summary>
        /// Handed on to every AddressBookRecordTypeViewModel created in UpdateFrom; it must be
        /// non-null whenever UpdateThumbnail reaches a custom or CRM add-in action, since it is
        /// dereferenced there.
        /// </summary>
        private readonly IServices _services;

        private string _translatedFullDisplayText;
        private string _translatedAddinName;
        private string _translatedDisplayText;
        private string _displayText;
        private string _toolTip;
        private string _translatedToolTip;
        private string _addinName;
        private int _ordinal;
        private UcColor _addinBorderColor;
        /// <summary>
        /// Image factories are wrapped in Lazy so that rendering happens on the first read of Icon,
        /// HoverIcon or AddinIcon; a null Lazy makes that property return null.
        /// </summary>
        private Lazy<RawImage> _icon;
        private Lazy<RawImage> _addinIcon;
        private Lazy<RawImage> _hoverIcon;

        public object Payload { get; private set; }
        public ICallSourceModel CallSource { get; private set; }

        public CrmAddinActionViewModel(object payload, IServices services, ICallSourceModel callSource = null)
        {
            _services = services;
            // Order matters: UpdateThumbnail switches on the Payload stored here, and Translate
            // runs last so that DisplayText, ToolTip and AddinName are already filled.
            UpdateFrom(payload, callSource);
            UpdateThumbnail();
            Translate();
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        public void UpdateFrom(object payload, ICallSourceModel call)
        {
            Payload = payload;
            CallSource = call;

            // A null payload matches no type pattern, so it reaches default and throws, like any
            // other unsupported type. A later call only overwrites what this switch sets; icons
            // are not rebuilt, since UpdateThumbnail runs only from the constructor.
            switch (payload)
            {
                case CustomCallActionModel c:
                    Id = c.ActionId;
                    DisplayText = c.Label;
                    break;
                case CrmAddinActionModel cam:
                    Id = cam.UniqueId;
                    AddinName = cam.Addin.Name;
                    DisplayText = cam.DisplayText;
                    // RecordType stays unset when the add-in action has no record.
                    if (cam.Record != null)
                        RecordType = new AddressBookRecordTypeViewModel(cam.Record.RecordType, _services).ActivateInline(this);
                    break;
                case CrmContactInfoModel ci:
                    Id = AddId;
                    DisplayText = "Add";
                    ToolTip = "Add contact";
                    // Creates one record-type child per addable record type, each activated inline
                    // with this instance as owner.
                    AddRecordTypes = ci.CanAddRecordTypes.ToEnumerableWithNullCheck()
                        .Select(s=>new AddressBookRecordTypeViewModel(s, _services).ActivateInline(this)).ToArray();
                    break;
                case ContactModel _:
                case CrmAddressBookRecordModel _:
                    Id = ShowContactId;
                    // For a ContactModel the as-cast yields null, so AddinName becomes null and no
                    // RecordType is created; only CrmAddressBookRecordModel supplies both.
                    AddinName = (payload as CrmAddressBookRecordModel)?.Addin.Name;
                    if (payload is CrmAddressBookRecordModel crm)
                    {
                        AddinName = crm?.Addin.Name;
                        RecordType = new AddressBookRecordTypeViewModel(crm.RecordType, _services).ActivateInline(this);
                    }
                    DisplayText = "Show related data";
                    break;
                default:
                    throw new NotSupportedException("Not supported payload type");
            }
        }

        /// <summary>
        /// Deactivates the RecordType child with this instance as owner, matching the
        /// ActivateInline(this) call in UpdateFrom.
        /// </summary>
        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            RecordType?.Deactivate(this);
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        [Translatable(nameof(TranslatedFullDisplayText), FormattedString = DisplayTextFormat,
            ParameterProperties = new []{nameof(TranslatedAddinName), })]
        public string TranslatedAddinName { get => _translatedAddinName; set => SetField(ref _translatedAddinName, value); }

        /// <summary>
        /// DisplayText feeds two translations: its own TranslatedDisplayText, and
        /// TranslatedFullDisplayText, which is built from DisplayTextFormat together with
        /// TranslatedAddinName.
        /// </summary>
        [Translatable(nameof(TranslatedFullDisplayText), FormattedString = DisplayTextFormat,
            ParameterProperties = new [] { nameof(TranslatedAddinName) })]
        [Translatable(nameof(TranslatedDisplayText))]
        public string DisplayText { get => _displayText; set => SetField(ref _displayText, value); }
        public string TranslatedDisplayText { get => _translatedDisplayText; set => SetField(ref _translatedDisplayText, value); }

        [Translatable(nameof(TranslatedToolTip))]
        public string ToolTip { get => _toolTip; set => SetField(ref _toolTip, value); }
        public string TranslatedToolTip { get => _translatedToolTip; set => SetField(ref _translatedToolTip, value); }

        /// <summary>
        /// AddinName is translated into TranslatedAddinName, which in turn carries an attribute
        /// targeting TranslatedFullDisplayText.
        /// </summary>
        [Translatable(nameof(TranslatedAddinName))]
        public string AddinName { get => _addinName; set => SetField(ref _addinName, value); }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        public static CrmAddinActionViewModel ShowContactFromAddressBook(
            CrmAddressBookRecordModel model, SearchAddressBookRecordViewModel.IServices services, ICallSourceModel call = null)
            => new CrmAddinActionViewModel(model, services, call){Ordinal = int.MaxValue};

        /// <summary>
        /// Custom-action ordinal is int.MaxValue - 10000 - index, with negative indices clamped to
        /// 0. Index 3 gives 2147483647 - 10003 = 2147473644, so each later index gets a lower
        /// ordinal. All of them stay below AddContact (int.MaxValue - 1) and the show-contact items
        /// (int.MaxValue).
        /// </summary>
        public static int GetOrdinalFormCustomCallAction(int index) => int.MaxValue-10000-Math.Max(index,0);
        public static CrmAddinActionViewModel CustomAction(CustomCallActionModel ccam, IServices services, int index)
            => new CrmAddinActionViewModel(ccam, services){ Ordinal = GetOrdinalFormCustomCallAction(index) };

        public static CrmAddinActionViewModel ShowContact(ContactModel model, IServices services, ICallSourceModel call = null)
            => new CrmAddinActionViewModel(model, services, call){Ordinal = int.MaxValue};

        public static CrmAddinActionViewModel AddContact(CrmContactInfoModel model, IServices services, ICallSourceModel call = null)
            => new CrmAddinActionViewModel(model, services, call){Ordinal = int.MaxValue-1};

        public int Ordinal { get => _ordinal; set => SetField(ref _ordinal, value); }

        private bool _isVisible = true;
        public bool IsVisible { get => _isVisible; set => SetField(ref _isVisible, value); }
        public string TranslatedFullDisplayText { get => _translatedFullDisplayText; private set => SetField(ref _translatedFullDisplayText, value); }
        /// <summary>
        /// Set by UpdateThumbnail: red for the add-contact payload, and from the add-in image
        /// profile's BorderColorSelector for CRM add-in actions.
        /// </summary>
        public UcColor AddinBorderColor { get => _addinBorderColor; private set => SetField(ref _addinBorderColor, value);  }

        public RawImage Icon => _icon?.Value;
        public RawImage HoverIcon => _hoverIcon?.Value;
        public RawImage AddinIcon => _addinIcon?.Value;
        public AddressBookRecordTypeViewModel RecordType { get; private set; }
        public AddressBookRecordTypeViewModel[] AddRecordTypes { get; private set; }

        /// <summary>
        /// Called from the constructor. It clears and rebuilds _icon and _hoverIcon from Payload,
        /// first trying profile-rendered images and then falling back to branding images named by
        /// icon and hoverIcon.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:Do_not_call_overridable_methods_in_constructors")]
        private void UpdateThumbnail()
        {
            string icon = null;
            string hoverIcon = null;
            var cam = Payload as CrmAddinActionModel;
            _icon = null;
            _hoverIcon = null;

            switch (Payload)    // Determine standard icons/not recognized independently from branding
            {
                case CustomCallActionModel c:
                    {
                        // The normal and selected custom-button profiles and the action's own icon
                        // are all required; if any one is missing, both images come from the
                        // custom branding keys instead.
                        var cbip = _services.AddinActionImageProfileProvider?.CustomButtonImageProfile;
                        var scbip = _services.AddinActionImageProfileProvider?.SelectedCustomButtonImageProfile;
                        var ico = c.Icon;
                        if (ico != null && cbip != null && scbip != null)
                        {
                            // The action icon becomes the single 64x64 entry of an otherwise empty
                            // image set, and that same set feeds both profiles.
                            var imageSet = ImageSet.Empty().WithImage(new UcSizeF(64, 64), ico);
                            _icon = new Lazy<RawImage>(() => ImageService.Default.CreateAddinAction(cbip, imageSet, false));
                            _hoverIcon = new Lazy<RawImage>(() => ImageService.Default.CreateAddinAction(scbip, imageSet, false));
                        }
                        else
                        {
                            icon = "TelephonyActionCustomImage";
                            hoverIcon = "TelephonyActionCustomHoverImage";
                        }
                        break;
                    }
                case CrmContactInfoModel _:
                    icon = "TelephonyActionAddContactImage";
                    hoverIcon = "TelephonyActionAddContactHoverImage";
                    AddinBorderColor = UcColor.Red;
                    break;
                case ContactModel _:
                case CrmAddressBookRecordModel _:
                    icon = "TelephonyActionContactImage";
                    hoverIcon = "TelephonyActionContactHoverImage";
                    break;
                // CrmAddinActionModel has no case of its own and lands here through the earlier
                // cam cast. UpdateFrom has already thrown for any other type, so only that model
                // reaches this branch.
                default:
                    if (cam != null)    // CrmAddinActionModel
                    {
                        if (cam.UseDefaultImage)
                        {
                            // IsMultiple picks the multi-record show images instead of the
                            // single-contact ones.
                            if (cam.IsMultiple)
                            {
                                icon = "TelephonyActionShowMultiImage";
                                hoverIcon = "TelephonyActionShowMultiHoverImage";
                            }
                            else
                            {
                                icon = "TelephonyActionShowContactImage";
                                hoverIcon = "TelephonyActionShowContactHoverImage";
                            }
                        }
                        else
                        {
                            // Values are copied into locals so the lazy factories capture them as
                            // they are now; useDefaultImage is always false in this branch. A
                            // missing profile leaves that image null, and the branding fallback
                            // below cannot fill it because icon is still null.
                            var imageSet = cam.ImageSet;
                            var useDefaultImage = cam.UseDefaultImage;
                            var addinId = cam.Addin.AddinId;
                            var ap = _services.AddinActionImageProfileProvider?.AddinImageProfile;
                            if (ap!=null)
                                _icon = new Lazy<RawImage>(() => ImageService.Default.CreateAddinAction(ap, imageSet, useDefaultImage, addinId));
                            var sap = _services.AddinActionImageProfileProvider?.SelectedAddinImageProfile;
                            if (sap != null)
                                _hoverIcon = new Lazy<RawImage>(() => ImageService.Default.CreateAddinAction(sap, imageSet, useDefaultImage, addinId));
                        }
                    }
                    break;
            }

            // The add-in icon exists only for CRM add-in actions. It is rendered from the profile
            // when both the profile and the image set exist, otherwise taken from the branding key
            // chosen above, and otherwise left null.
            if (cam != null)
            {
                var aip = _services.AddinActionImageProfileProvider?.AddinImageProfile;
                var imageSet = cam.ImageSet;
                if (aip != null && imageSet != null)
                    _addinIcon = new Lazy<RawImage>(() => ImageService.Default.CreateAddinImage(aip, imageSet));
                else if (icon != null)  // use the calculated icon
                    _addinIcon = new Lazy<RawImage>(() => ImageService.Default.GetExactImageFromBranding(icon));

                // Border color is chosen per add-in id whenever the profile exists, whether or not
                // an image set does.
                if (aip != null)
                    AddinBorderColor = aip.BorderColorSelector(cam.Addin.AddinId);
            }

            // Any image still unset after the profile attempts is loaded from branding by the key
            // picked in the switch.
            if (_icon == null && !icon.IsNullOrEmpty())
                _icon = new Lazy<RawImage>(() => ImageService.Default.GetExactImageFromBranding(icon));
            if (_hoverIcon == null && !hoverIcon.IsNullOrEmpty())
                _hoverIcon = new Lazy<RawImage>(() => ImageService.Default.GetExactImageFromBranding(hoverIcon));
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        public interface IServices : AddressBookRecordTypeViewModel.IServices
        {
            /// <summary>
            /// May be null; every access uses ?. and then falls back to branding images. Deriving
            /// from AddressBookRecordTypeViewModel.IServices lets _services be passed to
            /// record-type children.
            /// </summary>
            IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }
        }
    }
}
