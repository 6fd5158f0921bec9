using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MyWebWindow.Native;
using KeyEventArgs = MyWebWindow.Native.KeyEventArgs;
using MenuItem = MyWebWindow.Native.MenuItem;
using Platform = MyWebWindow.Native.Platform;

namespace MyWebWindow.Winforms
{
    // Windows host of a WebWindow: a Form whose client area is the browser control (the mirror of MacNativeWindow).
    public class WinformsNativeWindow : Form, INativeWebWindow
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTCLIENT = 1;
        private const int HTLEFT = 10, HTRIGHT = 11, HTTOP = 12, HTTOPLEFT = 13, HTTOPRIGHT = 14, HTBOTTOM = 15, HTBOTTOMLEFT = 16, HTBOTTOMRIGHT = 17;
        private const int GridSize = 4;

        private readonly SynchronizationContext _uiContext;
        private readonly bool _gridResizable;
        private ContextMenuStrip _contextMenu;
        private bool _closed;

        public event EventHandler Gone;
        public event EventHandler Appeared;
        public event EventHandler<KeyEventArgs> KeyEvent;

        public WinformsNativeWindow(NativeWindowConfiguration cfg)
        {
            _uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            Components = new Container();
            CloseOnEscape = cfg.CloseOnEscape;
            KeyPreview = true;
            FormBorderStyle = cfg.Frameless ? FormBorderStyle.None : cfg.Resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            ControlBox = cfg.ControlBox;
            MinimizeBox = cfg.Minimizable;
            MaximizeBox = cfg.Maximizable;
            ShowInTaskbar = cfg.ShowInTaskbar;
            ShowIcon = cfg.ShowIcon;
            TopMost = cfg.TopMost;
            Text = cfg.Title;
            if (cfg.Icon != null)
            {
                using (var bmp = new Bitmap(new MemoryStream(cfg.Icon.Buffer)))
                {
                    Icon = Icon.FromHandle(bmp.GetHicon());
                }
            }

            ClientSize = cfg.Size;
            if (cfg.MinSize.HasValue)
                ContentMinSize = cfg.MinSize.Value;
            if (cfg.MaxSize.HasValue)
                ContentMaxSize = cfg.MaxSize.Value;
            StartPosition = cfg.Location.HasValue ? FormStartPosition.Manual : FormStartPosition.CenterScreen;
            if (cfg.Location.HasValue)
                Location = cfg.Location.Value;

            // A frameless window that may be resized keeps a thin edge free of the browser to grab.
            _gridResizable = cfg.Frameless && cfg.Resizable;
            if (_gridResizable)
                Padding = new Padding(GridSize);

            Browser = Platform.Current.CreateBrowser();
            var view = (Control)Browser;
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
        }

        public IContainer Components { get; }

        public IBrowser Browser { get; }

        protected bool CloseOnEscape { get; set; }

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        public Size ContentSize
        {
            get => ClientSize;
            set => ClientSize = value;
        }

        public Size ContentMinSize
        {
            get => ToContent(MinimumSize);
            set => MinimumSize = ToOuter(value);
        }

        public Size ContentMaxSize
        {
            get => ToContent(MaximumSize);
            set => MaximumSize = ToOuter(value);
        }

        public bool IsMaximized => WindowState == FormWindowState.Maximized;

        public bool IsMinimized => WindowState == FormWindowState.Minimized;

        // Empty means no limit; a limit near int.MaxValue stays there instead of overflowing.
        private Size ToOuter(Size content)
        {
            if (content.IsEmpty)
                return content;
            return new Size((int)Math.Min(int.MaxValue, (long)content.Width + Width - ClientSize.Width),
                (int)Math.Min(int.MaxValue, (long)content.Height + Height - ClientSize.Height));
        }

        private Size ToContent(Size outer)
        {
            return outer.IsEmpty ? outer : new Size(outer.Width - (Width - ClientSize.Width), outer.Height - (Height - ClientSize.Height));
        }

        public void ExecuteOnUiThread(Action a)
        {
            // Posted through the UI thread's context, so it works before the window has a handle.
            _uiContext.Post(_ => a(), null);
        }

        public void Minimize()
        {
            WindowState = FormWindowState.Minimized;
        }

        public void Maximize()
        {
            WindowState = FormWindowState.Maximized;
        }

        public void ShowModal()
        {
            ShowDialog();
        }

        public void ShowContextMenu(Point p, MenuItem[] menuItems, Action<MenuItem> onClicked)
        {
            HideContextMenu();
            _contextMenu ??= new ContextMenuStrip(Components);
            _contextMenu.Items.Clear();
            _contextMenu.Items.AddRange(menuItems.Select(m => CreateMenuItem(m, onClicked)).ToArray());
            // p is a screen location.
            _contextMenu.Show(p);
        }

        private static ToolStripItem CreateMenuItem(MenuItem m, Action<MenuItem> onClicked)
        {
            var item = new ToolStripMenuItem(m.Text) { Checked = m.Checked };
            if (m.SubItems.Any())
                item.DropDownItems.AddRange(m.SubItems.Select(s => CreateMenuItem(s, onClicked)).ToArray());
            else
                item.Click += (sender, e) => onClicked(m);
            return item;
        }

        public void HideContextMenu()
        {
            _contextMenu?.Close();
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            var kea = new KeyEventArgs((int)e.KeyCode, KeyEventType.Down);
            KeyEvent?.Invoke(this, kea);
            // A handled key skips both close on Escape and the default handling.
            if (kea.Handled)
            {
                e.Handled = true;
                return;
            }

            if (CloseOnEscape && e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                Close();
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                Appeared?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            _closed = true;
            Gone?.Invoke(this, EventArgs.Empty);
        }

        // Whether the frameless window may be resized from its edges.
        protected virtual bool OnGridResizeBegin()
        {
            return true;
        }

        // Whether the bottom-right corner of the frameless window works as a resize grip.
        protected virtual bool OnResizeGripActivated()
        {
            return true;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg != WM_NCHITTEST || !_gridResizable || m.Result.ToInt64() != HTCLIENT)
                return;

            var lp = m.LParam.ToInt64();
            var p = PointToClient(new Point((short)(lp & 0xFFFF), (short)((lp >> 16) & 0xFFFF)));
            var left = p.X < GridSize;
            var right = p.X >= ClientSize.Width - GridSize;
            var top = p.Y < GridSize;
            var bottom = p.Y >= ClientSize.Height - GridSize;
            if (bottom && right)
            {
                if (OnResizeGripActivated())
                    m.Result = (IntPtr)HTBOTTOMRIGHT;
                return;
            }

            if (!(left || right || top || bottom) || !OnGridResizeBegin())
                return;

            var hit = top ? (left ? HTTOPLEFT : right ? HTTOPRIGHT : HTTOP)
                : bottom ? (left ? HTBOTTOMLEFT : HTBOTTOM)
                : left ? HTLEFT : HTRIGHT;
            m.Result = (IntPtr)hit;
        }

        protected override void Dispose(bool disposing)
        {
            // A window closed before it was ever shown has no handle: Form.Close only disposes it, with no FormClosed.
            if (disposing && !_closed && !IsDisposed)
                Gone?.Invoke(this, EventArgs.Empty);
            if (disposing)
                Components.Dispose();
            base.Dispose(disposing);
        }
    }
}
