/*
 * An observable collection of items that also carries an id and title fixed at construction, an
 * expanded flag that starts true, and a free Tag object. ToString shows the title, the expanded
 * flag and the item count: for example, "Calls, Expanded: True x 3".
 */
using IXRIRIX.Common.Misc;
using System.Collections.Generic;
using System.Linq;


namespace IXRIRIX.Presentation.Misc
{
    public class GroupState<T> : ObservableCollectionEx<T>
    {
        /// <summary>
        /// Starts the group with no items.
        /// </summary>
        public GroupState(string id, string title) : this(id, title, Enumerable.Empty<T>())
        {
        }

        public GroupState(string id, string title, IEnumerable<T> vms) : base(vms)
        {
            this.Id = id;
            this.Title = title;
        }

        public override string ToString()
        {
            return $"{this.Title}, Expanded: { this.IsExpanded} x {this.Count}";
        }

        public object Tag { get; set; }

        public string Id { get; }

        public string Title { get; }
        public bool IsExpanded { get; set; } = true;
    }
}
