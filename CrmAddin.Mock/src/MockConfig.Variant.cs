/*
 * Builds a settings page around a tree filled with random placeholder data, and saves a few
 * settings as JSON. Clicking the button fills the top level of the tree. Every node gets a marker
 * child whose path ends in "\.", and expanding a node that still has its marker removes it and
 * loads random children in its place, so children are only created on first expansion. Selecting a
 * node updates the read-only text box, and LoadConfig restores that text from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Crm;
using IXRIRIX.Common.Crm.Schema;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Mock
{
	public class MockConfig : CrmConfiguration
	{
		private readonly BaseControl[] _controls;
		private readonly TreeList _tree;
		private readonly OptionButton _cb;
		private readonly TextBox _selected;
		private readonly Button _populate;
		/// <summary>
		/// Shared by all instances and used from background tasks.
		/// </summary>
		private static Random random = new Random();

		public DateTimeOffset LastUpdate { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string SelectedTreePath { get; set; }
		public int? SelectedTreeVal { get; set; }
		public override BaseControl[] Controls => _controls.ToArray();

		//--------------------------------------------------------------------------
		public MockConfig(ICrmAddin addin) : base(addin)
		{
			// The tree starts disabled, and PopulateTree enables it once the first nodes exist.
			_tree = new TreeList(false) { Label = "Test", Enabled = false };
			_tree.NodeExpanded += Tree_NodeExpanded;
			_tree.PropertyChanged += (sender, e) =>
			{
				// Copies the selected node's path and value into the locked text box, or shows a
				// prompt when the selection is cleared.
				if (e.PropertyName == "SelectedNode")
					_selected.Value = _tree.SelectedNode == null ? "Select a node" : _selected.Value = $"Path: {_tree.SelectedNode.Path}; Value: {_tree.SelectedNode.Value}";
			};
			_cb = new OptionButton {Label = "CheckBox", Type = OptionButton.OptionButtonType.CheckBox };
			_selected = new TextBox { Label = "Selected", IsLocked = true};
			_populate = new Button { Label = "Populate tree" };
			_populate.Clicked += (sender, e) => { PopulateTree(); };
			_controls = new BaseControl[] {_tree, _selected, _populate, _cb };
		}
		//--------------------------------------------------------------------------
		private void PopulateTree()
		{
			// The tree is cleared and filled on a thread-pool task that is not awaited, so the
			// click handler returns at once.
			Task.Run(() =>
			{
				_tree.ClearNodes();
				// Adds between two and nine top-level nodes, since the upper bound of Next is
				// exclusive.
				AddNodes(random.Next(2, 10));
				_tree.Enabled = true;
			}).ConfigureAwait(true);
		}
		//--------------------------------------------------------------------------
		private async void Tree_NodeExpanded(object sender, TreeList.TreeNodeEventArgs e)
		{
			// The marker child tells a node that has never been expanded apart from one whose
			// children are already loaded. Removing the marker first means a second expansion
			// loads nothing more.
			if (_tree.Nodes.Any(n => n.Path == e.Node.Path + "\\."))
			{
				_tree.TryRemoveNode(e.Node.Path + "\\.");
				await AddFoldersOutlook(e.Node).ConfigureAwait(true);
			}
		}
		//--------------------------------------------------------------------------
		private async Task AddFoldersOutlook(TreeList.TreeNode parentNode = null)
		{
			string parentPath = parentNode?.Path;
			var folders = await Task.Run(async () =>
			{
				var list = new List<string>();
				// The bound is drawn again on each pass, so the number of folders varies.
				for (int i = 0; i < random.Next(2, 10); i++)
				{
					// Each folder takes 250 ms, simulating a slow lookup.
					await Task.Delay(250);
					list.Add(RandomString(5) + " at " + RandomString(3) + " / Something bad");
				}
				return list.ToArray();
			}).ConfigureAwait(true);

			foreach (string folder in folders)
			{
				// Without a parent, folders are added at the top level. For example, parent "A"
				// and folder "X" give the path "A\X".
				string path = (string.IsNullOrEmpty(parentPath) ? "" : parentPath + "\\") + folder;
				_tree.AddOrReplaceNode(path, Guid.NewGuid(), false);
				// Each new folder gets its own marker child, so it can be expanded in turn.
				_tree.AddOrReplaceNode(path + "\\.", null, false);
			}
		}

		//--------------------------------------------------------------------------
		public static string RandomString(int length)
		{
			return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
				.Select(s => s[random.Next(s.Length)]).ToArray());
		}

		//--------------------------------------------------------------------------
		private void AddNodes(int n = 10, string parentPath = "")
		{
			for (int i = 0; i < n; i++)
			{
				string nn = RandomString(5);
				_tree.AddOrReplaceNode(parentPath + nn, Guid.NewGuid());
				_tree.AddOrReplaceNode(parentPath + nn + "\\.", null);
			}
		}
		//--------------------------------------------------------------------------
		public override async Task SaveConfig(IKeyValueStorage storage)
		{
			// Saves the tree's current selection, not the SelectedTreePath and SelectedTreeVal
			// properties. Value as int? stores null for any value that is not an int.
			string json = JObject.FromObject(new
			{
				LastUpdate,
				Username,
				Password,
				SelectedTreePath = _tree.SelectedNode?.Path,
				SelectedTreeVal = _tree.SelectedNode?.Value as int?
			}).ToString();
			await storage.SetString("config.json", json).ConfigureAwait(false);
		}
		//--------------------------------------------------------------------------
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			try
			{
				// Any failure, such as missing or unparsable JSON, lands in the catch and only
				// resets the text box.
				var jo = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
				LastUpdate = (DateTimeOffset) jo["LastUpdate"];
				Username = (string) jo["Username"];
				Password = (string) jo["Password"];
				SelectedTreePath = (string) jo["SelectedTreePath"];
				SelectedTreeVal = (int?) jo["SelectedTreeVal"];

				// Only the text box shows the restored values; the tree is not refilled or
				// reselected.
				_selected.Value = SelectedTreeVal == null
					? "Select a node"
					: $"Path: {SelectedTreePath}; Value: {SelectedTreeVal}";
			}
			catch
			{
				_selected.Value = "Select a node";
			}
		}
	}
}
