/*
 * Adds an integer Direction to the menu item arguments, as raised by the MoveItem event. Any int
 * is accepted, with no range check here.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.ViewModels;

    public class MoveConfigMenuItemViewModelEventArgs : ConfigMenuItemViewModelEventArgs
    {
        public int Direction { get; }

        public MoveConfigMenuItemViewModelEventArgs(ConfigMenuItemViewModel viewModel, int direction)
            : base(viewModel)
        {
            Direction = direction;
        }
    }
}
