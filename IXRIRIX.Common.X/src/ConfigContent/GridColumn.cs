/*
 * Describes one grid column for Newtonsoft.Json serialization: the row key it shows, its display
 * type, its title and whether its cells can be edited.
 */
using System;
using Newtonsoft.Json;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class GridColumn
    {
        /// <summary>
        /// Suggested values for Type. Type itself is a plain string, so it accepts any value.
        /// </summary>
        public static class XGridColumnTypes
        {
            public const string Text = "text";
            public const string Checkbox = "checkbox";
            public const string Icon = "icon";
        }

        public GridColumn(string dataIndex)
        {
            // DataIndex has no setter, so it can only be set here.
            DataIndex = dataIndex;
        }

        [JsonProperty("dataIndex")]
        public string DataIndex { get; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("editable")]
        public bool Editable { get; set; }
    }
}
