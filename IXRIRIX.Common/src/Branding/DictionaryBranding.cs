/*
 * In-memory branding backed by a case-insensitive concurrent dictionary, with a checksum computed
 * from its contents and cached until Load resets it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Branding
{
    public class DictionaryBranding : IBranding
    {
        public DictionaryBranding()
        {
        }

        /// <summary>
        /// Keys compare ignoring case, so Logo and LOGO are the same entry.
        /// </summary>
        protected readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns a copy, so changes to it don't reach the branding, and the copy uses the default
        /// case-sensitive comparer.
        /// </summary>
        public Dictionary<string, object> GetItems()
        {
            return Items.ToDictionary(d => d.Key, d => d.Value);
        }

        public DictionaryBranding(IDictionary<string, object> items)
        {
            // Keys that differ only in case overwrite each other, the last one winning.
            foreach (var kvp in items)
            {
                Items[kvp.Key] = kvp.Value;
            }
        }

        private string _checksum;

        public string Checksum
        {
            get
            {
                if (_checksum == null)
                {
                    _checksum = CalcChecksum();
                }

                return _checksum;
            }
        }

        /// <summary>
        /// Loading only drops the cached checksum so the next read recomputes it from Items.
        /// </summary>
        public virtual void Load()
        {
            _checksum = null;
        }

        /// <summary>
        /// Built from the text of each key:value pair and hashed, so values take part through their
        /// ToString output.
        /// </summary>
        protected virtual string CalcChecksum()
        {
            var s = new StringBuilder();

            foreach (var tmp in Items)
            {
                s.Append($"{tmp.Key}:{tmp.Value}");
            }

            return s.ToString().Sha1();
        }

        public bool TryGet(string name, out object value)
        {
            if (Items.TryGetValue(name, out object _value))
            {
                value = _value;
                return true;
            }

            value = null;
            return false;
        }

        public bool Has(string name) => Items.ContainsKey(name);
    }
}
