using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A scrolling list of groups of equal-sized tiles in virtual mode: the owner describes the groups
    // (VirtualModeInfo), names the control type of a tile (VirtualModeCreateControl) and fills it
    // (VirtualModeUpdateControl). Only the tiles on screen get controls, which are reused by type.
    public class TileControl : UserControl
    {
        public class GroupInfo
        {
            public object Tag { get; set; }

            public int ControlCount { get; set; }

            public Size Size { get; set; }

            public int GroupHeaderHeight { get; set; }
        }

        public class VirtualModeInfoEventArgs : System.EventArgs
        {
            public GroupInfo[] Groups { get; set; }
        }

        public class VirtualModeControlEventArgs : System.EventArgs
        {
            public bool IsGroupHeader { get; set; }

            public object GroupTag { get; set; }

            // Position of the tile inside its group; -1 for a group header.
            public int Index { get; set; }

            public Type ControlType { get; set; }

            public Control Control { get; set; }
        }

        private class Slot
        {
            public int Group;
            public int Index;
            public object GroupTag;
            public Rectangle Bounds;
        }

        private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private readonly Dictionary<Type, List<Control>> _controls = new Dictionary<Type, List<Control>>();
        private List<Slot> _slots = new List<Slot>();
        private (int, int)[] _visibleItems = new (int, int)[0];
        private bool _reorganizePending;
        private bool _scrolling;

        public TileControl()
        {
            Controls.Add(_scrollBar);
            _scrollBar.ValueChanged += (s, e) => ShowVisible();
        }

        public int ColumnCount { get; set; } = 1;

        public Padding ControlPadding { get; set; }

        // Tiles share the whole width between the columns instead of keeping the group's tile width.
        public bool FullWidth { get; set; }

        public int GroupDistance { get; set; }

        public bool GroupHeaderVisible { get; set; }

        // Lets tiles keep their width when it is wider than the control.
        public bool OverflowControls { get; set; }

        // (group, index) of every tile on screen.
        public IEnumerable<(int, int)> VisibleItems => _visibleItems;

        public event EventHandler<VirtualModeInfoEventArgs> VirtualModeInfo;

        public event EventHandler<VirtualModeControlEventArgs> VirtualModeCreateControl;

        public event EventHandler<VirtualModeControlEventArgs> VirtualModeUpdateControl;

        public event EventHandler<VirtualModeControlEventArgs> VirtualModeControlCreated;

        public event EventHandler VisibleItemsChanged;

        // Asks the owner for the groups again and lays the tiles out, now or once on the next message loop turn.
        public void ReorganizeControls(bool immediate)
        {
            if (immediate || !IsHandleCreated)
            {
                _reorganizePending = false;
                Reorganize();
                return;
            }

            if (_reorganizePending)
                return;
            _reorganizePending = true;
            BeginInvoke(new Action(() =>
            {
                if (_reorganizePending && !IsDisposed)
                {
                    _reorganizePending = false;
                    Reorganize();
                }
            }));
        }

        private int ContentWidth => ClientSize.Width - (_scrolling ? _scrollBar.Width : 0);

        private void Reorganize()
        {
            var args = new VirtualModeInfoEventArgs();
            VirtualModeInfo?.Invoke(this, args);
            var groups = args.Groups ?? new GroupInfo[0];

            var slots = new List<Slot>();
            var columns = Math.Max(1, ColumnCount);
            var pad = ControlPadding;
            var y = 0;
            for (var g = 0; g < groups.Length; g++)
            {
                var group = groups[g];
                if (GroupHeaderVisible)
                {
                    slots.Add(new Slot { Group = g, Index = -1, GroupTag = group.Tag, Bounds = new Rectangle(0, y, ContentWidth, group.GroupHeaderHeight) });
                    y += group.GroupHeaderHeight;
                }

                var width = FullWidth ? ContentWidth / columns - pad.Horizontal : group.Size.Width;
                if (!OverflowControls)
                    width = Math.Min(width, ContentWidth - pad.Horizontal);
                var height = group.Size.Height;
                for (var i = 0; i < group.ControlCount; i++)
                {
                    var x = (i % columns) * (width + pad.Horizontal) + pad.Left;
                    var top = y + (i / columns) * (height + pad.Vertical) + pad.Top;
                    slots.Add(new Slot { Group = g, Index = i, GroupTag = group.Tag, Bounds = new Rectangle(x, top, Math.Max(0, width), height) });
                }

                y += (group.ControlCount + columns - 1) / columns * (height + pad.Vertical) + GroupDistance;
            }

            _slots = slots;

            // The scrollbar appears only when the content is taller than the control.
            var needsScroll = y > ClientSize.Height;
            _scrollBar.Maximum = Math.Max(0, y);
            _scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
            _scrollBar.SmallChange = 20;
            _scrollBar.Value = needsScroll ? Math.Min(_scrollBar.Value, Math.Max(0, y - ClientSize.Height)) : 0;
            if (_scrolling != needsScroll)
            {
                // Visible reads false while the control is hidden, so the state is kept apart.
                _scrolling = _scrollBar.Visible = needsScroll;
                Reorganize();
                return;
            }

            ShowVisible();
        }

        private void ShowVisible()
        {
            var offset = _scrolling ? _scrollBar.Value : 0;
            var view = new Rectangle(0, offset, ContentWidth, ClientSize.Height);
            var free = _controls.ToDictionary(k => k.Key, v => new Queue<Control>(v.Value));
            var visible = new List<(int, int)>();

            SuspendLayout();
            foreach (var slot in _slots.Where(s => s.Bounds.IntersectsWith(view)))
            {
                var args = new VirtualModeControlEventArgs { IsGroupHeader = slot.Index < 0, GroupTag = slot.GroupTag, Index = slot.Index };
                VirtualModeCreateControl?.Invoke(this, args);
                if (args.ControlType == null)
                    continue;

                if (!free.TryGetValue(args.ControlType, out var queue) || queue.Count == 0)
                {
                    var created = (Control)Activator.CreateInstance(args.ControlType);
                    if (!_controls.TryGetValue(args.ControlType, out var list))
                        _controls[args.ControlType] = list = new List<Control>();
                    list.Add(created);
                    Controls.Add(created);
                    VirtualModeControlCreated?.Invoke(this, new VirtualModeControlEventArgs { IsGroupHeader = args.IsGroupHeader, GroupTag = slot.GroupTag, Index = slot.Index, ControlType = args.ControlType, Control = created });
                    queue = new Queue<Control>(new[] { created });
                    free[args.ControlType] = queue;
                }

                var control = queue.Dequeue();
                var bounds = slot.Bounds;
                bounds.Offset(0, -offset);
                control.Bounds = bounds;
                args.Control = control;
                VirtualModeUpdateControl?.Invoke(this, args);
                control.Visible = true;

                if (slot.Index >= 0)
                    visible.Add((slot.Group, slot.Index));
            }

            // Controls not needed now stay for reuse, hidden.
            foreach (var c in free.Values.SelectMany(q => q))
                c.Visible = false;
            ResumeLayout(false);

            if (!visible.SequenceEqual(_visibleItems))
            {
                _visibleItems = visible.ToArray();
                VisibleItemsChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!_scrolling)
                return;
            var max = Math.Max(0, _scrollBar.Maximum - _scrollBar.LargeChange + 1);
            _scrollBar.Value = Math.Max(0, Math.Min(max, _scrollBar.Value - e.Delta / 120 * _scrollBar.SmallChange * 3));
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            Reorganize();
        }
    }
}
