using System;
using System.ComponentModel;
using System.Windows.Forms;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // The main window's notification-area icon: shows the presenter's icon and tooltip and reports clicks and mouse moves.
    public class NotifyIconOrFormFragment : Component, ITrayIconFragment, ITrayIconImageProfileProvider
    {
        // NotifyIcon.Text takes at most 63 characters.
        private const int MaxTextLength = 63;

        private readonly NotifyIcon _notifyIcon;

        public NotifyIconOrFormFragment(IContainer container)
        {
            container?.Add(this);
            _notifyIcon = new NotifyIcon(container);
            _notifyIcon.MouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                    IconClicked?.Invoke(this, System.EventArgs.Empty);
            };
            _notifyIcon.MouseMove += (s, e) => IconMouseMove?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler IconClicked;

        public event EventHandler IconMouseMove;

        public RawImage TrayIcon
        {
            set
            {
                var old = _notifyIcon.Icon;
                _notifyIcon.Icon = value?.ToIcon();
                old?.Dispose();
            }
        }

        public string TrayText
        {
            set => _notifyIcon.Text = value != null && value.Length > MaxTextLength ? value.Substring(0, MaxTextLength) : value;
        }

        public ITrayIconImageProfileProvider TrayIconImageProfileProvider => this;

        public TrayIconImageProfile TrayIconImageProfile { get; } = new TrayIconImageProfile { Size = new UcSizeF(16, 16) };

        public void ShowTrayIcon()
        {
            _notifyIcon.Visible = true;
        }

        public void HideTrayIcon()
        {
            _notifyIcon.Visible = false;
        }

        public void Attached()
        {
        }

        public void Detached()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _notifyIcon.Dispose();
            base.Dispose(disposing);
        }
    }
}
