using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // The title of a category of call settings.
    public class CallSettingItemGroupHeaderControl : UserControl
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(5, 0, 0, 0), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };

        public CallSettingItemGroupHeaderControl()
        {
            Controls.Add(_label);
        }

        public override string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }
    }
}
