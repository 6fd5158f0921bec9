/*
 * Keeps two id-keyed collections of peers, favourites and an always-monitored list, in memory, and
 * mirrors each one as a JSON array under its own item of the session's configuration provider.
 * Every add or remove goes through AddOrRemove. It merges the request with the stored array,
 * writes the result back, optionally saves the configuration, and then replaces the in-memory
 * dictionary through a private setter that raises the matching changed event. On each login, and
 * at construction if the session is already logged in, both lists are reloaded from configuration
 * without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class FavouritesManager : IFavouritesManager
    {
        private const string FavouritesKey = "favourites";
        private const string AlwaysMonitoredListKey = "always_monitored";
        private readonly UcSession _session;
        private readonly Dictionary<string, PeerModel> _favourites = new Dictionary<string, PeerModel>();
        private readonly Dictionary<string, PeerModel> _alwaysMonitored = new Dictionary<string, PeerModel>();

        public FavouritesManager(UcSession session)
        {
            _session = session;
            _session.LoggedIn += SessionManagerOnLoggedIn;
            // Subscribing first means a later login also reloads the lists, while this check
            // covers a session that is already logged in.
            if (_session.IsLoggedIn) OnLogged();
        }

        private IConfigurationProvider ConfigurationProvider => _session.ConfigurationProvider;

        private void OnLogged()
        {
            // The task is not awaited, so callers return before the lists are loaded, and an
            // exception inside it is not seen by them.
            Task.Run(async () =>
            {
                //just to make sure config is loaded with the current missing items 
                await AddOrRemove(Enumerable.Empty<PeerModel>(), true, false, false);
                await AddOrRemove(Enumerable.Empty<PeerModel>(), true, true, false);
            });
        }

        private void SessionManagerOnLoggedIn(object sender, Domain.EventArgs.LoggedEventArgs e)
        {
            OnLogged();
        }

        public Task AddToFavourites(IEnumerable<PeerModel> models)
        {
            return AddOrRemove(models, true, false);
        }

        public Task RemoveFromFavourites(IEnumerable<PeerModel> models)
        {
            return AddOrRemove(models, false, false);
        }

        public Task AddToAlwaysMonitoredList(IEnumerable<PeerModel> models)
        {
            return AddOrRemove(models, true, true);
        }

        public Task RemoveFromAlwaysMonitoredList(IEnumerable<PeerModel> models)
        {
            return AddOrRemove(models, false, true);
        }

        public bool IsFavourite(string id)
        {
            return _favourites.ContainsKey(id);
        }

        public event EventHandler FavouritesChanged;

        public event EventHandler AlwaysMonitoredListChanged;

        private async Task AddOrRemove(IEnumerable<PeerModel> models, bool add, bool isAlwaysMonitored, bool save = true)
        {
            var key = ConfigurationProvider.GetOrAddItem(isAlwaysMonitored ? AlwaysMonitoredListKey : FavouritesKey);

            // Requested models come first and stored ones are appended, but ids holds only the
            // requested ids.
            var finalList = new List<PeerModel>(models);
            var ids = new HashSet<string>(finalList.Select(s => s.Id));
            try
            {
                if(!key.Value.IsNullOrEmpty())
                    finalList.AddRange(JsonConvert.DeserializeObject<PeerModel[]>(key.Value));
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }

            if (!add)
            {
                // Removal drops every entry with a requested id, both the passed model and the
                // stored copy.
                finalList.RemoveWhere(w => ids.Contains(w.Id));
            }

            // Repeated ids must be gone before the setters call ToDictionary, which throws on a
            // duplicate key.
            PeerModel[] finalArray = finalList.Dedup(d => d.Id).ToArray();

            // The cap applies only to adding favourites, and a value of 0 disables it. With a cap
            // of 50, 50 stored plus 1 new gives 51 and throws before the configuration or memory
            // changes.
            if (!isAlwaysMonitored && add && MaximumFavorites.Value > 0 && finalArray.Length > MaximumFavorites.Value)
                throw new UserFriendlyException("Maximum number of favorites reached: " + MaximumFavorites.Value);

            // The item is updated even when save is false, so a later SaveConfig persists it.
            key.Value = JsonConvert.SerializeObject(finalArray);
            if (save)
                await ConfigurationProvider.SaveConfig();

            if (isAlwaysMonitored) AlwaysMonitoredList = finalArray;
            else Favourites = finalArray;
        }

        /// <summary>
        /// The getter returns a new array, so callers cannot change the dictionary through it.
        /// </summary>
        public PeerModel[] Favourites { get => _favourites.Values.ToArray();
            private set
            {
                _favourites.Clear();
                if (value != null)
                    _favourites.AddRange(value.ToDictionary(d => d.Id));
                FavouritesChanged.Raise(this);
            }
        }

        public PeerModel[] AlwaysMonitoredList { get => _alwaysMonitored.Values.ToArray();
            private set
            {
                _alwaysMonitored.Clear();
                if(value!=null)
                    _alwaysMonitored.AddRange(value.ToDictionary(d=>d.Id));
                AlwaysMonitoredListChanged.Raise(this);
            }
        }

        public bool IsAlwaysMonitored(string id)
        {
            return _alwaysMonitored.ContainsKey(id);
        }
        /// <summary>
        /// The cap is read from branding once on first use and shared by all instances.
        /// </summary>
        private static readonly Lazy<int> MaximumFavorites = new Lazy<int>(() => Branding.Current.TryGetStringOrDefault("PeersMaximumFavoritesInteger").ToSafe(0));
    }
}
