using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Windows.Views
{
    // The access code (or environment) entry; discovery of the code leads on to the login.
    public class AccessCodeFormView : FormView, IDiscoveryFragment2, ICommonActionsFragment
    {
        private readonly TextBox _code = new TextBox { Name = "access_code", Dock = DockStyle.Top };
        private readonly ComboBox _environment = new ComboBox { Name = "environment", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Value", ValueMember = "Key", Visible = false };
        private readonly Button _ok = new Button { Name = "ok", Text = "OK", Dock = DockStyle.Top };
        private readonly Label _status = new Label { Name = "status", Dock = DockStyle.Top, AutoSize = true };
        private bool _isEnvMode;

        public AccessCodeFormView(IViewPresenter presenter)
        {
            Text = "Access Code";
            ClientSize = new Size(300, 110);
            Padding = new Padding(8);
            Controls.AddRange(new Control[] { _status, _ok, _environment, _code, new Label { Text = "Access code", Dock = DockStyle.Top } });
            _ok.Click += (s, e) => Discover();
            presenter.View = this;
        }

        public event EventHandler<DiscoveryEventArgs> PerformDiscovery;

        public event EventHandler<FragmentActionEventArgs> Action;

        public string ProductCode { get => _isEnvMode ? _environment.SelectedValue as string : _code.Text; set => _code.Text = value; }

        public string Status => _status.Text;

        public void SetupMode(bool isEnvironmentMode, string productCode, KeyValuePair<string, string>[] dataSource)
        {
            _isEnvMode = isEnvironmentMode;
            _code.Visible = !isEnvironmentMode;
            _environment.Visible = isEnvironmentMode;
            _environment.DataSource = dataSource;
            _code.Text = productCode;
            if (isEnvironmentMode && productCode != null)
                _environment.SelectedValue = productCode;
        }

        // Runs discovery of the entered code; when ready, the login opens, else the error stays shown here.
        public void Discover()
        {
            _ok.Enabled = false;
            _status.Text = "";
            PerformDiscovery?.Invoke(this, new DiscoveryEventArgs(ProductCode)
            {
                Completed = (res, ex) =>
                {
                    _ok.Enabled = true;
                    _status.Text = ex?.Message ?? "";
                    if (ex == null && res == DiscoveryEventArgs.DiscoveryResult.ReadyToLogin)
                        Action?.Invoke(this, FragmentActionEventArgs.Navigate("ViewRole.Login"));
                }
            });
        }

        public void Attached()
        {
        }

        public void Detached()
        {
        }
    }
}
