using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // A row that shows its RollOverPanel (the action buttons) and the hover colour while the mouse is over it.
    public class RollingPanelUserControl : UserControl
    {
        private Control _rollOverPanel;
        private Color _normalColor;
        private bool _over;

        public Color HoverColor { get; set; } = Color.FromArgb(229, 241, 251);

        public Control RollOverPanel
        {
            get => _rollOverPanel;
            set
            {
                _rollOverPanel = value;
                if (value != null)
                    value.Visible = _over;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            Track(e.Control);
        }

        private void Track(Control c)
        {
            c.MouseEnter += (s, e) => UpdateOver();
            c.MouseLeave += (s, e) => UpdateOver();
            c.ControlAdded += (s, e) => Track(e.Control);
            foreach (Control child in c.Controls)
                Track(child);
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateOver();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateOver();
        }

        // Leaving a child for this control or another child keeps the row "over".
        private void UpdateOver()
        {
            var over = ClientRectangle.Contains(PointToClient(MousePosition));
            if (over == _over)
                return;
            _over = over;
            if (over)
            {
                _normalColor = BackColor;
                BackColor = HoverColor;
            }
            else
            {
                BackColor = _normalColor;
            }

            if (_rollOverPanel != null)
                _rollOverPanel.Visible = over;
        }
    }
}
