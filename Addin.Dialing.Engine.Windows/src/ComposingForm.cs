using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Extensions;

namespace Addin.Dialing.Engine.Windows
{
    // Offers a number found on the clipboard: the user calls it or closes the window.
    public class ComposingForm : Form
    {
        private readonly Label _numberLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

        public ComposingForm()
        {
            var call = new Button { Text = "Call".Translate(), Dock = DockStyle.Right };
            call.Click += (s, e) => MakeCallClicked?.Invoke(this, EventArgs.Empty);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 40);
            Controls.Add(_numberLabel);
            Controls.Add(call);
        }

        public event EventHandler MakeCallClicked;

        public string NumberToDial
        {
            get => _numberLabel.Text;
            set => _numberLabel.Text = value;
        }
    }
}
