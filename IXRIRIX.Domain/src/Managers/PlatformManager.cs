/*
 * Mirrors the peer hub's peers into the device contact list through the platform contact-list
 * capability, and on login caches the user's own phone number in preferences. A login, either at
 * construction or through the LoggedIn event, starts LoadPlatformInfo and PrepareSyncContacts as
 * background tasks. PrepareSyncContacts stores a per-user tag prefix and takes _contactsLock. It
 * then removes tagged contacts left by other sessions, subscribes to peer and favourite changes,
 * and calls SyncContacts. SyncContacts matches the device contacts carrying the current prefix
 * against those built by CreateContactsFromPeers, then deletes, creates or updates them. Only the
 * first call needs a username; change events and ForceSyncContacts reuse the stored prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Common.Analytics;

namespace IXRIRIX.Domain.Managers
{
    public class PlatformManager : IPlatformManager
    {
        /// <summary>
        /// Serializes whole PrepareSyncContacts runs, because login, change events and
        /// ForceSyncContacts can each start one on a thread-pool task at the same time.
        /// </summary>
        private readonly AsyncLock _contactsLock = new AsyncLock();
        private readonly IPeerHubManager _peerHubManager;
        private readonly IFavouritesManager _favouritesManager;
        private readonly IContactListCapability _contactListCapability;
        /// <summary>
        /// Holds "Prefix (username)", and each synced contact is tagged with this plus ":" and the
        /// peer id, e.g. username "u1" and peer 42 give "Go Integrator (u1):42". This lets contacts
        /// written for different usernames be told apart.
        /// </summary>
        private string _currentSessionContactIdPrefix;
        private readonly IPlatformInfoCapability _platformInfoCapability;
        private readonly ITelephonyCapability _telephonyCapability;
        
        private const string Prefix = "Go Integrator";
        private const string LegacyPrefix = "integrator";

        public PlatformManager(IPeerHubManager peerHubManager, IFavouritesManager favouritesManager, UcSession session)
        {
            _peerHubManager = peerHubManager;
            _favouritesManager = favouritesManager;
            _contactListCapability = (IContactListCapability)Platform.Current.GetCapability(PlatformCapabilityKind.ContactList);
            _platformInfoCapability = (IPlatformInfoCapability)Platform.Current.GetCapability(PlatformCapabilityKind.PlatformInfo);
            _telephonyCapability = (ITelephonyCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Telephony);

            // Subscribes before checking IsLoggedIn so a later login is still caught; if the
            // session is already logged in, the login path runs at once.
            session.LoggedIn += SessionManagerOnLoggedIn;
            if (session.IsLoggedIn)
                OnLogged(session.Credentials);
        }

        private void OnLogged(LoginCredentials creds)
        {
            // Each is skipped when its capability field is null, and neither is awaited, so the
            // constructor and the event handler return straight away.
            if (_platformInfoCapability != null)
                Task.Run(LoadPlatformInfo);
            if (_contactListCapability != null)
                Task.Run(() => PrepareSyncContacts(creds.Username));
        }

        /// <summary>
        /// A number already in preferences is kept and the capability is not asked; an empty answer
        /// stores nothing, so a later login asks again.
        /// </summary>
        private async Task LoadPlatformInfo()
        {
            var myNumber = Preferences.Default.GetStringOrDefault("PersonalDetails.MyNumber");
            if (!myNumber.IsNullOrEmpty()) return;
            var number = await _platformInfoCapability.GetMyPhoneNumber();
            if (!number.IsNullOrEmpty())
                Preferences.Default.SetString("PersonalDetails.MyNumber", number);
        }

        private void SessionManagerOnLoggedIn(object sender, LoggedEventArgs e)
        {
            OnLogged(e.Credentials);
        }

        /// <summary>
        /// Deletes device contacts whose tag starts with Prefix or LegacyPrefix. With deleteAll
        /// false it keeps those under the current session prefix, e.g. with "Go Integrator (u1)"
        /// current, "...(u2):5" goes and "...(u1):5" stays.
        /// </summary>
        private async Task DeleteContactsFromPreviousSession(bool deleteAll)
        {
            var contacts = await _contactListCapability.ReadContacts();
            // The null-conditional tests reject untagged contacts, so the final StartsWith only
            // runs on a non-null tag.
            var query = contacts.Where(w => ((w.IntegratorExtra?.StartsWith(Prefix) ?? false) || (w.IntegratorExtra?.StartsWith(LegacyPrefix) ?? false)) && (deleteAll ? true : !w.IntegratorExtra.StartsWith(_currentSessionContactIdPrefix))).Select(s => s.Id);
            await _contactListCapability.DeleteContacts(query);
        }

        /// <summary>
        /// A null username reuses the stored prefix, and a first call with neither throws. Because
        /// callers start this with Task.Run, that exception ends up in the returned task.
        /// </summary>
        private async Task PrepareSyncContacts(string username = null)
        {
            Logger.Trace($"username: {username}");
            if (string.IsNullOrEmpty(_currentSessionContactIdPrefix) && string.IsNullOrEmpty(username))
                throw new InvalidOperationException("Called before initialized");
            if (!string.IsNullOrEmpty(username))
                _currentSessionContactIdPrefix = $"{Prefix} ({username})";
            using (await _contactsLock.LockAsync())
            {
                // With no stored sync method nothing happens at all: no deletion and no
                // subscription. An unrecognized value is parsed with All as the fallback value.
                var syncStr = Preferences.Default.GetString("Synchronization.SyncContactMethod");
                if (!string.IsNullOrEmpty(syncStr))
                {
                    var sync = syncStr.ToSafeEnum(SyncContactMethod.All);
                    try
                    {
                        // None removes every tagged contact. Other methods keep this session's
                        // contacts so SyncContacts can update them in place. A failed delete is
                        // only logged, and syncing goes on.
                        await DeleteContactsFromPreviousSession(sync == SyncContactMethod.None);
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e);
                    }

                    if (sync != SyncContactMethod.None)
                    {
                        // Removing before adding keeps one subscription per event, though this
                        // runs on every sync. Both events re-enter PrepareSyncContacts, and the
                        // lock queues those runs.
                        _peerHubManager.PeersChanged -= OnPeersChanged;
                        _peerHubManager.PeersChanged += OnPeersChanged;
                        _favouritesManager.FavouritesChanged -= OnPeersChanged;
                        _favouritesManager.FavouritesChanged += OnPeersChanged;
                        await SyncContacts(sync == SyncContactMethod.Favourites);
                    }
                }
            }
        }

        private void OnPeersChanged(object sender, System.EventArgs e)
        {
            // Passes no username, so the prefix stored at login is reused.
            Task.Run(() => PrepareSyncContacts());
        }

        private async Task SyncContacts(bool favouritesOnly)
        {
            Logger.Trace();
            // With no peers it returns before reading contacts, so existing tagged contacts are
            // neither deleted nor updated.
            if (!_peerHubManager.Peers.Any()) return;
            var platformContacts = await _contactListCapability.ReadContacts();
            // Indexes only this session's contacts by tag; two device contacts with the same tag
            // would make ToDictionary throw.
            Dictionary<string, PlatformContact> platformContactDict = platformContacts.Where(w => w.IntegratorExtra?.StartsWith(_currentSessionContactIdPrefix) ?? false).ToDictionary(d => d.IntegratorExtra);
            PlatformContact[] peerContacts = CreateContactsFromPeers(favouritesOnly, platformContactDict).ToArray();
            List<PlatformContact> create = new List<PlatformContact>(platformContactDict.Count);
            List<PlatformContact> update = new List<PlatformContact>(platformContactDict.Count);
            // A peer whose tag is already present is updated and removed from the dictionary;
            // otherwise it is created. Whatever is left has no peer and is deleted. E.g. device
            // tags ":1", ":2" and peers 2, 3 give update 2, create 3, delete 1.
            foreach (var p in peerContacts)
            {
                PlatformContact pc;
                if (!platformContactDict.TryGetValue(p.IntegratorExtra, out pc))
                {
                    create.Add(p);
                }
                else
                {
                    update.Add(p);
                    platformContactDict.Remove(p.IntegratorExtra);
                }
            }

            // Runs delete, then create, then update, and skips each call when its list is empty.
            if (platformContactDict.Any())
                await _contactListCapability.DeleteContacts(platformContactDict.Select(s => s.Value.Id));
            if (create.Any())
                await _contactListCapability.CreateContacts(create);
            if (update.Any())
                await _contactListCapability.UpdateContacts(update);
        }

        /// <summary>
        /// Builds one contact per peer, or per favourite peer. It copies the existing device Id for
        /// tags already present, so UpdateContacts can target that entry, while new contacts carry
        /// a null Id.
        /// </summary>
        private IEnumerable<PlatformContact> CreateContactsFromPeers(bool favouritesOnly, Dictionary<string, PlatformContact> platformContactDict)
        {
            // The dial-through access number is used only when the flag is set and the number is
            // non-empty; e.g. access "9" and telephone "1234" give "9,1234".
            var includePrefix = Preferences.Default.GetString("Synchronization.IncludeDialThroughPrefix").ToSafe(false);
            string prefix = null;
            if (includePrefix)
            {
                prefix = Preferences.Default.GetString("Dialing.DialThroughAccessNumber");
                includePrefix = !prefix.IsNullOrEmpty();
            }
            
            return _peerHubManager.Peers.Where(w => !favouritesOnly || _favouritesManager.IsFavourite(w.Id))
                .Select(s =>
                {
                    // Every indexed telephone is labelled "work"; the Ddi and Mobile numbers are
                    // added as "direct" and "mobile" only when non-empty, and never get the access
                    // number.
                    var numbers = new List<LabeledObject<string>>(s.TelephonesIndex.Select(tn => new LabeledObject<string>("work", includePrefix ? $"{prefix},{tn}" : tn)));
                    
                    var ddi = s.Contact.Ddi;
                    if (!ddi.IsNullOrEmpty())
                        numbers.Add(new LabeledObject<string>("direct", ddi));

                    var mobile = s.Contact.Mobile;
                    if (!mobile.IsNullOrEmpty())
                        numbers.Add(new LabeledObject<string>("mobile", mobile));

                    var photo = _peerHubManager.GetPeerProfile(s);
                    
                    var id = $"{_currentSessionContactIdPrefix}:{s.Id}";
                    return new PlatformContact
                    {
                        Id = platformContactDict.GetValueOrDefault(id)?.Id,
                        Image = photo?.Photo,
                        DisplayName = s.Contact.DisplayName,
                        FirstName = s.Contact.FirstName,
                        LastName = s.Contact.LastName,
                        Department = s.Contact.Department,
                        Location = s.Contact.Location,
                        JobTitle = s.Contact.JobTitle,
                        Emails = s.EmailAddress.IfNotNullOrDefault(s1 => new[] {new LabeledObject<string>("work", s1)}),
                        ImAddresses = s.ImAddress.IfNotNullOrDefault(s1 => new[] {new LabeledObject<string>("xmpp", s1)}),
                        Numbers = numbers.ToArray(),
                        IntegratorExtra = id
                    };
                });
        }

        /// <summary>
        /// Reuses the prefix stored at login, so it throws InvalidOperationException if no login
        /// has set it yet. It does nothing when no sync method is stored.
        /// </summary>
        public async Task ForceSyncContacts()
        {
            await PrepareSyncContacts();
        }
    }
}
