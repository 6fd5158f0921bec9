/*
 * Event argument types for wrappers: one carries a list item's id and checked state, the other a
 * changed value as a string.
 */
using System;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class ListItemEventArgs : System.EventArgs
    {
        /// <summary>
        /// CheckedState is false when the caller omits it.
        /// </summary>
        public ListItemEventArgs(string itemId, bool checkedState = false)
        {
            ItemId = itemId;
            CheckedState = checkedState;
        }

        public string ItemId { get; }
        public bool CheckedState { get; }
    }

    public class ValueChangedEventArgs : System.EventArgs
    {
        public ValueChangedEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
