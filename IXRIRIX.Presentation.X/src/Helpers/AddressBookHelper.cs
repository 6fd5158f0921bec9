/*
 * Turns an address book search record into anonymous objects (item, tags, actions) for a web view,
 * and holds the scaled image profiles used for avatars, availability, add-in and hook-state
 * images. CreateItem is the entry point: it combines the record's id, name, avatar data URI and
 * phones with CreateTags and CreateActions, forcing both deferred sequences with ToArray. Phone
 * numbers become call actions whose name carries CallActionPrefix, so a handler can tell them from
 * add-in actions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyWebWindow.Extensions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Helpers
{
    static class AddressBookHelper
    {
        /// <summary>
        /// Base text size for action images, converted with the scaling-aware width before it
        /// reaches ActionImageProfileProvider.
        /// </summary>
        const int TextSize = 6;

        /// <summary>
        /// Prepended to a phone number to form a call action name, so phone 123 gives
        /// "#CallTo:123".
        /// </summary>
        public const string CallActionPrefix = "#CallTo:";
        /// <summary>
        /// Backing fields for the lazy profiles below; each is built on first access of its
        /// property and then reused.
        /// </summary>
        static AddinImageProfile _addinImageProfile;
        static AvailabilityImageProfile _availabilityImageProfile;
        static ThumbnailImageProfile _thumbnailImageProfile;

        static PerAddinActionImageProfileProvider _actionImageProfileProvider;
        /// <summary>
        /// 64 by 64 action images on a transparent background, scaled with ScalingAware rather than
        /// ApplyImageScaling.
        /// </summary>
        public static PerAddinActionImageProfileProvider ActionImageProfileProvider => _actionImageProfileProvider ??= new PerAddinActionImageProfileProvider(new Size(64, 64).ScalingAware().ToUcSize(), UcColor.Transparent, (float)TextSize.ScalingAwareWidth());
        public static ThumbnailImageProfile ThumbnailImageProfile => _thumbnailImageProfile ??= new ThumbnailImageProfile { ImageSize = new Size(48, 48).ApplyImageScaling().ToUcSize() };
        public static AvailabilityImageProfile AvailabilityImageProfile => _availabilityImageProfile ??= new AvailabilityImageProfile { Size = new Size(32, 32).ApplyImageScaling().ToUcSize() };
        public static AddinImageProfile AddinImageProfile => _addinImageProfile ??= new AddinImageProfile { Size = new Size(32, 32).ApplyImageScaling().ToUcSize() };

        public static object CreateItem(SearchAddressBookRecordViewModel ab, string telImage64, string telHoverImage64, bool showCallActions = true)
        {
            return new
            {
                id = ab.SearchItemQuickId.ToString(),
                name = ab.DisplayText,
                lightImage = ab.Avatar?.ToDataUri(),
                tel = ab.Phones.ToEnumerableWithNullCheck().ToArray(),
                tags = CreateTags(ab).ToArray(),
                actions = CreateActions(ab, telImage64, telHoverImage64, showCallActions).ToArray()
            };
        }

        public static IEnumerable<object> CreateActions(SearchAddressBookRecordViewModel ab, string telImage64, string telHoverImage64, bool showCallActions)
        {
            var items = new List<object>();
            items.AddRange(ab.Phones.ToEnumerableWithNullCheck());
            // Phones come first, then only visible actions sorted by Ordinal, so call actions
            // precede add-in actions.
            items.AddRange(ab.Actions.ToEnumerableWithNullCheck().Where(w => w.IsVisible).OrderBy(o => o.Ordinal));
            return items.Select(item =>
            {
                string name, icon, iconHover, translatedDisplayText;
                // Add-in actions use their own quick id and icons; any other item is treated as a
                // phone number.
                if (item is CrmAddinActionViewModel crmAddinActionViewModel)
                {
                    name = crmAddinActionViewModel.QuickId.ToString();
                    iconHover = crmAddinActionViewModel.HoverIcon?.ToDataUri();
                    icon = crmAddinActionViewModel.Icon?.ToDataUri();
                    translatedDisplayText = crmAddinActionViewModel.TranslatedDisplayText;
                }
                else
                {
                    // Returning null drops the phone through the final Where instead of emitting
                    // an empty action; the tel array in CreateItem still lists it.
                    if (!showCallActions)
                        return null;
                    var phone = item.ToString();
                    name = CallActionPrefix + phone;
                    iconHover = telHoverImage64;
                    icon = telImage64;
                    // For phone 123 this gives name "#CallTo:123" and text "Call 123", with the
                    // caller-supplied telephone icons.
                    translatedDisplayText = "Call " + phone;
                }

                return new
                {
                    name,
                    iconHover,
                    icon,
                    text = translatedDisplayText
                };
            }).Where(w => w != null);
        }

        public static IEnumerable<object> CreateTags(SearchAddressBookRecordViewModel ab)
        {
            var items = new List<object>();
            // A null record yields no tags; the record type tag, when present, comes before the
            // contact type tag.
            if (ab?.RecordType != null)
                items.Add(ab.RecordType);
            if (ab?.ContactType != null)
                items.Add(ab.ContactType);
            return items.Select(item =>
            {
                string text, bg, fg;
                if (item is AddressBookRecordTypeViewModel recordTypeViewModel)
                {
                    text = recordTypeViewModel.TranslatedShortDisplayName;
                    bg = recordTypeViewModel.Color.ToHex();
                    // Record type tags use white text on the type's color, while colored text tags
                    // below use black text.
                    fg = UcColor.White.ToHex();
                }
                else if (item is ColoredTextViewModel coloredTextViewModel)
                {
                    text = coloredTextViewModel.Text;
                    bg = coloredTextViewModel.Color.ToHex();
                    fg = UcColor.Black.ToHex();
                }
                else
                {
                    // Thrown only when the sequence is enumerated, since Select is deferred; in
                    // CreateItem that happens at ToArray.
                    throw new NotSupportedException();
                }

                return new
                {
                    bg,
                    fg,
                    text
                };
            });
        }

        /// <summary>
        /// Unlike the lazy profiles above, this is built once at type initialization: a 48 by 48
        /// thumbnail with a 16 by 16 hook state icon offset by two scaled pixels, bordered in gray
        /// only when empty.
        /// </summary>
        public static IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; } =
            new SimpleHookStateThumbnailImageProfileProvider(new HookStateThumbnailImageProfile
            {
                ImageSize = new Size(48, 48).ApplyImageScaling().ToUcSize(),
                HookStateIcon =
                {
                    ImageSize = new Size(16, 16).ApplyImageScaling().ToUcSize(),
                    DrawBorder = HookStateImageProfile.DrawBorderMode.OnlyWhenEmpty,
                    BorderColor = UcColor.Gray,
                },
                DrawBorder = false,
                HookStateOffset = new Point(2, 2).ApplyImageScaling().ToUcPointF()
            });
    }
}
