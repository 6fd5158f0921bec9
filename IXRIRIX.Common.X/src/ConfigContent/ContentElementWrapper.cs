/*
 * Links one ContentElement to a live WebWindow. Setters write each change into the element's
 * settings and push it to the page as an "update_control" set message, while getters read from the
 * page when attached and from the settings otherwise. While no window is attached, pushes are
 * queued by property name and replayed from the settings as soon as Parent is assigned. Attaching
 * also registers one "user_interaction" callback that filters incoming events by element id,
 * switches on the event type and raises the matching .NET event.
 */
using MyWebWindow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Extensions;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class FieldMapItem
    {
        [JsonProperty ("field")]
        public string Field { get; set; }

        [JsonProperty ("type")]
        public string TypeId { get; set; }

        [JsonProperty ("column")]
        public string ColumnId { get; set; }

        [JsonProperty ("disabled")]
        public bool Disabled { get; set; }

        [JsonProperty ("error")]
        public string Error { get; set; }
    }

    public class ContentElementWrapper
    {
        /// <summary>
        /// Attached window; assigning it through Parent swaps the callback and flushes queued
        /// updates.
        /// </summary>
        private WebWindow _parent;
        /// <summary>
        /// Handle returned by RegisterCallback, kept so the callback can be removed when the window
        /// changes; null while unregistered.
        /// </summary>
        private string _callbackHandle;
        public ContentElement Element { get; }
        public object Tag { get; set; }

        /// <summary>
        /// Names of settings changed while detached; only names are kept, so the value sent later
        /// is whatever the settings hold at that time.
        /// </summary>
        private HashSet<string> _pendingUpdates = new HashSet<string> ();
        public ContentElementWrapper (ContentElement e)
        {
            Element = e;
        }

        public class FieldMapChangedEventArgs : System.EventArgs
        {
            public FieldMapItem[] Items { get; }
            public FieldMapChangedEventArgs (FieldMapItem[] items)
            {
                Items = items;
            }
        }
        public class GridSelectionEventArgs : System.EventArgs
        {
            public GridSelectionEventArgs (string[] selectedRows) => SelectedRows = selectedRows;
            public string[] SelectedRows { get; }
        }
        

        public class RowEditEventArgs : StringValueEventArgs
        {
            public string Property { get; set; }
            public new string DataId { get; set; }
            public RowEditEventArgs (string value) : base (value) { }
        }

        public class StringValueEventArgs : System.EventArgs
        {
            public StringValueEventArgs (string value) => Value = value;
            public string Value { get; }

            public string DataId { get; set; }
        }

        public class BoolValueEventArgs : System.EventArgs
        {
            public BoolValueEventArgs (bool value) => Value = value;
            /// <summary>
            /// Builds the args from the payload's "value" and "dataId" fields; "value" must convert
            /// to bool.
            /// </summary>
            public static BoolValueEventArgs FromPayload(JToken p) =>  new ContentElementWrapper.BoolValueEventArgs (p.Value<bool> ("value")) { DataId = p.Value<string> ("dataId") };
            public bool Value { get; }

            public string DataId { get; set; }
        }

        public string Id => Element.Id;

        public WebWindow Parent
        {
            get => _parent;
            set
            {
                // Runs before the field is replaced, so UnregisterCallbacks, which reads Parent,
                // removes the callback from the old window.
                if (_parent != null)
                {
                    UnregisterCallbacks();
                }
                _parent = value;
                if (_parent != null)
                {
                    RegisterCallbacks();
                    // Queued settings are replayed only after the new window is stored, since
                    // UpdateControlSet checks Parent and would queue them again otherwise.
                    ApplyPendingUpdates();
                }
            }
        }

        private void UnregisterCallbacks ()
        {
            if (_callbackHandle != null)
            {
                Parent?.UnregisterCallback (_callbackHandle);
            }
            _callbackHandle = null;
        }

        private void RegisterCallbacks ()
        {
            // Each wrapper registers its own handler, so every user_interaction event reaches all
            // attached wrappers; the handler returns false for events it doesn't take (another id
            // or an unknown type) and true after raising an event.
            _callbackHandle = Parent.RegisterCallback ("user_interaction", (WebWindow.MultipleCallbackDelegate1)((e) => {
                var id = e.Payload.Value<string> ("id");

                if (Id != id)
                {
                    return false;
                }

                var evt = e.Payload.Value<string> ("type");
                
                // Lowercasing makes matching case-insensitive, so "CheckBox" and "checkbox" reach
                // the same case; the payload must carry a "type" string, because ToLower is called
                // on it directly.
                switch (evt.ToLower())
                {
                case "guessbuttonclicked":
                    GuessButtonClick?.Invoke (this, System.EventArgs.Empty);
                    return true;
                case "treeviewnodetoggle":
                    TreeNodeExpanded?.Invoke(this, BoolValueEventArgs.FromPayload(e.Payload));
                    return true;
                case "treeviewnodeselect":
                    TreeNodeSelected?.Invoke (this, BoolValueEventArgs.FromPayload(e.Payload));
                    return true;
                case "gridselection":
                    // "value" must be a JSON array; each entry is turned into a string, e.g.
                    // [3,"a"] gives {"3","a"}.
                    var o = new GridSelectionEventArgs(((JArray)e.Payload["value"]).Select(s=>s.ToString()).ToArray());
                    GridSelection?.Invoke (this, o);
                    return true;
                // Radio and checkbox both raise Toggle, built from the payload's "value" and
                // "dataId".
                case "radio":
                case "checkbox":
                    var ev = BoolValueEventArgs.FromPayload(e.Payload);
                    Toggle?.Invoke (this, ev);
                    return true;
                case "button":
                    ButtonClick?.Invoke (this, System.EventArgs.Empty);
                    return true;
                case "combobox":
                case "selectbox":
                    SelectBoxChanged?.Invoke (this, new StringValueEventArgs (e.Payload.Value<string> ("value")));
                    return true;
                case "dropdown":
                    DropdownButtonClick?.Invoke (this, new StringValueEventArgs (e.Payload.Value<string> ("value")));
                    return true;
                case "textbox":
                case "numtextbox":
                    TextChanged?.Invoke (this, new StringValueEventArgs (e.Payload.Value<string> ("value")));
                    return true;
                case "rowedit":
                    // Carries the edited "value", the row's "dataId" and the column "property"
                    // from the payload.
                    RowEdit?.Invoke(this, new RowEditEventArgs (e.Payload.Value<string> ("value")) { DataId = e.Payload.Value<string> ("dataId"), Property = e.Payload.Value<string> ("property")});
                    return true;
                case "fieldmap":
                    // "value" is deserialized into FieldMapItem objects through their JSON names
                    // field, type, column, disabled and error.
                    FieldMapChanged?.Invoke (this, new FieldMapChangedEventArgs (e.Payload["value"].ToObject<FieldMapItem[]>() ) );
                    return true;
                default:
                    return false;
                }
            }));
        }

        public event EventHandler ButtonClick;
        public event EventHandler GuessButtonClick;
        public event EventHandler<StringValueEventArgs> DropdownButtonClick;
        public event EventHandler<BoolValueEventArgs> Toggle;
        public event EventHandler<StringValueEventArgs> SelectBoxChanged;
        public event EventHandler<StringValueEventArgs> TextChanged;
        public event EventHandler<RowEditEventArgs> RowEdit;
        public event EventHandler<GridSelectionEventArgs> GridSelection;
        public event EventHandler<BoolValueEventArgs> TreeNodeExpanded;
        public event EventHandler<BoolValueEventArgs> TreeNodeSelected;
        public event EventHandler<FieldMapChangedEventArgs> FieldMapChanged;

        public bool BoolValue
        {
            // Gives false when detached and no "value" is stored; when attached, the page's answer
            // is returned.
            get => RetrieveValue<bool> (false);
            set => UpdateValue (value);
        }

        public string StringValue
        {
            get => RetrieveValue<string> ();
            set => UpdateValue (value);
        }

        public void UpdateFieldMapColumns(IEnumerable<KeyValuePair<string, string>> columns)
        {
            this.Element.SetFieldMapColumns(columns);
            // Sends the same {Key, Value} shape that SetFieldMapColumns stores, e.g. ("a","Col A")
            // becomes {Key:"a", Value:"Col A"}; columns is enumerated once by each of the two
            // calls.
            UpdateControlSet ("columns", columns.Select (s => new { s.Key, s.Value }).ToArray ());
        }

        public void UpdateTreeNodes(IEnumerable<TreeNode> nodes)
        {
            // Sorting by Path before storing and sending keeps the settings and the page in the
            // same node order.
            TreeNode[] array = nodes.OrderBy<TreeNode, string>((o) => o.Path).ToArray();
            this.Element.SetTreeNodes(array);
            UpdateControlSet("nodes", array);
        }
        public void UpdateComboboxItems (ComboBoxItem[] items)
        {
            Element.SetComboboxItems (items);
            UpdateControlSet ("items", items);
        }

        public void UpdateFeatureListItems(FeatureListItem[] items)
        {
            Element.SetFeatureListItems (items);
            UpdateControlSet ("items", items);
        }

        public void UpdateEnabled(bool enabled = true)
        {
            Element.SetEnabled (enabled);
            // The page's flag is inverted: UpdateEnabled(false) sends disabled = true, matching
            // the key WithEnabled stores.
            UpdateControlSet ("disabled", !enabled);
        }

        public void UpdateVisible (bool visible = true)
        {
            Element.SetVisible (visible);
            UpdateControlSet ("invisible", !visible);
        }

        public void UpdateActionButtonText (string text, bool translate = true)
        {
            Element.SetActionButtonText (text, translate);
            // Sends the stored text, which is the result after the translate step rather than the
            // raw argument; UpdateText, UpdateLabelInfo and UpdateTitle follow the same pattern.
            UpdateControlSet ("buttonText", Element.GetButtonText());
        }

        public void UpdateActionButtonDisabled (bool disabled = true)
        {
            Element.SetActionButtonDisabled (disabled);
            UpdateControlSet ("buttonDisabled", disabled);
        }

        public void UpdateText (string text, bool translate = true)
        {
            Element.SetText (text, translate);
            UpdateControlSet ("text", Element.GetText());
        }

        public void UpdateLabelInfo (string labelInfo, bool translate = true)
        {
            Element.SetLabelInfo (labelInfo, translate);
            UpdateControlSet ("labelInfo", Element.GetLabelInfo());
        }

        public void UpdateTitle (string title, bool translate = true)
        {
            Element.SetTitle (title, translate);
            UpdateControlSet ("title", Element.GetTitle());
        }

        /// <summary>
        /// Detached, this reads "value" from the settings; attached, it asks the page, so a value
        /// the user typed is seen even though no event handler here copies it into the settings.
        /// </summary>
        public T RetrieveValue<T> (T defaultValue = default)
        {
            if (Parent == null)
            {
                return Element.GetValue (defaultValue);
            }
            return UpdateControlGet ("value", defaultValue);
        }

        public void UpdateMin (int min)
        {
            Element.SetMin (min);
            UpdateControlSet ("min", min);
        }

        public void UpdateMax (int max)
        {
            Element.SetMax (max);
            UpdateControlSet ("max", max);
        }

        public void UpdateIndeterminate (bool i = true)
        {
            Element.SetIndeterminate (i);
            UpdateControlSet ("indeterminate", i);
        }

        public void UpdateValue (object value)
        {
            Element.SetValue (value);
            UpdateControlSet ("value", value);
        }

        public void UpdateGridRows (GridRow[] rows)
        {
            Element.SetGridRows (rows);

            UpdateControlSet ("rows", rows);
        }

        public GridRow[] RetrieveGridRows ()
        {
            if (Parent == null)
            {
                return Element.GetGridRows ();
            }
            // Attached reads ask the page for "rows"; detached reads return the stored array, or
            // null if none was set.
            return UpdateControlGet<GridRow[]> ("rows");
        }

        /// <summary>
        /// Returns defaultValue without any message when detached; when attached, the element must
        /// have an "id" setting, because the dictionary indexer throws on a missing key.
        /// </summary>
        public T UpdateControlGet<T>(string property, T defaultValue = default)
        {
            if (Parent == null)
            {
                return defaultValue;
            }
            return Parent.SendFromCSharpAs<T> ("update_control", new { action = "get", id = Element.Config["id"], property });
        }

        public void ResetPendingUpdates()
        {
            // Drops the queued names without touching the settings, so a later attach won't resend
            // those values.
            _pendingUpdates.Clear();
        }

        private void ApplyPendingUpdates ()
        {
            // Iterates over a copy because UpdateControlSet removes each name from the set while
            // the loop runs.
            foreach (var k in _pendingUpdates.ToArray ())
            {
                // Names with no stored setting are skipped and then discarded by Clear, e.g. a
                // direct UpdateControlSet("foo", 1) made while detached is never sent.
                if (Element.Config.TryGetValue (k, out var value))
                {
                    UpdateControlSet(k, value);
                }
            }
            _pendingUpdates.Clear();
        }

        public void UpdateControlSet (string property, object value)
        {
            if (Parent == null)
            {
                _pendingUpdates.Add (property);
                return;
            }

            Parent.SendFromCSharp ("update_control", new { action = "set", id = Element.Config ["id"], property, value });
            // The name is removed after sending, so a later attach doesn't send it again.
            _pendingUpdates.Remove(property);
        }

        public void RaiseCheckboxToggle ()
        {
            // BoolValue reads from the page when attached; DataId is left null.
            Toggle?.Invoke (this, new BoolValueEventArgs (BoolValue));
        }

    }
}
