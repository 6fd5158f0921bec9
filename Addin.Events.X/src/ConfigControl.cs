/*
 * Edits a list of event items: a single-selection grid shows each item's trigger and action, and
 * Add, Edit and Remove buttons change the list. LoadConfig parses a configuration string into the
 * in-memory list. Every change then redraws the grid from that list, and SaveConfig writes the
 * list back out. Items are matched by their trigger id, which serves as grid row id, selection key
 * and replacement key for edited results.
 */
using System.Collections.Generic;
using System.Linq;
using MyWebWindow;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Events;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Addin;

namespace Addin.Events.X
{
    internal class ConfigControl : XBaseAddinConfigControl
    {
        private readonly IAddinHost _addinHost;

        private readonly ContentElementWrapper _grid;
        private readonly ContentElementWrapper _buttonArray;
        private readonly ContentElementWrapper _buttonEdit;
        private readonly ContentElementWrapper _buttonAdd;
        private readonly ContentElementWrapper _buttonRemove;

        /// <summary>
        /// Working copy of the configured items and the single source for both grid rows and
        /// SaveConfig.
        /// </summary>
        private readonly List<Configuration.Item> _items = new List<Configuration.Item>();
        /// <summary>
        /// Row id last reported by the grid; an id that matches no item just makes SelectedItem
        /// return null.
        /// </summary>
        private string _selectedRowId;

        public ConfigControl(IAddinHost addinHost)
        {
            _addinHost = addinHost;

            _grid = ContentElement.CreateWithNewId("Grid")
                .WithWidth("full")
                .WithGridHeaders(renderHeaders: true)
                .WithGridHeight(3)
                .WithGridSelection("single")
                .WithGridRows()
                .WithGridCols(new GridColumn("trigger") { Title = "Trigger".Translate() },
                    new GridColumn("action") { Title = "Action".Translate() })
                .CreateWrapper();
            // Only the first selected row is kept; an empty selection makes FirstOrDefault yield
            // null, clearing it.
            _grid.GridSelection += (sender, args) => SelectedRowId = args.SelectedRows.FirstOrDefault();

            _buttonAdd = ContentElement.CreateWithNewId("Button")
                .WithText("Add")
                .CreateWrapper();
            _buttonAdd.ButtonClick += (sender, args) => EditForm(edit: false);

            _buttonEdit = ContentElement.CreateWithNewId("Button")
                .WithText("Edit")
                .CreateWrapper();
            _buttonEdit.ButtonClick += (sender, args) => EditForm();

            _buttonRemove = ContentElement.CreateWithNewId("Button")
                .WithText("Remove")
                .CreateWrapper();
            _buttonRemove.ButtonClick += (sender, args) => RemoveSelected();

            _buttonArray = ContentElement.CreateWithNewId("ButtonArray")
                .WithWidth("full")
                .WithChildrenElements("buttons", _buttonAdd.Element, _buttonEdit.Element, _buttonRemove.Element)
                .CreateWrapper();
        }

        /// <summary>
        /// Works because ReloadGridRows gives each row its item's trigger id; returns null when no
        /// item matches.
        /// </summary>
        private Configuration.Item SelectedItem => _items.FirstOrDefault(f => f.Trigger.Id == SelectedRowId);

        public override void Disable()
        {
            base.Disable();
            // Besides the base behaviour, the button array holding Add, Edit and Remove is
            // switched off.
            _buttonArray.UpdateEnabled(false);
        }

        private string SelectedRowId
        {
            get => _selectedRowId;
            set => _selectedRowId = value;
        }
    
        private void RemoveSelected()
        {
            if (SelectedItem == null)
            {
                return;
            }

            // Takes out the item found by trigger id, then redraws so its row disappears.
            _items.Remove(SelectedItem);
            ReloadGridRows();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            // All five wrappers get the parent window, including the three buttons that are also
            // children of the array.
            _grid.Parent = parent;
            _buttonArray.Parent = parent;
            _buttonAdd.Parent = parent;
            _buttonEdit.Parent = parent;
            _buttonRemove.Parent = parent;
        }

        public override void LoadConfig(string config)
        {
            Configuration configuration = Configuration.Load(config);
            // The list is replaced, not merged, so loading twice keeps only the second
            // configuration's items.
            _items.Clear();
            _items.AddRange(configuration.Items);
            ReloadGridRows();
        }

        private void EditForm(bool edit = true)
        {
            using EditEventWindow form = new EditEventWindow(_addinHost.CrmAddins);
            // The window is waited on until loaded before an existing item is loaded into it.
            form.WaitForLoaded();
            if (edit)
            {
                // Edit with no matching selection does nothing; the using declaration still
                // disposes the form.
                if (SelectedItem == null)
                {
                    return;
                }

                form.LoadFrom(SelectedItem);
            }
            form.ShowModal();
            
            // With no result, the list and grid stay unchanged.
            if (form.Result == null)
            {
                return;
            }

            // A result whose trigger id already exists replaces that item in place, e.g. editing
            // the second of three items gives index 1, so it is removed and the result reinserted
            // at 1; adding an item with an existing trigger id likewise overwrites it rather than
            // duplicating it.
            int foundIndex = _items.FindIndex(f => f.Trigger.Id == form.Result.Trigger.Id); 
            if (foundIndex >= 0)
            {
                _items.RemoveAt(foundIndex);
                _items.Insert(foundIndex, form.Result);
            }
            else
            {
                _items.Add(form.Result);
            }

            ReloadGridRows();
        }

        private void ReloadGridRows()
        {
            // Rebuilds every row from _items on each change, using the trigger id as row id for
            // selection lookups.
            _grid.UpdateGridRows(_items.Select(s =>
                    GridRow.WithId(s.Trigger.Id)
                        .With("trigger", Utils.GetTriggerName(s))
                        .With("action", Utils.GetParametersName(s)))
                .ToArray());
        }

        public override string SaveConfig() => new Configuration
        {
            Items = _items
        }.Save();

        /// <summary>
        /// One content section holding the grid and the button array.
        /// </summary>
        public override Content[] CreateContent() => new[]
        {
            new Content("Custom events".Translate(), _grid.Element, _buttonArray.Element)
        };
    }
}
