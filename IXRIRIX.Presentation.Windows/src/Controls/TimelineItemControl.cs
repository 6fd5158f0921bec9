using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Utils;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // One related CRM record: icon, title, time and description, with the record's actions.
    public class TimelineItemControl : UserControl
    {
        private readonly PictureBox _iconPictureBox = new PictureBox { Dock = DockStyle.Left, Width = 28, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label _titleLabel = new Label { Dock = DockStyle.Top, AutoEllipsis = true };
        private readonly Label _descriptionLabel = new Label { Dock = DockStyle.Top, AutoEllipsis = true, ForeColor = Color.Gray };
        private readonly FlowLayoutPanel _actionsPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false };
        private readonly ToolTip _toolTip = new ToolTip();
        private CrmRelatedDataRecordViewModel _viewModel;

        public TimelineItemControl()
        {
            var center = new Panel { Dock = DockStyle.Fill };
            center.Controls.Add(_descriptionLabel);
            center.Controls.Add(_titleLabel);
            Controls.Add(center);
            Controls.Add(_actionsPanel);
            Controls.Add(_iconPictureBox);
        }

        public event EventHandler<CrmAddinActionViewModelEventArgs> ActionClicked;

        public bool ShowDateTime { get; set; } = true;

        public CrmRelatedDataRecordViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                _titleLabel.Text = ShowDateTime && value != null ? $"{value.TimeFormatted} {value.Title}" : value?.Title;
                _descriptionLabel.Text = value?.Description;
                _iconPictureBox.Image = value?.Icon?.ToImage();
                PopulationUtils.PopulateVPanelWithCrmActionsCombinedButton(_actionsPanel,
                    value?.Actions.Where(w => w.IsVisible).OrderBy(o => o.Ordinal).ToArray() ?? new CrmAddinActionViewModel[0], BackColor, null, null,
                    vm => ActionClicked?.Invoke(this, new CrmAddinActionViewModelEventArgs(vm)), _toolTip);
            }
        }

        // Two text lines in the current font, with some padding.
        public void AdjustHeight()
        {
            _titleLabel.Height = _descriptionLabel.Height = Font.Height + 4;
            Height = 2 * (Font.Height + 4) + 8;
        }
    }
}
