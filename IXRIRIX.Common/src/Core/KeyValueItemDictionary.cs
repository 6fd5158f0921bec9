/*
 * Thread-safe map of KeyValueItem by key, with commit and discard over every item at once.
 */
using System.Collections.Concurrent;

namespace IXRIRIX.Common.Core
{
    public class KeyValueItemDictionary : ConcurrentDictionary<string, KeyValueItem>
    {
        public KeyValueItem GetOrAddItem(string key, string defaultValue = null)
        {
            // defaultValue is used only when the key is new, and an existing item keeps its value.
            // Under contention the factory may run twice, but only one item is stored.
            return GetOrAdd(key, s => new KeyValueItem(s, defaultValue));
        }

        public void DiscardChanges()
        {
            foreach (var item in this.Values)
                item.Discard();
        }

        public void CommitChanges()
        {
            foreach (var item in this.Values)
                item.Commit();
        }
    }
}
