/*
 * Keeps two peer lists, favourites and always-monitored, each with async add and remove taking a
 * batch of peers, an id check, an array property and its own change event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IFavouritesManager
    {
        Task AddToFavourites(IEnumerable<PeerModel> models);
        Task RemoveFromFavourites(IEnumerable<PeerModel> models);

        Task AddToAlwaysMonitoredList(IEnumerable<PeerModel> models);
        Task RemoveFromAlwaysMonitoredList(IEnumerable<PeerModel> models);

        bool IsFavourite(string id);
        PeerModel[] Favourites { get; }
        PeerModel[] AlwaysMonitoredList { get; }
        bool IsAlwaysMonitored(string id);

        event EventHandler FavouritesChanged;
        event EventHandler AlwaysMonitoredListChanged;
    }
}
