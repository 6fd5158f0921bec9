/*
 * Configuration menu view. Groups of menu items go in write-only. The view raises events to fetch
 * an item's content fragments, react to clicks, save, delete, show help and move an item, and it
 * exposes a provider for config fragments.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IConfigMenuFragment : IFragment
    {
        ConfigGroupMenuItemViewModel[] MenuItems { set; }

        event EventHandler<FragmentsConfigMenuItemViewModelEventArgs> ContentWanted;

        event EventHandler<ConfigMenuItemViewModelEventArgs> MenuItemClicked;

        event EventHandler<AsyncEventArgs> Save;

        event EventHandler<ConfigMenuItemViewModelEventArgs> Delete;

        event EventHandler<ConfigMenuItemViewModelEventArgs> Help;

        event EventHandler<MoveConfigMenuItemViewModelEventArgs> MoveItem;

        IConfigFragmentProvider ConfigFragmentProvider { get; }
    }
}
