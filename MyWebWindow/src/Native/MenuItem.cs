using System.Collections.Generic;
using System.Linq;

namespace MyWebWindow.Native
{
    /// <summary>
    /// A menu node whose Text never changes once it is built; Checked and Tag can be changed later.
    /// </summary>
    public class MenuItem
    {
        public MenuItem(string text)
        {
            Text = text;
            SubItems = new List<MenuItem>();
        }

        /// <summary>
        /// Constructs parent menu item
        /// </summary>
        /// <param name="items"></param>
        public MenuItem(string text, params MenuItem[] items)
            : this(text)
        {
            // Replaces the empty list that the chained constructor made with a copy of the items
            // array.
            SubItems = items.ToList();
        }

        /// <summary>
        /// Checked status of the menu item
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// The list itself can be changed in place even though the property has no setter.
        /// </summary>
        public List<MenuItem> SubItems { get; }

        /// <summary>
        /// Menu item text
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Custom data
        /// </summary>
        public object Tag { get; set; }
    }
}
