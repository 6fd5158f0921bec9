using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // One call setting in the list: its description and the summary of its current value.
    public class CallSettingItemControl : UserControl
    {
        public static readonly Size SizeInTileControl = new Size(256, 48);

        private readonly Label _descriptionLabel = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.BottomLeft };
        private readonly Label _summaryLabel = new Label { Dock = DockStyle.Fill, ForeColor = Color.Gray };
        private ProfileSettingViewModel _viewModel;

        public CallSettingItemControl()
        {
            Padding = new Padding(5, 0, 0, 0);
            Controls.Add(_summaryLabel);
            Controls.Add(_descriptionLabel);
            foreach (Control c in Controls)
                c.MouseClick += (s, e) => OnMouseClick(e);
        }

        public event EventHandler LeftMouseButtonClick;

        public ProfileSettingViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                _descriptionLabel.Text = value?.TranslatedDescription;
                _summaryLabel.Text = value?.TranslatedSummary;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left)
                LeftMouseButtonClick?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
