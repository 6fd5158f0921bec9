/*
 * Returns raster images for agent states, availability, call history direction, call state and
 * branding names. It also composes tray icons, thumbnails and add-in images from hook state,
 * availability, avatars and initials. Each composed image is shaped by a profile object of the
 * kind the image profile provider interfaces supply, so fragments choose the profile and this
 * service draws it. Ringing is passed as a separate flag next to hook state.
 */
using IXRIRIX.Common;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Presentation.Services
{
    public interface IImageService
    {
        RawImage GetImageForAgentState(AgentState agentState);
        RawImage GetResizedImage(string name, UcSizeF size);
        RawImage GetExactImageFromBranding(string name);
        RawImage GetImageForAvailability(Availability av, AvailabilityImageProfile profile);
        RawImage CreateEditImage(RawImage original);
        RawImage CreateImageForHookStateAndAvailability(HookState hookState, Availability availability, TrayIconImageProfile profile, bool isRinging);
        RawImage CreateImageForHookStateInPresence(HookState hookState, HookStateImageProfile p);
        RawImage GetImageForCallHistory(CallHistoryDirection direction);
        RawImage GetImageForNotification(CallState callState);
        /// <summary>
        /// The single-avatar thumbnail takes one avatar plus initials. The compound variant below
        /// takes an array of avatars and still only one initials string.
        /// </summary>
        RawImage CreateThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage avatar, string initials, HookState hookState, Availability availability, bool isRinging);
        RawImage CreateCompoundThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage[] avatars, string initials, HookState hookState, Availability availability, bool isRinging);
        RawImage CreateThumbnail(ThumbnailImageProfile profile, RawImage avatar, string initials);
        /// <summary>
        /// The data argument is an optional untyped object that defaults to null, and isMulti is a
        /// flag passed alongside the image set.
        /// </summary>
        RawImage CreateAddinAction(AddinActionImageProfile profile, ImageSet imageSet, bool isMulti, object data = null);
        RawImage CreateAddinImage(AddinImageProfile addinImageProfile, ImageSet imageSet);
    }
}
