/*
 * Builds partial update dictionaries for a peer view model, each starting with the peer's quick id
 * under "id" and adding keys for the properties registered with With and WithState. WithState
 * entries also read a caller-supplied IPresenceState, whose ShowTel flag decides whether the phone
 * number is sent and affects whether line two shows.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Helpers
{
    static class PresenceHelper
    {
        /// <summary>
        /// State passed in by the caller and read only by the WithState entries.
        /// </summary>
        public interface IPresenceState
        {
            bool ShowTel { get; }
        }

        /// <summary>
        /// Some keys are derived: line2Visible is true when the peer has availability or tel is
        /// hidden, isFavourite combines IsFavourite with IsInFavourites, and showTeams or showWebex
        /// need the enabled flag plus a non-empty URL.
        /// </summary>
        public static PartialUpdater<PeerHubModelViewModel, Dictionary<string, object>, IPresenceState> PartialUpdater { get; }
            = new PartialUpdater<PeerHubModelViewModel, Dictionary<string, object>, IPresenceState>
            (
                vm => new Dictionary<string, object> { { "id", vm.QuickId.ToString() } },
                (props, state, vm, res) =>
                {
                    // A null property list writes hookState regardless; otherwise it is written
                    // only when availability, hook state color or hook state is among the changed
                    // names, and false is returned when nothing was written.
                    if (props == null || props.Contains(nameof(vm.Availability)) || props.Contains(nameof(vm.HookStateColor)) || props.Contains(nameof(vm.HookState)))
                    {
                        // The hook shows when availability is OnThePhone or the hook state is
                        // InCall, even if the color is null.
                        res["hookState"] = new
                        {
                            color = vm.HookStateColor?.ToHex(),
                            showHook = vm.Availability == Availability.OnThePhone || vm.HookState == HookState.InCall
                        };
                        return true;
                    }

                    return false;
                }
            )
            .With(w => w.GroupNameForSorting, (vm, res) => res["groupSortOrder"] = vm.GroupNameForSorting)
            .With(w => w.TranslatedGroupName, (vm, res) => res["groupName"] = vm.TranslatedGroupName)
            .With(w => w.GroupName, (vm, res) => res["groupId"] = vm.GroupName)
            .With(w => w.Initials, (vm, res) => res["initials"] = vm.Initials)
            .With(w => w.Avatar, (vm, res) => res["avatar"] = vm.Avatar?.ToDataUri())
            .WithState(w => w.Tel, (state, model, res) =>
            {
                // With ShowTel false the tel key is left out entirely rather than set to null.
                if (state.ShowTel) res["tel"] = model.Tel;
            })
            .With(w => w.Line1, (vm, res) => res["line1"] = vm.Line1)
            .With(w => w.TranslatedLine2, (vm, res) => res["line2"] = vm.TranslatedLine2)
            .WithState(w => w.HasAvailability, (state, model, res) => res["line2Visible"] = model.HasAvailability || !state.ShowTel)
            .With(w => w.IsInFavourites, (vm, res) => res["isFavourite"] = vm.IsFavourite || vm.IsInFavourites)
            .With(w => w.CanPickup, (vm, res) => res["canPickup"] = vm.CanPickup)
            .With(w => w.CanMakeCall, (vm, res) => res["canMakeCall"] = vm.CanMakeCall)
            .With(w => w.IsTeamsEnabled, (vm, res) => res["showTeams"] = vm.IsTeamsEnabled && !vm.TeamsUrl.IsNullOrEmpty())
            .With(w => w.IsWebexEnabled, (vm, res) => res["showWebex"] = vm.IsWebexEnabled && !vm.WebexUrl.IsNullOrEmpty())
            ;
    }
}
