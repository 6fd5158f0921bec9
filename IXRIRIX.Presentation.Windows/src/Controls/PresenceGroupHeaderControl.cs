using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // A group title with an open/closed icon; clicking the icon raises IconClicked.
    public class PresenceGroupHeaderControl : UserControl
    {
        private readonly Label _iconLabel = new Label { Dock = DockStyle.Left, Width = 24, TextAlign = ContentAlignment.MiddleCenter, Cursor = Cursors.Hand };
        private readonly Label _textLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private bool _isOpen = true;

        public PresenceGroupHeaderControl()
        {
            Controls.Add(_textLabel);
            Controls.Add(_iconLabel);
            _iconLabel.Click += (s, e) => IconClicked?.Invoke(this, System.EventArgs.Empty);
            UpdateIcon();
        }

        public event EventHandler IconClicked;

        public override string Text
        {
            get => _textLabel.Text;
            set => _textLabel.Text = value;
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                UpdateIcon();
            }
        }

        private void UpdateIcon() => _iconLabel.Text = _isOpen ? "\u25BC" : "\u25B6";
    }
}
