using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A tree of nodes addressed by backslash-separated paths. With check boxes every node can be
    /// selected; without, one node at a time is the SelectedNode.
    /// </summary>
    public class TreeList : BaseControl
    {
        public class TreeNode
        {
            internal TreeNode(string path, object value, bool selected)
            {
                Path = path;
                Value = value;
                Selected = selected;
            }

            public string Path { get; }
            public string Label => Path.Split('\\').Last();
            public object Value { get; }
            public bool Selected { get; internal set; }

            public override string ToString() => Path;
        }

        public class TreeNodeEventArgs : System.EventArgs
        {
            public TreeNodeEventArgs(TreeNode node)
            {
                Node = node;
            }

            public TreeNode Node { get; }
        }

        private readonly List<TreeNode> _nodes = new List<TreeNode>();
        private TreeNode _selectedNode;

        public TreeList(bool withCheckBoxes)
        {
            WithCheckBoxes = withCheckBoxes;
        }

        public bool WithCheckBoxes { get; }

        public TreeNode[] Nodes
        {
            get { lock (_nodes) return _nodes.ToArray(); }
        }

        public TreeNode SelectedNode
        {
            get => _selectedNode;
            private set => SetField(ref _selectedNode, value);
        }

        public event EventHandler<TreeNodeEventArgs> NodeExpanded;
        public event EventHandler<TreeNodeEventArgs> NodeAdded;
        public event EventHandler<TreeNodeEventArgs> NodeRemoved;
        public event EventHandler NodesCleared;

        public TreeNode AddOrReplaceNode(string path, object value = null, bool selected = false)
        {
            var node = new TreeNode(path, value, selected);
            lock (_nodes)
            {
                var i = _nodes.FindIndex(n => n.Path == path);
                if (i >= 0)
                    _nodes[i] = node;
                else
                    _nodes.Add(node);
            }
            NodeAdded?.Invoke(this, new TreeNodeEventArgs(node));
            return node;
        }

        public bool TryRemoveNode(string path)
        {
            TreeNode node;
            lock (_nodes)
            {
                node = _nodes.FirstOrDefault(n => n.Path == path);
                if (node == null)
                    return false;
                _nodes.Remove(node);
            }
            if (SelectedNode == node)
                SelectedNode = null;
            NodeRemoved?.Invoke(this, new TreeNodeEventArgs(node));
            return true;
        }

        public void ClearNodes()
        {
            lock (_nodes)
                _nodes.Clear();
            SelectedNode = null;
            NodesCleared?.Invoke(this, System.EventArgs.Empty);
        }

        public void SelectNode(string path, bool selected)
        {
            var node = Nodes.FirstOrDefault(n => n.Path == path);
            if (node == null)
                return;
            node.Selected = selected;
            if (!WithCheckBoxes)
                SelectedNode = selected ? node : SelectedNode == node ? null : SelectedNode;
        }

        public void OnNodeExpanded(TreeNode node) => NodeExpanded?.Invoke(this, new TreeNodeEventArgs(node));
    }
}
