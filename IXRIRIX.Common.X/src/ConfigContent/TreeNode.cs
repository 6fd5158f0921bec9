/*
 * An immutable tree node that is serialized to JSON with "path" and "label" properties, both fixed
 * at construction.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class TreeNode
    {
        public TreeNode(string path, string label)
        {
            Path = path;
            Label = label;
        }

        [JsonProperty("path")]
        public string Path { get; }

        [JsonProperty("label")]
        public string Label { get; }
    }
}
