/*
 * View that raises AddRemoveFavourites carrying the peers and the add-or-remove kind.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;

    public interface IFavouritesAddRemoveFragment : IFragment
    {
        event EventHandler<FavouritesAddRemoveEventArgs> AddRemoveFavourites;
    }
}
