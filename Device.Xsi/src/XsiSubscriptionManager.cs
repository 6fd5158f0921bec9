/*
 * Keeps an in-memory registry of XSI event subscriptions keyed by subscription id. Register adds
 * an item stamped with its creation time, Update moves an item to a new id, and Unregister drops
 * one. Clear empties the registry and hands back what it held, so the caller can act on those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Device.Xsi.Client;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace Device.Xsi
{
    public sealed class XsiSubscriptionManager
    {
        public class SubscriptionItem
        {
            protected internal SubscriptionItem(XsiSubscriptionManager manager, string subscriptionId, EventPackage ep, string hostId, bool isSelf)
            {
                Manager = manager;
                SubscriptionId = subscriptionId;
                HostId = hostId;
                CreatedAt = DateTime.Now;
                EventPackage = ep;
                IsSelf = isSelf;
            }
            public bool IsSelf { get; }
            public DateTime CreatedAt { get; set; }
            /// <summary>
            /// Whole seconds since creation, truncated, so 90.8 seconds reads as 90.
            /// </summary>
            public int SecondsSinceCreated => (int)(DateTime.Now - CreatedAt).TotalSeconds;
            public XsiSubscriptionManager Manager { get; }
            public string SubscriptionId { get; }
            public EventPackage EventPackage { get; }
            public string HostId { get; }

            [VerboseDescription]
            public override string ToString()
            {
                return $"{SubscriptionId} {EventPackage} {HostId} (self: {IsSelf})";
            }
        }
        public SubscriptionItem[] Clear()
        {
            var items = _items.Values.ToArray();
            _items.Clear();
            return items;
        }
        public SubscriptionItem[] GetItems(Func<SubscriptionItem, bool> where = null)
        {
            // A null filter matches every item, and the result is a snapshot array.
            return _items.Values.Where(w => @where?.Invoke(w) ?? true).ToArray();
        }

        public SubscriptionItem GetItemById(string id)
        {
            // Returns null when the id is not registered.
            _items.TryGetValue(id, out var item);
            return item;
        }
        public void Unregister(string id)
        {
            _items.Remove(id);
        }
        public bool Update(string oldId, string newId)
        {
            // Returns false and changes nothing when oldId is unknown. Otherwise the replacement
            // is a new item, so CreatedAt restarts at the time of the update.
            if (!_items.TryRemove(oldId, out var item)) return false;
            Register(newId, item.EventPackage, item.HostId, item.IsSelf);
            return true;
        }
        public SubscriptionItem Register(string subscriptionId, EventPackage ep, string hostId, bool isSelf)
        {
            var item = new SubscriptionItem(this, subscriptionId, ep, hostId, isSelf);
            // Dictionary.Add throws on a duplicate key, so an id can be registered only once until
            // it is removed.
            _items.Add(item.SubscriptionId, item);
            return item;
        }

        private readonly Dictionary<string, SubscriptionItem> _items = new Dictionary<string, SubscriptionItem>();

    }
}
