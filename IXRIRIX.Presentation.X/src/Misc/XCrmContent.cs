/*
 * Turns the controls of a CRM configuration into web content elements and keeps each element and
 * its source control in step in both directions. The constructor sends each configured control to
 * CreateControl, which picks a builder by the control's runtime type. Each builder makes an
 * element wrapper, routes the wrapper's user events back into the control and routes control
 * change events back into the wrapper, mostly through UiContext.Execute. Load gives every wrapper
 * its parent window, and CreateContent packs the elements under the title. Tree refreshes go
 * through a scheduler owned by the instance, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.X.Misc;

namespace IXRIRIX.Presentation.X.Misc
{
    /// <summary>
    /// Holds the built wrappers together with the per-instance radio group name and scheduler that
    /// the builders share.
    /// </summary>
    public class XCrmContent : ICrmContent, IDisposable
    {
        public string Title { get; }
        public ContentElementWrapper[] Controls { get; }
        /// <summary>
        /// Set when at least one configured control got no wrapper from CreateControl, for example
        /// an unknown type or an OptionList with an unhandled list type; such controls are left out
        /// of Controls.
        /// </summary>
        public bool HasUnsupportedControls { get; }

        /// <summary>
        /// Created only when the first Radio element turns up, so it stays null for content without
        /// radio buttons.
        /// </summary>
        private readonly RadioGroup _radioGroup;
        /// <summary>
        /// Static, so one flag is shared by every instance. A text box edit sets it, and the next
        /// text-like UpdateWrapper call clears it and skips writing the value back into the
        /// element.
        /// </summary>
        private static bool _fromValueChanged = false;
        /// <summary>
        /// Made from the context that is current at construction; tree reloads are scheduled on it
        /// under one key.
        /// </summary>
        private readonly Scheduler _scheduler = Scheduler.FromCurrentContext();
        /// <summary>
        /// One name per instance, given to every radio element built here so they form a single
        /// group; the "N" format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string _radioGroupId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Controls gets a copy of the array, so later changes to the caller's array don't show
        /// here. No radio group is built and no events are wired on this path.
        /// </summary>
        public XCrmContent(string title, params ContentElementWrapper[] controls)
        {
            Title = title;
            Controls = controls.ToArray();
        }

        public XCrmContent(string title, ICrmConfiguration config)
        {
            Title = title;

            // With no configuration, Controls stays null, and CreateContent then returns null.
            if (config == null)
                return;

            var res = new List<ContentElementWrapper>();

            foreach (var c in config.Controls.ToEnumerableWithNullCheck())
            {
                var r = CreateControl(c);
                if (r == null)
                {
                    HasUnsupportedControls = true;
                    continue;
                }
                res.Add(r);
                // Radio option buttons are the only builder output with this element type, so each
                // one joins the group.
                if (r.Element.ElementType == "Radio")
                {
                    if (_radioGroup == null)
                        _radioGroup = new RadioGroup();
                    _radioGroup.Add(r);
                }
            }

            Controls = res.ToArray();
        }

        /// <summary>
        /// Every wrapper needs its parent set here before it can be used in a window.
        /// </summary>
        public virtual void Load(MyWebWindow.WebWindow parent)
        {
            foreach (var c in Controls.ToEnumerableWithNullCheck())
            {
                c.Parent = parent;
            }
        }

        public virtual Content CreateContent()
        {
            // Gives null when there is nothing to show, which includes a null configuration and
            // one where every control was unsupported.
            if (Controls == null || !Controls.Any())
                return null;
            return new Content(Title, Controls.Select(s => s.Element));
        }

        /// <summary>
        /// Attach and Detach have empty bodies; only Load sets the parent.
        /// </summary>
        public void Detach(MyWebWindow.WebWindow parent)
        {
        }

        public void Attach(MyWebWindow.WebWindow parent)
        {
        }

        private ContentElementWrapper CreateLabel(Tip tip)
        {
            // The title appears only for sub-headings. The text starts from tip.Value, and
            // UpdateWrapper later rewrites it from the control's Value.
            return ContentElement
                .CreateWithNewId("Label")
                .WithTitle(tip.IsSubHeading ? tip.Label : string.Empty, true)
                .WithWidth("full")
                .WithText(tip.Value, true)
                .CreateWrapper();
        }

        private ContentElementWrapper CreateFieldMap(FieldMap map)
        {
            // The field choices are "Id" followed by each FieldWellKnownName name with spaces
            // inserted, used as both key and label.
            var defaultFields = new []
            {
                new KeyValuePair<string, string>("Id", "Id"), 
            }.Concat(Enum.GetNames(typeof(FieldWellKnownName)).Select(value =>
            {
                // Splits only where a lowercase letter is followed by an uppercase one:
                // "FirstName" becomes "First Name", while "URLName" stays unchanged.
                var result = Regex.Replace(value, "([a-z])([A-Z])", "$1 $2");
                return new KeyValuePair<string, string>(result, result);
            }));

            IEnumerable<KeyValuePair<string, string>> columnItems = map.DatabaseColumns.Select(s => new KeyValuePair<string, string>(s, s));

            // Existing mappings are shown as disabled items.
            IEnumerable<FieldMapItem> items = map.Mappings.ToEnumerableWithNullCheck()
                .Select(s => new FieldMapItem
                {
                    Field = s.DescriptorName,
                    TypeId = s.DescriptorTypeName,
                    ColumnId = s.ColumnName,
                    Disabled = true,
                });

            ContentElementWrapper res = ContentElement.CreateWithNewId("FieldMap")
                .WithTitle(map.NeedsLabel ? map.Label : string.Empty, true)
                .WithWidth("full")
                .WithFieldMapContent(defaultFields, columnItems, items)
                .CreateWrapper();

            // The guess button is forwarded straight to the field map.
            res.GuessButtonClick += map.OnGuess;
            // Merges the edited items back into map.Mappings, matching mappings to items by
            // DescriptorName and Field. It builds a new mapping from an unmatched item and copies
            // all three values into a matched one.
            res.FieldMapChanged += delegate(object sender, ContentElementWrapper.FieldMapChangedEventArgs args)
            {
                map.Mappings.Synchronize2(args.Items,
                    dst => dst.DescriptorName,
                    src => src.Field,
                    add => new FieldMap.Mapping { DescriptorName = add.Field, DescriptorTypeName = add.TypeId, ColumnName = add.ColumnId },
                    true,
                    null, (fm, fmi) =>
                    {
                        fm.DescriptorName = fmi.Field;
                        fm.DescriptorTypeName = fmi.TypeId;
                        fm.ColumnName = fmi.ColumnId;
                    });
            };
            // A change to the database column list rebuilds the column choices offered by the
            // element.
            map.DatabaseColumns.ListChanged += delegate
            {
                res.UpdateFieldMapColumns(map.DatabaseColumns.Select(s => new KeyValuePair<string, string>(s, s)));
            };

            return res;
        }

        private ContentElementWrapper CreateTextBox(TextBox tb)
        {
            var res = ContentElement.CreateWithNewId("TextBox")
                .WithWidth("lg")
                .WithTitle(tb.NeedsLabel ? tb.Label : string.Empty, true)
                .WithInputType(tb.IsPassword ? "password" : "text")
                .WithValue(tb.Value)
                .CreateWrapper();
            // The flag is set before Value is assigned, so when the Value change comes back
            // through CreateControl's handler, the typed text isn't pushed into the element again.
            res.TextChanged += delegate(object sender, ContentElementWrapper.StringValueEventArgs args)
            {
                _fromValueChanged = true;
                tb.Value = args.Value;
            };

            return res;
        }

        private ContentElementWrapper CreateButton(Button button)
        {
            var element = ContentElement.CreateWithNewId("Button")
                .WithWidth("md")
                .WithText(button.Label, true);
            // An icon is added only when the button has an image set with at least one image,
            // choosing the one best suited to the platform's density.
            if (button.Image != null && button.Image.Images.Any())
                element.WithIcon(button.Image.GetBestToPlatformDensityImage());

            ContentElementWrapper res = element.CreateWrapper();
            res.ButtonClick += (sender, args) =>
            {
                button.OnClick();
            };

            return res;
        }

        private static Dictionary<string, string[]> ParseFilter(string filter)
        {
            Dictionary<string, string[]> res = new Dictionary<string, string[]>();
            // The filter is alternating name|patterns pairs. A last name without patterns (an odd
            // number of parts) is skipped, so no filter or an empty one gives no entries.
            string[] ff = (filter ?? string.Empty).Split('|');
            for (int i = 0; i + 1 < ff.Length; i += 2)
            {
                string name = ff[i];
                string[] patterns = ff[i + 1].Split(';');
                // Wildcards and dots are stripped from each pattern, so "Text|*.txt;*.csv" gives
                // the entry Text mapped to ["txt", "csv"].
                res[name] = patterns.Select(s => s.Replace("*", string.Empty).Replace(".", string.Empty)).ToArray();
            }
            return res;
        }

        private ContentElementWrapper CreateFilePicker(FilePicker fp)
        {
            ContentElementWrapper res = ContentElement.CreateWithNewId("ActionTextBox")
                .WithWidth("lg")
                .WithTitle(fp.NeedsLabel ? fp.Label : string.Empty, true)
                .WithValue(fp.Value)
                .WithActionButtonText("Browse...", true)
                .CreateWrapper();
            // Typing changes fp.Value directly. Unlike the text box, this does not set the shared
            // flag.
            res.TextChanged += delegate(object sender, ContentElementWrapper.StringValueEventArgs args)
            {
                fp.Value = args.Value;
            };
            // ConfigureAwait(true) resumes on the captured context before the element is updated.
            // A null path, such as a cancelled dialog, leaves the element and the control
            // unchanged.
            res.ButtonClick += async delegate
            {
                // InitialDirectory is passed to Environment.GetFolderPath, so it is a special
                // folder value rather than a path.
                var path = await Platform.Current.ShowFilePickerDialog(Environment.GetFolderPath(fp.InitialDirectory), ParseFilter(fp.Filter)).ConfigureAwait(true);
                if (path != null)
                {
                    res.StringValue = path;
                    fp.Value = path;
                }
            };
            return res;
        }

        private ContentElementWrapper CreateProgress(Progress p)
        {
            var pb = ContentElement.CreateWithNewId("Progress")
                .WithWidth("full")
                .WithValue(p.Value)
                .WithMin(p.Min)
                .WithMax(p.Max)
                .WithIndeterminate(p.Indeterminate)
                .CreateWrapper();
            // Only these four property names reach the bar, and they are marshalled through
            // UiContext. Enabled and Visible are handled by CreateControl's own handler.
            p.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                UiContext.Execute(() =>
                {
                    switch (e.PropertyName)
                    {
                        case "Value":
                            pb.UpdateValue(p.Value);
                            break;
                        case "Min":
                            pb.UpdateMin(p.Min);
                            break;
                        case "Max":
                            pb.UpdateMax(p.Max);
                            break;
                        case "Indeterminate":
                            pb.UpdateIndeterminate(p.Indeterminate);
                            break;
                    }
                });
            };

            return pb;
        }

        private ContentElementWrapper CreateTreeList(TreeList tree)
        {
            // Every local function below captures tv and tree, so each tree list gets its own set
            // of handlers.
            var tv = ContentElement.CreateWithNewId("TreeView").WithWidth("lg").CreateWrapper();

            tree.NodeAdded += tree_NodeAdded;
            tree.NodeRemoved += tree_NodeRemoved;
            tree.NodesCleared += tree_NodesCleared;

            tv.TreeNodeExpanded += newTv_TreeNodeExpanded;
            tv.TreeNodeSelected += newTv_TreeNodeSelected;

            // Fills the view once at creation; after that, only the tree events below refresh it.
            tv_Refresh();

            return tv;

            void tv_Refresh()
            {
                // Rebuilds the whole node list from tree.Nodes each time, using encoded paths as
                // node ids.
                tv.UpdateTreeNodes(tree.Nodes.ToEnumerableWithNullCheck().Select(s => new IXRIRIX.Common.X.ConfigContent.TreeNode(EncodeTreePath(s.Path), s.Label)));
            }

            void tree_NodeAdded(object sender, TreeList.TreeNodeEventArgs args)
            {
                // Add, remove and clear all schedule the same "ReloadNodes" key 10 ms ahead
                // instead of refreshing right away.
                this._scheduler.ScheduleAction("ReloadNodes", TimeSpan.FromMilliseconds(10), tv_Refresh, true);
            }

            void tree_NodeRemoved(object sender, TreeList.TreeNodeEventArgs args)
            {
                this._scheduler.ScheduleAction("ReloadNodes", TimeSpan.FromMilliseconds(10), tv_Refresh, true);
            }

            void tree_NodesCleared(object sender, System.EventArgs args)
            {
                this._scheduler.ScheduleAction("ReloadNodes", TimeSpan.FromMilliseconds(10), tv_Refresh, true);
            }

            void newTv_TreeNodeExpanded(object sender, ContentElementWrapper.BoolValueEventArgs args)
            {
                // Only expansions are passed on; collapse events are ignored.
                if (!args.Value)
                    return;

                var path = DecodeTreePath(args.DataId);
                // The decoded id has to match the path of an existing node, because First throws
                // when none does.
                TreeList.TreeNode node = tree.Nodes.First(n => n.Path == path);
                tree.OnNodeExpanded(node);
            }

            void newTv_TreeNodeSelected(object sender, ContentElementWrapper.BoolValueEventArgs args)
            {
                // Passes both selecting and deselecting on, together with the decoded path.
                tree.SelectNode(DecodeTreePath(args.DataId), args.Value);
            }
        }

        static internal string EncodeTreePath(string path)
        {
            // Web tree ids use "/" as the separator, while add-in paths use "\". Literal slashes
            // are escaped first so they survive the swap. For example, a\b/c becomes a/b&#47;c.
            return path.Replace("/", "&#47;").Replace("\\", "/");
        }
        static internal string DecodeTreePath(string path)
        {
            // Reverses EncodeTreePath in the opposite order. Separators go back to "\" before
            // "&#47;" turns back into "/", so an escaped slash is never mistaken for a separator.
            return path.Replace("/", "\\").Replace("&#47;", "/");
        }

        private ContentElementWrapper CreateOptionButton(OptionButton b)
        {
            var isRadio = b.Type == OptionButton.OptionButtonType.Radio;
            var element = ContentElement.CreateWithNewId(isRadio ? "Radio" : "CheckBox")
                .WithTitle(b.Label, true)
                .WithValue(b.Selected);

            // Only radios get the shared group name; check boxes stay independent.
            if (isRadio)
            {
                element.WithName(_radioGroupId);
            }

            ContentElementWrapper res = element.CreateWrapper();
            // The binding works both ways: toggling writes Selected, and a Selected change on the
            // control updates the element.
            res.Toggle += delegate(object sender, ContentElementWrapper.BoolValueEventArgs args)
            {
                b.Selected = args.Value;
            };
            b.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                if ("Selected" == e.PropertyName)
                {
                    res.UpdateValue(b.Selected);
                }
            };
            return res;
        }

        private ContentElementWrapper CreateOptionList(OptionList ol)
        {
            switch (ol.ListType)
            {
                case OptionList.OptionListType.SelectionBox:
                case OptionList.OptionListType.ComboBox:
                    {
                        // Combo and selection boxes share one path and differ only in element
                        // type.
                        var res = ContentElement.CreateWithNewId(ol.ListType == OptionList.OptionListType.ComboBox ? "ComboBox" : "SelectBox")
                            .WithWidth("lg")
                            .WithTitle(ol.Label, true)
                            .WithValue(ol.Items.FirstOrDefault(f => f.Selected)?.Id)
                            .CreateWrapper();
                        res.SelectBoxChanged += delegate(object sender, ContentElementWrapper.StringValueEventArgs args)
                        {
                            // Maps the chosen id back to its item's Value. An unknown id gives a
                            // one-element array holding null.
                            ol.SelectedValues = new object[] {ol.Items.FirstOrDefault(f => f.Id == args.Value)?.Value};
                        };

                        void OnItemsOnListChanged(object sender, ListChangedEventArgs args)
                        {
                            UpdateCombobox();
                        }

                        void OnOlOnItemSelectedChanged(object sender, OptionList.ListItemChangedEventArgs e)
                        {
                            // Only items that become selected move the box; a deselection leaves
                            // the shown value as it is.
                            if (e.Item.Selected)
                            {
                                UiContext.Execute(() => { res.StringValue = e.Item.Id; });
                            }
                        }

                        // Rebuilds the item list and then realigns the shown value with the first
                        // selected item. It runs once at creation and again on every item list
                        // change.
                        void UpdateCombobox()
                        {
                            UiContext.Execute(() =>
                            {
                                res.UpdateComboboxItems(ol.Items.Select(s =>
                                    new ComboBoxItem(s.Label, s.Id)).ToArray());
                                var id = ol.Items.FirstOrDefault(f => f.Selected)?.Id;
                                // Assigns only when the value differs, so an unchanged selection
                                // is not written again.
                                if (id != res.StringValue)
                                    res.StringValue = id;
                            });
                        }

                        ol.Items.ListChanged += OnItemsOnListChanged;
                        ol.ItemSelectedChanged += OnOlOnItemSelectedChanged;
                        UpdateCombobox();

                        return res;
                    }

                case OptionList.OptionListType.Grid:
                {
                    // Two columns without headers, a checkbox and a translated name, five rows
                    // high.
                    var res = ContentElement.CreateWithNewId("Grid")
                        .WithWidth("md")
                        .WithTitle(ol.Label, true)
                        .WithGridHeaders(false)
                        .WithGridHeight(5)
                        .WithGridCols(
                            new GridColumn("enabled") { Type = "checkbox" },
                            new GridColumn("name") { Title = "Name".Translate() }
                        )
                        .CreateWrapper();
                    // A row's checkbox toggle reaches the item through its row id; an id with no
                    // matching item is ignored.
                    res.Toggle += delegate(object sender, ContentElementWrapper.BoolValueEventArgs args)
                    {
                        var item = ol.Items.FirstOrDefault(f => f.Id == args.DataId);
                        if (item != null) item.Selected = args.Value;
                    };
                    // Only the first selected row becomes the highlighted item. An empty selection
                    // leaves HighlightedItem unchanged, while an unknown id sets it to null.
                    res.GridSelection += delegate(object sender, ContentElementWrapper.GridSelectionEventArgs args)
                    {
                        var firstSel = args.SelectedRows.FirstOrDefault();
                        if (firstSel == null)
                            return;

                        var item = ol.Items.FirstOrDefault(f => f.Id == firstSel);
                        ol.HighlightedItem = item;
                    };
                    void OnItemsOnListChanged(object sender, ListChangedEventArgs args)
                    {
                        UiContext.Execute(UpdateGrid);
                    }

                    void UpdateGrid()
                    {
                        // Works on a snapshot of the items. With A selected and B not, the rows
                        // come out as A checked and B unchecked, both labelled.
                        var arr = ol.Items.ToArray();
                        var chkd = arr.Where(i => i.Selected).Select(i => i.Id).ToSet();
                        var rows = arr
                            .Select(s => new GridRow(s.Id)
                                .With("enabled", chkd.Contains(s.Id))
                                .With("name", s.Label)
                            )
                            .ToArray();
                        res.UpdateGridRows(rows);
                    }

                    ol.Items.ListChanged += OnItemsOnListChanged;
                    UpdateGrid();
                    return res;
                }

                default:
                    // Any other list type gives no element and is counted as unsupported by the
                    // constructor.
                    return null;
            }
        }

        private ContentElementWrapper CreateControl(BaseControl ucControl)
        {
            // The arms are tested in order and the first type that matches wins; an unlisted
            // control type gives null.
            ContentElementWrapper w = ucControl switch
            {
                FieldMap fm => CreateFieldMap(fm),
                Tip tip => CreateLabel(tip),
                OptionButton ob => CreateOptionButton(ob),
                Button but => CreateButton(but),
                FilePicker fp => CreateFilePicker(fp),
                TextBox tb => CreateTextBox(tb),
                OptionList ol => CreateOptionList(ol),
                Progress p => CreateProgress(p),
                TreeList tr => CreateTreeList(tr),
                _ => null,
            };
            if (w != null)
            {
                // Visibility and enabled state are copied once here; later changes arrive through
                // PropertyChanged below.
                w.UpdateVisible(ucControl.Visible);
                w.UpdateEnabled(ucControl.Enabled);
                //bind
                void UpdateWrapper(ContentElementWrapper r)
                {
                    // Value is written as the element's value only for text-like types, and as
                    // text for labels; the other types keep their values through their own
                    // builders.
                    if (r.Element.ElementType == "TextBox"
                        || r.Element.ElementType == "ActionTextBox"
                        || r.Element.ElementType == "ComboBox"
                        || r.Element.ElementType == "ActionComboBox")
                    {
                        // Skips one write-back after a text box edit and then clears the flag,
                        // whether or not the write was skipped.
                        if(!_fromValueChanged)
                            r.UpdateValue(ucControl.Value);
                        _fromValueChanged = false;
                    }
                    else if (r.Element.ElementType == "Label")
                    {
                        r.UpdateText(ucControl.Value, true);
                    }
                }
                UpdateWrapper(w);
                // Enabled, Visible and Value changes on any control are marshalled to UiContext
                // before they touch the wrapper; other property names do nothing here.
                ucControl.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
                {
                    void UpdateUi()
                    {
                        switch (e.PropertyName)
                        {
                            case "Enabled":
                                w.UpdateEnabled(ucControl.Enabled);
                                break;
                            case "Visible":
                                w.UpdateVisible(ucControl.Visible);
                                break;
                            case "Value":
                                UpdateWrapper(w);
                                break;
                        }
                    }
                    UiContext.Execute(UpdateUi);
                };
            }
            return w;
        }

        public void Dispose()
        {
            // Releases only the scheduler, which stops further use of it for tree reloads.
            _scheduler?.Dispose();
        }
    }
}
