/*
 * Holds the addin's connection, query, field mapping, popup and column settings, and stores them
 * as indented JSON under the config.json key of a key-value store. LoadAsync deserializes the
 * stored JSON when that key exists and otherwise returns empty settings; either way it keeps the
 * store so that Save can write back to it. ColumnInfo describes one column by name, type name and
 * position, compares by all three, and round-trips through a backtick-separated descriptor id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System;

namespace CrmAddin.Access
{
    class AccessSettings
    {
        private IKeyValueStorage _storage;

        internal static async Task<AccessSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var addin = JObject
                    .Parse(await storage.GetString("config.json").ConfigureAwait(false))
                    .ToObject<AccessSettings>();

                // The store is a private field and so is not part of the JSON; it has to be
                // attached after deserialization.
                addin._storage = storage;
                return addin;
            }

            return new AccessSettings(storage);
        }

        public string ConnectionString { get; set; }

        public string Query { get; set; }

        public string Table { get; set; }

        public FieldMap.Mapping[] Mappings { get; set; }

        public string PopDatabase { get; set; }

        public string PopForm { get; set; }

        public string PopControl { get; set; }

        public string PopProcedure { get; set; }

        public string PopParameters { get; set; }

        public ColumnInfo[] Columns { get; set; }

        /// <summary>
        /// Used by Json.NET when deserializing; both constructors are private, so other code gets
        /// instances only through LoadAsync.
        /// </summary>
        [JsonConstructor]
        AccessSettings() { }

        private AccessSettings(IKeyValueStorage storage)
        {
            _storage = storage;
        }

        internal Task Save()
        {
            return SaveTo(_storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // SaveTo can write to a store other than the one loaded from; a null store is rejected
            // before anything is written.
            if (null == storage)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            return storage.SetString("config.json",
                JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }

    public class ColumnInfo
    {
        public ColumnInfo(string columnName, string typeName, int index)
        {
            ColumnName = columnName;
            TypeName = typeName;
            Index = index;
        }
        public string ColumnName { get; set; }
        public string TypeName { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Value equality over all three properties; GetHashCode combines the same three, so equal
        /// instances hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var i = obj as ColumnInfo;
            return i != null && ColumnName == i.ColumnName && TypeName == i.TypeName && Index == i.Index;
        }
        public override int GetHashCode()
        {
            var hashCode = -879763886;
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(ColumnName);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(TypeName);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(Index);
            return hashCode;
        }

        /// <summary>
        /// Index, type name and column name joined by backticks, e.g. 3`Text`Name.
        /// </summary>
        public string GetDescriptorId() => $"{Index}`{TypeName}`{ColumnName}";

        internal static ColumnInfo FromDescriptorId(string id)
        {
            // Splitting into at most three parts keeps backticks inside the column name:
            // 3`Text`A`B gives the column A`B. An id with fewer than two backticks throws.
            var s = id.Split(new char[] { '`' }, 3);
            return new ColumnInfo(s[2], s[1], int.Parse(s[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
