/*
 * Builds a demo configuration page with a lazily expanding tree, a locked text box showing the
 * selection, a populate button and a checkbox, and stores settings as JSON under "config.json".
 * Populating fills the root with random nodes, each with a "\." placeholder child. Expanding a
 * node that still has its placeholder removes it and loads random child folders after simulated
 * delays. LoadConfig restores the saved values and the selection text, not the tree itself.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Mock
{
    public class MockConfig : CrmConfiguration
    {


        private readonly BaseControl[] _controls;
        private readonly TreeList _tree;
        private readonly OptionButton _cb;
        private readonly TextBox _selected;
        private readonly Button _populate;

        public DateTimeOffset LastUpdate { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public string SelectedTreePath { get; set; }

        public int? SelectedTreeVal { get; set; }

        public override BaseControl[] Controls => _controls.ToArray();

        public MockConfig(ICrmAddin addin) : base(addin)
        {
            _tree = new TreeList(false) { Label = "Test", Enabled = false };
            _tree.NodeExpanded += Tree_NodeExpanded;
            this._tree.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "SelectedNode")
                {
                    _selected.Value = _tree.SelectedNode == null
                        ? "Select a node"
                        : _selected.Value = $"Path: {_tree.SelectedNode.Path}; Value: {_tree.SelectedNode.Value}";
                }
            };

            _cb = new OptionButton
            {
                Label = "CheckBox",
                Type = OptionButton.OptionButtonType.CheckBox
            };

            _selected = new TextBox { Label = "Selected", IsLocked = true };

            _populate = new Button { Label = "Populate tree" };

            _populate.Clicked += (sender, e) => PopulateTree();

            _controls = new BaseControl[] { _tree, _selected, _populate, _cb };
        }

        static Random random = new Random();

        /// <summary>
        /// The click handler returns at once while a thread-pool task clears the tree, adds 2 to 9
        /// root nodes and only then enables the tree.
        /// </summary>
        private void PopulateTree()
        {
            Task.Run(() =>
            {
                _tree.ClearNodes();
                AddNodes(random.Next(2,10));
                _tree.Enabled = true;
            }).ConfigureAwait(true);
        }

        private async void Tree_NodeExpanded(object sender, TreeList.TreeNodeEventArgs e)
        {
            // A child at "<path>\." is the placeholder added with every node, and its presence
            // means the children are not loaded yet. Removing it before awaiting keeps a second
            // expansion from loading them again.
            if (_tree.Nodes.Any(n => n.Path == e.Node.Path + "\\."))
            {
                _tree.TryRemoveNode(e.Node.Path + "\\.");
                await AddFoldersOutlook(e.Node).ConfigureAwait(true);
            }
        }
        private async Task AddFoldersOutlook(TreeList.TreeNode parentNode = null)
        {
            
            var parentPath = parentNode?.Path;
           
                // Folder names are built on a thread-pool thread with a 250 ms delay per name to
                // mimic a slow lookup. ConfigureAwait(true) resumes on the captured context before
                // nodes are added.
                var folders = await Task.Run(async () =>
                {
                    var buffer = new System.Collections.Generic.List<string>();
                    for (var i = 0; i < random.Next(2,10); i++)
                    {
                        await Task.Delay(250);
                        buffer.Add(RandomString(5) + " at " + RandomString(3) +  " / Something bad");
                    }
                    return buffer.ToArray();
                }).ConfigureAwait(true);

                foreach (var folder in folders)
                {
                    // Child paths join with a backslash, so parent "AB12C" and folder "QWERT at
                    // X1Z / Something bad" give "AB12C\QWERT at X1Z / Something bad". Each child
                    // also gets its own placeholder, so it can expand further.
                    var path = string.IsNullOrEmpty(parentPath)
                        ? folder
                        : $"{parentPath}\\{folder}";

                    _tree.AddOrReplaceNode(path, Guid.NewGuid());
                    _tree.AddOrReplaceNode(path + "\\.");
                }
           
        }

        /// <summary>
        /// Each character is drawn uniformly from 26 uppercase letters and 10 digits using the
        /// shared static Random.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// parentPath is prepended without a separator; the default empty string places the nodes
        /// at the root.
        /// </summary>
        private void AddNodes(int n = 10, string parentPath = "")
        {
            for (var j = 0; j < n; j++)
            {
                var path = RandomString(5);
                _tree.AddOrReplaceNode(parentPath + path, Guid.NewGuid());
                _tree.AddOrReplaceNode(parentPath + path + "\\.");
            }
        }

        public override async Task SaveConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            // The path and value are read from the tree's current selection, not from the
            // SelectedTree properties. The value is saved only when the node's value is an int,
            // otherwise null.
            var json = JObject.FromObject(new
            {
                LastUpdate,
                Username,
                Password,
                SelectedTreePath = _tree.SelectedNode?.Path,
                SelectedTreeVal = _tree.SelectedNode?.Value as int?,
            }).ToString();
            await storage.SetString("config.json", json).ConfigureAwait(false);
        }

        public override async Task LoadConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            try
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var ret = JObject.Parse(json);
                // A missing key, bad JSON or a failed cast jumps to the catch, which resets the
                // text box. Properties assigned before the failure keep their new values.
                LastUpdate = (DateTimeOffset) ret["LastUpdate"];
                Username = (string) ret["Username"];
                Password = (string) ret["Password"];
                SelectedTreePath = (string) ret["SelectedTreePath"];
                SelectedTreeVal = (int?) ret["SelectedTreeVal"];
                _selected.Value = SelectedTreeVal != null
                    ? $"Path: {SelectedTreePath}; Value: {SelectedTreeVal}"
                    : "Select a node";
            }
            catch 
            {
                _selected.Value = "Select a node";
            }
        }
    }
}
