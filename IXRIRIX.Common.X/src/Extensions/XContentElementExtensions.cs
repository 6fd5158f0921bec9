/*
 * Extension methods that read and write a ContentElement's settings dictionary under fixed key
 * names. With methods store a value and return the element for chaining. Set methods call the
 * matching With method and discard the result; ContentElementWrapper calls them before pushing the
 * same key to the page. Get methods cast whatever is stored under a key.
 */
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.X.ConfigContent;

namespace IXRIRIX.Common.X.Extensions
{
    public static class XContentElementExtensions
    {
        /// <summary>
        /// Each of these getters returns null when its key is missing and throws if the stored
        /// value is not a string.
        /// </summary>
        public static string GetButtonText(this ContentElement e) { return (string)e.Config.GetValueOrDefault("buttonText", null); }
        public static string GetLabelInfo(this ContentElement e) { return (string)e.Config.GetValueOrDefault("labelInfo", null); }
        public static string GetText(this ContentElement e) { return (string)e.Config.GetValueOrDefault("text", null); }
        public static string GetTitle(this ContentElement e) { return (string)e.Config.GetValueOrDefault("title", null); }
        /// <summary>
        /// The stored object is cast directly to T, so a value stored as another type throws rather
        /// than converting, e.g. a boxed int read as long.
        /// </summary>
        public static T GetValue<T>(this ContentElement e, T defaultValue = default) { return (T)e.Config.GetValueOrDefault("value", defaultValue); }
        /// <summary>
        /// Unlike ContentElement.Id, this throws when there is no "id" key.
        /// </summary>
        public static string GetId(this ContentElement e) { return (string)e.Config["id"]; }
        /// <summary>
        /// The new wrapper starts detached, so its updates are queued until Parent is set.
        /// </summary>
        public static ContentElementWrapper CreateWrapper(this ContentElement e) { return new ContentElementWrapper(e); }
        public static void SetTitle(this ContentElement e, string title, bool translate=true) => e.WithTitle(title, translate);
        public static void SetText(this ContentElement e, string text, bool translate = true) => e.WithText(text, translate);
        public static void SetLabelInfo(this ContentElement e, string text, bool translate = true) => e.WithLabelInfo(text, translate);
        public static ContentElement WithWidth(this ContentElement e, string width) => e.With("width", width);
        public static ContentElement WithGridHeight(this ContentElement e, int rows) => e.With("height", rows);
        public static ContentElement WithGridHeaders(this ContentElement e, bool renderHeaders = true) => e.With("renderHeaders", renderHeaders);
        public static ContentElement WithGridSelection(this ContentElement e, string selection) => e.With("selection", selection);
        /// <summary>
        /// The text and the translate flag are passed to Translate, and its result is what gets
        /// stored and later returned by GetText and sent by the wrapper.
        /// </summary>
        public static ContentElement WithText(this ContentElement e, string text, bool translate = true) => e.With("text", text.Translate(translate));
        public static ContentElement WithLabelInfo(this ContentElement e, string labelInfo, bool translate = true) => e.With("labelInfo", labelInfo.Translate(translate));
        public static ContentElement WithIcon(this ContentElement e, RawImage image) => e.With("icon", image.ToDataUri());
        public static void SetVisible(this ContentElement e, bool visible = true) => e.WithVisible(visible);
        public static void SetEnabled(this ContentElement e, bool enabled = true) => e.WithEnabled(enabled);
        public static void SetActionButtonText(this ContentElement e, string text, bool translate = true) => e.WithActionButtonText(text, translate);
        public static void SetActionButtonDisabled(this ContentElement e, bool disabled = true) => e.WithActionButtonDisabled(disabled);
        public static void SetValue(this ContentElement e, object value) => e.WithValue(value);
        public static void SetIndeterminate(this ContentElement e, bool i = true) => e.WithIndeterminate(i);
        public static void SetMax(this ContentElement e, int max) => e.WithMax(max);
        public static void SetMin(this ContentElement e, int min) => e.WithMin(min);
        /// <summary>
        /// Types and columns are stored as arrays of {Key, Value} objects and items as an array, so
        /// the element no longer depends on the caller's sequences.
        /// </summary>
        public static ContentElement WithFieldMapContent(this ContentElement e, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> types, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> columns, System.Collections.Generic.IEnumerable<FieldMapItem> items) => 
            e.With("types", types.Select(s => new { s.Key, s.Value }).ToArray()).WithFieldMapColumns(columns).With("items", items.ToArray());
        /// <summary>
        /// Writes the input type, e.g. InputTypes.Password, under the "type" settings key;
        /// ElementType itself is unchanged.
        /// </summary>
        public static ContentElement WithInputType(this ContentElement e, string type) => e.With("type", type);
        public static ContentElement WithImportant(this ContentElement e, bool important = true) => e.With("important", important);
        /// <summary>
        /// Visibility and enablement are stored inverted, as "invisible" and "disabled", e.g.
        /// WithEnabled(false) stores disabled = true.
        /// </summary>
        public static ContentElement WithVisible(this ContentElement e, bool visible = true) => e.With("invisible", !visible);
        public static ContentElement WithEnabled(this ContentElement e, bool enabled = true) => e.With("disabled", !enabled);
        /// <summary>
        /// Stores the child elements themselves, types included.
        /// </summary>
        public static ContentElement WithElements(this ContentElement e, params ContentElement[] elements) => e.With("elements", elements);
        public static ContentElement WithValue(this ContentElement e, object value) => e.With("value", value);
        public static ContentElement WithName(this ContentElement e, string name) => e.With("name", name);
        public static ContentElement WithActionButtonText(this ContentElement e, string text, bool translate = true) => e.With("buttonText", text.Translate(translate));
        public static ContentElement WithActionButtonDisabled(this ContentElement e, bool disabled = true) => e.With("buttonDisabled", disabled);
        public static ContentElement WithReadOnly(this ContentElement e, bool readOnly = true) => e.With("readOnly", readOnly);
        /// <summary>
        /// "maxValue" and "minValue" are keys separate from the "max" and "min" keys written by
        /// WithMax and WithMin and sent by UpdateMax and UpdateMin.
        /// </summary>
        public static ContentElement WithMaxValue(this ContentElement e, int maxValue) => e.With("maxValue", maxValue);
        public static ContentElement WithIndeterminate(this ContentElement e, bool i = true) => e.With("indeterminate", i);
        public static ContentElement WithMin(this ContentElement e, int min) => e.With("min", min);
        public static ContentElement WithMax(this ContentElement e, int max) => e.With("max", max);
        public static ContentElement WithMinValue(this ContentElement e, int minValue) => e.With("minValue", minValue);
        public static ContentElement WithPlaceholder(this ContentElement e, string ph, bool translate = true) => e.With("placeholder", ph.Translate(translate));
        public static ContentElement WithTitle(this ContentElement e, string title, bool translate = true) => e.With("title", title.Translate(translate));
        public static void SetFeatureListItems(this ContentElement e, FeatureListItem[] items) => e.WithFeatureListItems(items);
        public static void SetComboboxItems(this ContentElement e, ComboBoxItem[] items) => e.WithComboboxItems(items);
        /// <summary>
        /// Feature lists and combo boxes share the "items" key, so calling both on one element
        /// keeps only the last.
        /// </summary>
        public static ContentElement WithFeatureListItems(this ContentElement e, FeatureListItem[] items) => e.With("items", items);
        public static ContentElement WithComboboxItems(this ContentElement e, ComboBoxItem[] items) => e.With("items", items);
        public static ContentElement WithTreeNodes(this ContentElement e, TreeNode[] nodes) => e.With("nodes", nodes);
        public static void SetTreeNodes(this ContentElement e, TreeNode[] nodes) => e.WithTreeNodes(nodes);
        /// <summary>
        /// Columns become an array of {Key, Value} objects, e.g. ("a","Col A") becomes {Key:"a",
        /// Value:"Col A"}, the same shape UpdateFieldMapColumns sends.
        /// </summary>
        public static ContentElement WithFieldMapColumns(this ContentElement e, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> columns) => e.With("columns", columns.Select(s => new { s.Key, s.Value }).ToArray());
        public static void SetFieldMapColumns(this ContentElement e, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> columns) => e.WithFieldMapColumns(columns);
        /// <summary>
        /// The cast requires an actual GridRow array under "rows", as WithGridRows stores; the
        /// result is null when the key is unset.
        /// </summary>
        public static GridRow[] GetGridRows(this ContentElement e) => (ConfigContent.GridRow[])e.Config.GetValueOrDefault("rows", null);
        public static void SetGridRows(this ContentElement e, GridRow[] rows) => e.WithGridRows(rows);
        /// <summary>
        /// The params array is stored as is, whereas WithGridCols stores a copy made by ToArray.
        /// </summary>
        public static ContentElement WithGridRows(this ContentElement e, params GridRow[] rows) => e.With("rows", rows);
        public static void SetGridCols(this ContentElement e, GridColumn[] cols) => e.WithGridCols(cols);
        public static ContentElement WithGridCols(this ContentElement e, params GridColumn[] cols) => e.With("cols", cols.ToArray());
        /// <summary>
        /// Stores only each child's settings dictionary under the given key, so child types are
        /// left out, unlike WithElements.
        /// </summary>
        public static ContentElement WithChildrenElements(this ContentElement e, string name, params ContentElement[] elements) => e.With(name, elements.Select(s => s.Config).ToArray());
    }
}
