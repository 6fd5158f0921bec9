/*
 * Wraps another IImageService and memoizes some of its results in a concurrent dictionary keyed by
 * a string built from the method name and its arguments. Agent-state, resized, branding, thumbnail
 * and compound-thumbnail images are looked up there first, and the inner service is called only on
 * a miss. Every other method passes straight through and is recomputed on each call. Cached
 * entries are never removed, so each distinct key stays in memory for the life of this instance.
 * The wrapper keeps no other state, so calls need no particular order.
 */
using System.Collections.Concurrent;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Utils;
using IXRIRIX.Presentation.Misc;

namespace IXRIRIX.Presentation.Services
{
    /// <summary>
    /// Memoize image generation for UI+
    /// </summary>
    public class CachedImageService : IImageService
    {
        private readonly IImageService _imageService;
        /// <summary>
        /// Keys start with a per-method prefix so different methods with similar arguments cannot
        /// share an entry, and the same RawImage instance is returned to every caller that hits it.
        /// </summary>
        private readonly ConcurrentDictionary<string, RawImage> _cache = new ConcurrentDictionary<string, RawImage>();

        public CachedImageService(IImageService imageService)
        {
            _imageService = imageService;
        }

        public RawImage GetImageForAgentState(AgentState agentState)
        {
            string key = $"GetImageForAgentState_{agentState}";
            // The lambda ignores the key and captures the arguments. Under concurrent misses,
            // ConcurrentDictionary.GetOrAdd may run the factory more than once, but only one
            // result is stored and returned.
            return _cache.GetOrAdd(key, s => _imageService.GetImageForAgentState(agentState));
        }

        public RawImage GetResizedImage(string name, UcSizeF size)
        {
            // The size part of the key is the string form of UcSizeF, so two sizes that format
            // alike share one entry.
            string key = $"GetResizedImage_{name}_{size}";
            return _cache.GetOrAdd(key, s => _imageService.GetResizedImage(name, size));
        }

        public RawImage GetExactImageFromBranding(string name)
        {
            // The key prefix is "GetExactImage_", not the full method name, and it must stay
            // distinct from the other prefixes.
            string key = $"GetExactImage_{name}";
            return _cache.GetOrAdd(key, s => _imageService.GetExactImageFromBranding(name));
        }

        /// <summary>
        /// Not cached: each call reaches the wrapped service.
        /// </summary>
        public RawImage GetImageForAvailability(Availability av, AvailabilityImageProfile size)
        {
            return _imageService.GetImageForAvailability(av, size);
        }

        public RawImage CreateEditImage(RawImage original)
        {
            return _imageService.CreateEditImage(original);
        }

        public RawImage CreateImageForHookStateAndAvailability(HookState hookState, Availability availability, TrayIconImageProfile profile, bool isRinging)
        {
            return _imageService.CreateImageForHookStateAndAvailability(hookState, availability, profile, isRinging);
        }

        public RawImage CreateImageForHookStateInPresence(HookState hookState, HookStateImageProfile p)
        {
            return _imageService.CreateImageForHookStateInPresence(hookState, p);
        }

        public RawImage GetImageForCallHistory(CallHistoryDirection direction)
        {
            return _imageService.GetImageForCallHistory(direction);
        }

        public RawImage GetImageForNotification(CallState callState)
        {
            return _imageService.GetImageForNotification(callState);
        }        

        public RawImage CreateThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage avatar, string initials, HookState hookState, Availability availability, bool isRinging)
        {
            // The avatar is keyed by the SHA-1 of its pixel buffer rather than its reference, so
            // two distinct RawImage objects with equal bytes reuse one cached thumbnail. A null
            // avatar is keyed as "?".
            string avatarHash = avatar == null ? "?" : HashUtils.Sha1(avatar.Buffer);
            string key = $"CreateThumbnailWithHookState_{profile}_{avatarHash}_{initials}_{hookState}_{availability}_{isRinging}";
            return _cache.GetOrAdd(key, s => _imageService.CreateThumbnailWithHookState(profile, avatar, initials, hookState, availability, isRinging));
        }

        public RawImage CreateCompoundThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage[] avatars,string initials, HookState hookState, Availability availability, bool isRinging)
        {
            // Hashes are joined with no separator, and a null avatar in the array is keyed as "?"
            // as it is in the single-avatar overloads.
            string avatarHash = string.Join(string.Empty, avatars.Select(s => s == null ? "?" : HashUtils.Sha1(s.Buffer)));            
            string key = $"CreateCompoundThumbnailWithHookState_{profile}_{avatarHash}_{initials}_{hookState}_{availability}_{isRinging}";
            // Equal avatars in a different order give a different hash string and therefore a
            // separate entry.
            return _cache.GetOrAdd(key, s => _imageService.CreateCompoundThumbnailWithHookState(profile, avatars, initials, hookState, availability, isRinging));
        }

        public RawImage CreateThumbnail(ThumbnailImageProfile profile, RawImage avatar, string initials)
        {
            string avatarHash = avatar == null ? "?" : HashUtils.Sha1(avatar.Buffer);
            // For example, a null avatar with initials "AB" gives a key of "CreateThumbnail_", the
            // profile text, "_?_AB".
            string key = $"CreateThumbnail_{profile}_{avatarHash}_{initials}";
            return _cache.GetOrAdd(key, s => _imageService.CreateThumbnail(profile, avatar, initials));
        }

        public RawImage CreateAddinAction(AddinActionImageProfile profile, ImageSet imageSet, bool isMulti, object data = null)
        {
            return _imageService.CreateAddinAction(profile, imageSet, isMulti, data);
        }
        
        public RawImage CreateAddinImage(AddinImageProfile addinImageProfile, ImageSet imageSet)
        {
            return _imageService.CreateAddinImage(addinImageProfile, imageSet);
        }
    }
}
