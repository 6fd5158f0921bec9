/*
 * Builds a static registry that pairs each profile-setting type with a fetch callback and a save
 * callback, which convert between that setting and named resources reached through an
 * ISettingsProvider. Most resources use AutoMappedProfileSettingsInfo, which fetches or updates
 * one named object and runs a pair of conversion functions. BroadWorks Anywhere needs several
 * calls per operation, so its callbacks are written out with ManualMappedProfileSettingsInfo. Both
 * wrappers reduce their typed callbacks to the untyped delegates stored in ProfileSettingsInfo.
 * SettingsMap then indexes the list by setting type, and two enum maps translate simultaneous-ring
 * choices in each direction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Utils;

namespace Device.Xsi
{

    internal static class XsiProfileSettingsMaps
    {
        #region inner

        /// <summary>
        /// Untyped registry entry: the setting type it serves plus the callbacks that read and
        /// write that setting through a provider.
        /// </summary>
        public class ProfileSettingsInfo
        {
            public ProfileSettingsInfo(Type settingType, FetchingCallback fetching, SavingCallback saving)
            {
                SettingType = settingType;
                FetchingCallback = fetching;
                SavingCallback = saving;
            }

            public Type SettingType { get; }

            public FetchingCallback FetchingCallback { get; }
            public SavingCallback SavingCallback { get; }
        }

        /// <summary>
        /// Resources are addressed by a name string, and each member returns a Task. Fetch takes
        /// the expected client type because it returns a plain object that the callers below cast
        /// to that type.
        /// </summary>
        public interface ISettingsProvider
        {
            Task Delete(string xsiName);
            Task Add(string xsiName, object setting);
            Task<object> Fetch(string xsiName, Type xsiType);
            Task Update(string xsiName, object setting);
        }

        /// <summary>
        /// Untyped fetch form stored in ProfileSettingsInfo; the typed form below is adapted to it
        /// by ManualMappedProfileSettingsInfo.
        /// </summary>
        public delegate Task<IProfileSetting> FetchingCallback(ISettingsProvider fetcher);

        public delegate Task<T> TypedFetchingCallback<T>(ISettingsProvider fetcher) where T : IProfileSetting;

        /// <summary>
        /// Untyped save form; the setting arrives as IProfileSetting and must be cast by the
        /// adapter before use.
        /// </summary>
        public delegate Task SavingCallback(ISettingsProvider fetcher, IProfileSetting setting);

        public delegate Task TypedSavingCallback<T>(ISettingsProvider fetcher, T setting) where T : IProfileSetting;

        /// <summary>
        /// Adapts typed callbacks to the untyped base. Fetching awaits the typed result and returns
        /// it as IProfileSetting. Saving casts the incoming setting to TCs, so passing a setting of
        /// another type throws InvalidCastException rather than saving anything.
        /// </summary>
        private class ManualMappedProfileSettingsInfo<TCs> : ProfileSettingsInfo where TCs : IProfileSetting
        {
            public ManualMappedProfileSettingsInfo(
                TypedFetchingCallback<TCs> fetchingCallback,
                TypedSavingCallback<TCs> savingCallback
            ) : base(typeof(TCs),
                async (fetcher) => await fetchingCallback(fetcher),
                (fetcher, setting) => savingCallback(fetcher, (TCs)setting)
            )
            {
            }
        }

        /// <summary>
        /// Covers the common case of one named resource of client type TXsi that maps field by
        /// field to setting type TCs; the two conversion functions are the only per-setting code.
        /// </summary>
        private class AutoMappedProfileSettingsInfo<TXsi, TCs> : ManualMappedProfileSettingsInfo<TCs> where TCs : IProfileSetting
        {
            public AutoMappedProfileSettingsInfo(string xsiName, Func<TXsi, TCs> xsiToCallSetting,
                Func<TCs, TXsi> callSettingToXsi
            ) : base(
                async (fetcher) =>
                {
                    // Fetch returns object, so the result is cast to TXsi; a provider returning
                    // another type makes this cast throw.
                    var xsi = (TXsi)await fetcher.Fetch(xsiName, typeof(TXsi));
                    return xsiToCallSetting(xsi);
                },
                (fetcher, setting) =>
                {
                    // Saving is a single Update of the whole converted object under the same name
                    // used for fetching; there is no add or delete step here.
                    var xsi = callSettingToXsi(setting);
                    return fetcher.Update(xsiName, xsi);
                }
            )
            {
            }
        }

        #endregion

        /// <summary>
        /// Each entry's SettingType must be unique, because SettingsMap below is built from this
        /// list with ToDictionary, which throws ArgumentException on a duplicate key.
        /// </summary>
        public static readonly List<ProfileSettingsInfo> SettingsInfos = new()
        {
            /** BroadWorksAnywhere **/
            new ManualMappedProfileSettingsInfo<BroadworksAnywhereProfileSetting>(
                async (fetcher) =>
                {
                    // The top-level resource holds only the two alert flags and the list of
                    // location numbers; the details of each location are read separately below.
                    var anywhere = (BroadWorksAnywhereInfo)await fetcher.Fetch("broadworksanywhere", typeof(BroadWorksAnywhereInfo));

                    // One Fetch per listed location is started, and all of them run at once;
                    // Task.WhenAll returns the results in the same order as the input, so the
                    // locations keep the server's list order.
                    var locations = await Task.WhenAll(anywhere.locations.ToEnumerableWithNullCheck().Select(async s =>
                        (BroadWorksAnywhereLocation)await fetcher.Fetch(
                            "broadworksanywhere/location/" + s.phoneNumber.Value,
                            typeof(BroadWorksAnywhereLocation)
                        )
                    ));

                    // Built from the top-level resource, with the per-location details appended
                    // after.
                    var setting = new BroadworksAnywhereProfileSetting
                    {
                        AlertAllLocationsForClickToDialCalls = anywhere.alertAllLocationsForClickToDialCalls,
                        AlertAllLocationsForGroupPagingCalls = anywhere.alertAllLocationsForGroupPagingCalls
                    };

                    setting.Locations.AddRange(
                        locations.Select(s =>
                            new BroadworksAnywhereProfileSetting.LocationListItem
                            {
                                Number = s.phoneNumber,
                                Description = s.description,
                                UseDiversionInhibitor = s.useDiversionInhibitor,
                                AnswerConfirmationRequired = s.answerConfirmationRequired,
                                BroadworksCallControl = s.broadworksCallControl,
                                Active = s.active
                            }));

                    return setting;
                },
                async (fetcher, setting) =>
                {
                    // The paired Specified flags are set to true so both alert values count as
                    // given in the update.
                    var info = new BroadWorksAnywhereInfo
                    {
                        alertAllLocationsForClickToDialCallsSpecified = true,
                        alertAllLocationsForClickToDialCalls = setting.AlertAllLocationsForClickToDialCalls,
                        alertAllLocationsForGroupPagingCallsSpecified = true,
                        alertAllLocationsForGroupPagingCalls = setting.AlertAllLocationsForGroupPagingCalls
                    };

                    // The top-level flags are saved before any location calls start, and a failure
                    // here ends the save with no location changes attempted.
                    await fetcher.Update("broadworksanywhere", info);

                    // Each incoming location is placed in exactly one of these three lists, which
                    // decide whether it is added, deleted or updated.
                    var added = new List<BroadWorksAnywhereLocation>();
                    var removed = new List<BroadWorksAnywhereLocation>();
                    var updated = new List<BroadWorksAnywhereLocation>();

                    foreach (var item in setting.Locations)
                    {
                        // Every field is copied with its Specified flag set to true, so an updated
                        // location is sent in full rather than as a partial change.
                        var location = new BroadWorksAnywhereLocation
                        {
                            phoneNumber = item.Number,
                            description = item.Description,

                            active = item.Active,
                            activeSpecified = true,

                            descriptionSpecified = true,

                            useDiversionInhibitor = item.UseDiversionInhibitor,
                            useDiversionInhibitorSpecified = true,

                            broadworksCallControl = item.BroadworksCallControl,
                            broadworksCallControlSpecified = true,

                            answerConfirmationRequired = item.AnswerConfirmationRequired,
                            answerConfirmationRequiredSpecified = true
                        };

                        // IsAdded is tested first, so an item flagged both added and removed goes
                        // to the add list; an item with neither flag is updated.
                        if (item.IsAdded) added.Add(location);
                        else if (item.IsRemoved) removed.Add(location);
                        else updated.Add(location);
                    }

                    var tasks = new List<Task>();

                    // A concurrent bag is used because the error handler can be called from
                    // several location calls that run at the same time.
                    var exceptions = new ConcurrentBag<Exception>();

                    // Handler passed to TaskUtils.WaitSilent for each location call below; the
                    // errors it receives are kept here.
                    void Catch(Exception e) => exceptions.Add(e);

                    // Each location call is addressed by its own name under the location path and
                    // is wrapped by TaskUtils.WaitSilent with Catch as the handler.
                    tasks.AddRange(added.Select(s => TaskUtils.WaitSilent(() => fetcher.Add("broadworksanywhere/location/" + s.phoneNumber, s), Catch)));
                    tasks.AddRange(removed.Select(s => TaskUtils.WaitSilent(() => fetcher.Delete("broadworksanywhere/location/" + s.phoneNumber), Catch)));
                    tasks.AddRange(updated.Select(s => TaskUtils.WaitSilent(() => fetcher.Update("broadworksanywhere/location/" + s.phoneNumber, s), Catch)));

                    // All add, delete and update calls run concurrently, with no order between
                    // them.
                    await Task.WhenAll(tasks);

                    // Errors are raised only after every call has finished, all together in one
                    // AggregateException, so one failed location does not stop the others. For
                    // example, with three updates where one fails, two are saved and the exception
                    // holds one error.
                    if (exceptions.Any()) throw new AggregateException(exceptions.Cast<Exception>());
                }
            ),

            /** callforwardingalways**/
            new AutoMappedProfileSettingsInfo<CallForwardingAlways, CallForwardingAlwaysProfileSetting>(
                "callforwardingalways",
                xsi => new CallForwardingAlwaysProfileSetting
                {
                    Enabled = xsi.active,
                    RingSplash = xsi.ringSplash,
                    Destination = xsi.forwardToPhoneNumber?.Value
                },
                cs => new CallForwardingAlways
                {
                    active = cs.Enabled,
                    activeSpecified = true,
                    ringSplash = cs.RingSplash,
                    ringSplashSpecified = true,
                    forwardToPhoneNumber = cs.Destination.If(string.IsNullOrEmpty, s => null, s => new Address { Value = s })
                }
            ),

            /** callforwardingnotreachable**/
            new AutoMappedProfileSettingsInfo<CallForwardingNotReachable, CallForwardingNotReachableProfileSetting>(
                "callforwardingnotreachable",
                xsi => new CallForwardingNotReachableProfileSetting
                {
                    Enabled = xsi.active,
                    Destination = xsi.forwardToPhoneNumber?.Value
                },

                cs => new CallForwardingNotReachable
                {
                    active = cs.Enabled,
                    activeSpecified = true,
                    forwardToPhoneNumber = cs.Destination.If(string.IsNullOrEmpty, s => null, s => new Address { Value = s })
                }
            ),

            /** callforwardingnoanswer**/
            new AutoMappedProfileSettingsInfo<CallForwardingNoAnswer, CallForwardingNoAnswerProfileSetting>(
                    "callforwardingnoanswer",
                    xsi => new CallForwardingNoAnswerProfileSetting
                    {
                        Enabled = xsi.active,
                        NumRings = xsi.numberOfRings,
                        Destination = xsi.forwardToPhoneNumber?.Value
                    },

                    cs => new CallForwardingNoAnswer
                    {
                        active = cs.Enabled,
                        activeSpecified = true,
                        numberOfRings = cs.NumRings,
                        numberOfRingsSpecified = true,
                        forwardToPhoneNumber = cs.Destination.If(string.IsNullOrEmpty, s => null, s => new Address { Value = s })
                    }
                ),

            /** callforwardingbusy **/
            new AutoMappedProfileSettingsInfo<CallForwardingBusy, CallForwardingBusyProfileSetting>(
                "callforwardingbusy",
                xsi => new CallForwardingBusyProfileSetting
                {
                    Enabled = xsi.active,
                    Destination = xsi.forwardToPhoneNumber?.Value
                },

                cs => new CallForwardingBusy
                {
                    active = cs.Enabled,
                    activeSpecified = true,
                    forwardToPhoneNumber = cs.Destination.If(string.IsNullOrEmpty, s => null, s => new Address { Value = s })
                }
            ),

            /** callinglineiddeliveryblocking **/
            new AutoMappedProfileSettingsInfo<CallingLineIDDeliveryBlocking, CallingLineIdDeliveryBlockingProfileSetting>(
                "callinglineiddeliveryblocking",
                xsi => new CallingLineIdDeliveryBlockingProfileSetting
                {
                    Enabled = xsi.active,
                },

                cs => new CallingLineIDDeliveryBlocking
                {
                    active = cs.Enabled,
                    activeSpecified = true
                }
            ),

            /** remoteoffice **/
            new AutoMappedProfileSettingsInfo<RemoteOffice, RemoteOfficeProfileSetting>(
                "remoteoffice",
                xsi => new RemoteOfficeProfileSetting {
                    Enabled = xsi.active,
                    RemoteOfficeNumber = xsi.remoteOfficeNumber?.Value,
                },

                cs => new RemoteOffice {
                    active = cs.Enabled,
                    activeSpecified = true,
                    remoteOfficeNumber = cs.RemoteOfficeNumber.If(string.IsNullOrEmpty, s => null, s => new Address { Value = s })
                }
            ),

            /** donotdisturb **/
            new AutoMappedProfileSettingsInfo<DoNotDisturb, DoNotDisturbProfileSetting>(
                "donotdisturb",
                xsi => new DoNotDisturbProfileSetting {
                    Enabled = xsi.active,
                    RingSplash = xsi.ringSplash
                },

                cs => new DoNotDisturb {
                    active = cs.Enabled,
                    activeSpecified = true,
                    ringSplash = cs.RingSplash,
                    ringSplashSpecified = true
                }
            ),
            
            /** personalassistant **/
            new AutoMappedProfileSettingsInfo<PersonalAssistant, PersonalAssistantProfileSetting>(
                "PersonalAssistant",
                xsi =>
                {
                    // NoExpiry is the inverse of enableExpirationTime. A missing expiration time
                    // becomes the current UTC time, so Until always has a value.
                    // AvailabilityDataSource records the enum type the Availability value belongs
                    // to.
                    return new PersonalAssistantProfileSetting
                    {
                        RingSplash = xsi.ringSplash,
                        NoExpiry = !xsi.enableExpirationTime,
                        Availability = xsi.presence,
                        AvailabilityDataSource = typeof(PersonalAssistantPresence),
                        TransferTo = xsi.attendantNumber,
                        EnabledTransferTo = xsi.enableTransferToAttendant,
                        Until = xsi.expirationTime.GetValueOrDefault(DateTime.UtcNow)
                    };
                },

                cs => new PersonalAssistant {
                    ringSplash = cs.RingSplash,
                    ringSplashSpecified = true,
                    enableExpirationTimeSpecified = true,
                    enableExpirationTime = !cs.NoExpiry,
                    expirationTime = cs.Until,
                    expirationTimeSpecified = !cs.NoExpiry,
                    enableTransferToAttendant = cs.EnabledTransferTo,
                    enableTransferToAttendantSpecified = true,
                    attendantNumber = cs.TransferTo.IsNullOrEmpty() ? null : cs.TransferTo,
                    callToNumberList = null,
                    presence = (PersonalAssistantPresence)cs.Availability,
                    presenceSpecified = true
                }
            ),

            /** simultaneousringpersonal **/
            new AutoMappedProfileSettingsInfo<SimultaneousRingPersonal, SimultaneousRingPersonalProfileSetting>(
                "simultaneousringpersonal",
                xsi =>
                {
                    // Null location or criteria lists from the server become empty lists, so
                    // callers of this setting can enumerate both without null checks.
                    var s = new SimultaneousRingPersonalProfileSetting
                    {
                        Enabled = xsi.active,
                        RingIfOnACall = xsi.incomingCalls == SimultaneousRingSelection.RingforallIncomingCalls,
                        SimultaneousRingLocations = xsi.simRingLocations?.Select(s => new
                                SimultaneousRingPersonalProfileSetting.SimultaneousRingLocationListItem
                                {
                                    AnswerConfirmationRequired = s.answerConfirmationRequired,
                                    Destination = s.address?.Value
                                }
                            ).ToList() ?? new List<SimultaneousRingPersonalProfileSetting.SimultaneousRingLocationListItem>(),

                        CriteriaActivationList = xsi.criteriaActivationList?.Select(s =>
                            new SimultaneousRingPersonalProfileSetting.CriteriaActivationListItem()
                            {
                                Enabled = s.active,
                                Name = s.criteriaName,
                                Uri = s.uri
                            }).ToList() ?? new List<SimultaneousRingPersonalProfileSetting.CriteriaActivationListItem>()
                    };

                    // RingIfOnACall above is true only for RingforallIncomingCalls; any other
                    // selection reads as false.
                    return s;
                },

                cs => new SimultaneousRingPersonal
                {
                    active = cs.Enabled,
                    activeSpecified = true,
                    incomingCalls = cs.RingIfOnACall ? SimultaneousRingSelection.RingforallIncomingCalls : SimultaneousRingSelection.DonotRingifonaCall,
                    simRingLocations = cs.SimultaneousRingLocations.Where(w => !w.IsRemoved).Select(s =>
                        new SimultaneousRingLocation
                        {
                            address = ObjectExtensions.IfNotNullOrDefault(s.Destination, s1 => new Address { Value = s1 }),
                            answerConfirmationRequired = s.AnswerConfirmationRequired,
                            answerConfirmationRequiredSpecified = true
                        }
                    ).ToArrayOrNullIfEmpty(),
                    criteriaActivationList = cs.CriteriaActivationList.Where(w => !w.IsRemoved).Select(s =>
                        new CriteriaActivation
                        {
                            active = s.Enabled,
                            activeSpecified = true,
                            criteriaName = s.Name,
                            uri = s.Uri
                        }).ToArray()
                }
            )
        };

        /// <summary>
        /// Relies on SettingsInfos being assigned first: static field initializers run in text
        /// order, so moving this above the list would leave the list null when this line runs.
        /// </summary>
        public static readonly Dictionary<Type, ProfileSettingsInfo> SettingsMap = SettingsInfos.ToDictionary(d => d.SettingType);

        /** SimultaneousRing **/
        public static readonly Dictionary<SimultaneousRing, SimultaneousRingSelection> SimultaneousRingToXsiMap = new()
        {
            { SimultaneousRing.DoNotRingIfOnACall, SimultaneousRingSelection.DonotRingifonaCall },
            { SimultaneousRing.RingForAllIncomingCalls, SimultaneousRingSelection.RingforallIncomingCalls },
        };
        /// <summary>
        /// Built from SimultaneousRingToXsiMap, so the reverse lookup stays in step with the
        /// forward one and only needs editing in one place.
        /// </summary>
        public static readonly Dictionary<SimultaneousRingSelection, SimultaneousRing> XsiToSimultaneousRingMap = SimultaneousRingToXsiMap.Reverse();
    }
}
