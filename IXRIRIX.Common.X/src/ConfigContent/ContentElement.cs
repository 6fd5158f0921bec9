/*
 * Describes a configuration page as JSON data. A Content holds a title and an ordered list of
 * elements, and each ContentElement pairs a type string with a free-form settings dictionary
 * serialized under "cfg". Elements are built by chaining With calls that write keys into that
 * dictionary, and the nested constant classes hold the type, width, selection and input-type
 * strings used as values. An element's identity is the "id" entry in its settings, which
 * CreateWithNewId fills in.
 */
using MyWebWindow;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Extensions;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class Content
    {
        public Content (string title, IEnumerable<ContentElement> elements)
        {
            Title = title;
            // The sequence is copied into a new list, so later changes to the source collection
            // don't reach Elements.
            Elements = elements.ToList ();
        }

        /// <summary>
        /// The cast sends the call to the IEnumerable constructor instead of back to this params
        /// overload.
        /// </summary>
        public Content (string title, params ContentElement[] elements) : this (title, (IEnumerable<ContentElement>)elements)
        {
        }

        [JsonProperty ("title")]
        public string Title { get; set; }

        [JsonProperty ("elements")]
        public List<ContentElement> Elements { get; set; }

        [JsonExtensionData]
        public Dictionary<string, object> CustomData { get; set; }
    }

    public class ContentElement
    {
        public ContentElement (string type, Dictionary<string, object> config = null)
        {
            ElementType = type;
            // A dictionary created here matches keys regardless of case; a dictionary passed in
            // keeps its own comparer.
            Config = config ?? new Dictionary<string, object> (StringComparer.OrdinalIgnoreCase);
        }

        public static ContentElement CreateWithNewId (string type)
        {
            // The dictionary here uses the default, case-sensitive comparer, unlike the one built
            // when no config is given.
            return new ContentElement (type, new Dictionary<string, object> () { { "id", HtmlUtils.NewId () } });
        }

        [JsonProperty ("type")]
        public string ElementType { get; }

        [JsonProperty ("cfg")]
        public Dictionary<string, object> Config { get; set; }

        [JsonIgnore]
        public string Id => (string)Config.GetValueOrDefault ("id", null);

        public ContentElement With (string cfg, object value)
        {
            // Overwrites any existing value for the key and returns the same element so calls can
            // be chained.
            Config [cfg] = value;
            return this;
        }

        public static class ElementTypes
        {
            public const string FieldMap = "FieldMap";
            public const string FeatureList = "FeatureList";

            public const string TextBox = "TextBox";
            public const string SelectBox = "SelectBox";
            public const string CheckBox = "CheckBox";
            public const string ComboBox = "ComboBox";

            public const string ActionSelectBox = "ActionSelectBox";
            public const string ActionComboBox = "ActionComboBox";
            public const string ActionTextBox = "ActionTextBox";

            public const string Separator = "Separator";
            public const string Button = "Button";
            public const string Label = "Label";
            public const string CheckedListBox = "CheckedListBox";
            public const string Dropdown = "Dropdown";
            public const string NumTextBox = "NumTextBox";
            public const string TextArea = "TextArea";
            public const string Progress = "Progress";
            public const string Grid = "Grid";
            public const string Radio = "Radio";
            public const string ButtonArray = "ButtonArray";
            public const string TreeView = "TreeView";
            public const string ControlGroup = "ControlGroup";
        }

        public static class ElementWidths
        {
            public const string Small = "sm";
            public const string Normal = "md";
            public const string Large = "lg";
            public const string Full = "full";
            public const string Grow = "grow";
        }

        public static class GridSelections
        {
            public const string Single = "single";
            public const string Mutliple = "multiple";
        }

        public static class InputTypes
        {
            public const string Password = "password";
            public const string Text = "text";
        }
    }
}
