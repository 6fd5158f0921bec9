using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A tree view that shows an object as a node and its items or public properties ("Name = value") as child nodes,
    // each tagged with its value; NodeCreated fires for every node it adds.
    public class ObjectTreeView : TreeView
    {
        private const int MaxDepth = 4;

        public event EventHandler<TreeViewEventArgs> NodeCreated;

        public TreeNode AddObjectNode(string text, object data, TreeNode parent)
        {
            return AddNode(parent?.Nodes ?? Nodes, text, data, 0);
        }

        private TreeNode AddNode(TreeNodeCollection nodes, string text, object data, int depth)
        {
            var node = nodes.Add(text);
            node.Tag = data;
            if (depth < MaxDepth && data != null && !IsLeaf(data.GetType()))
            {
                if (data is IDictionary dictionary)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        AddNode(node.Nodes, $"{entry.Key}", entry, depth + 1);
                    }
                }
                else if (data is IEnumerable items)
                {
                    var i = 0;
                    foreach (var item in items)
                    {
                        AddNode(node.Nodes, $"[{i++}] {item}", item, depth + 1);
                    }
                }
                else
                {
                    foreach (var p in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
                    {
                        object value;
                        try
                        {
                            value = p.GetValue(data);
                        }
                        catch (Exception ex)
                        {
                            value = ex.InnerException ?? ex;
                        }

                        AddNode(node.Nodes, $"{p.Name} = {value}", value, depth + 1);
                    }
                }
            }

            NodeCreated?.Invoke(this, new TreeViewEventArgs(node));
            return node;
        }

        private static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]) || t.Namespace?.StartsWith("System.Reflection", StringComparison.Ordinal) == true || typeof(Type).IsAssignableFrom(t);
    }
}
