/*
 * A grid row is a dictionary from column key to value. The public constructor always stores an
 * "id" entry, and With adds or overwrites one column and returns the same row for chaining.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class GridRow : Dictionary<string, object>
    {
        public static GridRow WithId(string id)
        {
            return new GridRow(id);
        }

        /// <summary>
        /// Used for JSON deserialization. It adds no "id" entry, so reading Id on a row whose JSON
        /// had no "id" key throws KeyNotFoundException.
        /// </summary>
        [JsonConstructor]
        GridRow()
        {
        }

        [JsonIgnore]
        public string Id => (string)this["id"];

        public GridRow(string id)
        {
            this["id"] = id;
        }

        public GridRow With(string col, object value)
        {
            this[col] = value;
            return this;
        }
    }
}
