using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Windows.Utils;

namespace IXRIRIX.Common.Windows.Forms
{
    // Update prompt: Download (with progress, cancellable), then Install; Later or closing gives DialogResult.Cancel.
    public class UpdateForm : Form
    {
        private readonly ProgressBar _progressBar;
        private readonly Button _actionButton;
        private readonly Button _laterButton;
        private bool _downloading;
        private bool _downloaded;
        private bool _forceClose;

        public UpdateForm(VersionResult version)
        {
            Text = "Update available".Translate();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(440, 200);

            var header = new Label
            {
                Text = version.HeaderPhrase?.Translate(),
                Font = new Font(Font, FontStyle.Bold),
                Bounds = new Rectangle(12, 12, 416, 20)
            };
            var newVersion = new Label { Text = "Version".Translate() + " " + version.NewVersion, Bounds = new Rectangle(12, 36, 416, 20) };
            var prompt = new Label { Text = version.PromptPhrase?.Translate(), Bounds = new Rectangle(12, 60, 416, 60) };
            _progressBar = new ProgressBar { Bounds = new Rectangle(12, 126, 416, 20), Minimum = 0, Maximum = 100, Visible = false };
            _actionButton = new Button { Bounds = new Rectangle(242, 160, 90, 28) };
            _laterButton = new Button { Text = "Later".Translate(), Bounds = new Rectangle(338, 160, 90, 28), DialogResult = System.Windows.Forms.DialogResult.Cancel };
            _actionButton.Click += OnActionClick;

            Controls.AddRange(new Control[] { header, newVersion, prompt, _progressBar, _actionButton, _laterButton });
            AcceptButton = _actionButton;
            CancelButton = _laterButton;
            UpdateButtons();
        }

        public event EventHandler Download;
        public event EventHandler CancelDownload;
        public event EventHandler Install;

        public int DownloadProgress
        {
            get => _progressBar.Value;
            set => _progressBar.Value = Math.Max(0, Math.Min(100, value));
        }

        public void DownloadFinished(Exception ex = null)
        {
            _downloading = false;
            _downloaded = ex == null;
            if (ex != null)
            {
                MessageBoxUtils.ShowException(ex, "Error", this);
            }

            UpdateButtons();
        }

        // Closes even while a download runs.
        public void ForceClose()
        {
            _forceClose = true;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing during a download cancels the download instead.
            if (_downloading && !_forceClose)
            {
                e.Cancel = true;
                CancelDownload?.Invoke(this, System.EventArgs.Empty);
            }

            base.OnFormClosing(e);
        }

        private void OnActionClick(object sender, System.EventArgs e)
        {
            if (_downloading)
            {
                CancelDownload?.Invoke(this, System.EventArgs.Empty);
                return;
            }

            if (_downloaded)
            {
                Install?.Invoke(this, System.EventArgs.Empty);
                return;
            }

            _downloading = true;
            DownloadProgress = 0;
            UpdateButtons();
            Download?.Invoke(this, System.EventArgs.Empty);
        }

        private void UpdateButtons()
        {
            _actionButton.Text = (_downloading ? "Cancel" : _downloaded ? "Install" : "Download").Translate();
            _progressBar.Visible = _downloading || _downloaded;
            _laterButton.Enabled = !_downloading;
        }
    }
}
