using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Views
{
    // The sign-in form: server, user and password; the login presenter does the rest.
    public class LoginView : FormView, ILoginFragment
    {
        private readonly TextBox _server = new TextBox { Name = "server", Dock = DockStyle.Top };
        private readonly TextBox _user = new TextBox { Name = "user", Dock = DockStyle.Top };
        private readonly TextBox _password = new TextBox { Name = "password", Dock = DockStyle.Top, UseSystemPasswordChar = true };
        private readonly Button _login = new Button { Name = "login", Text = "Login", Dock = DockStyle.Top };
        private readonly Label _status = new Label { Name = "status", Dock = DockStyle.Top, AutoSize = true };

        public LoginView(IViewPresenter presenter)
        {
            Text = "Login";
            ClientSize = new Size(320, 180);
            Padding = new Padding(8);
            Controls.AddRange(new Control[] { _status, _login, _password, _user, _server });
            _login.Click += (s, e) => Login();
            presenter.View = this;
        }

        public event EventHandler<LoginAsyncEventArgs> PerformLogin;

        // Raises the login; the button stays disabled while it runs and the error, if any, is shown below it.
        public void Login()
        {
            _login.Enabled = false;
            _status.Text = "";
            PerformLogin?.Invoke(this, new LoginAsyncEventArgs
            {
                Completed = ex => BeginInvoke((Action)(() =>
                {
                    _login.Enabled = true;
                    // Refused credentials carry no message of their own: their failure is shown as TalraDex does.
                    _status.Text = ex is AuthoritiveFailureException ae ? new TranslatedString("Could not login: <1>", ae.Failure) : ex?.Message ?? "";
                }))
            });
        }

        public string Status => _status.Text;

        public string Server { get => _server.Text; set => _server.Text = value; }

        public string Username { get => _user.Text; set => _user.Text = value; }

        public string Password { get => _password.Text; set => _password.Text = value; }

        public bool AutoLogin { get; set; }

        public string SelectedConnectionMethod { get; set; }

        public bool UseProxy { get; set; }

        public bool IgnoreInvalidCertificates { get; set; }

        public string Extension { get; set; }

        public CountryViewModel[] Countries { set { } }

        public string SelectedCountryTwoLetterCode { get; set; }

        public string ProductCode { set { } }

        public bool CanChangeProductCode { set { } }

        public bool CanChangeServer { set => _server.Enabled = value; }

        public EnumViewModel[] ConnectionMethods { set { } }

        public EnumViewModel[] DirectoryModes { set { } }

        public string SelectedDirectoryMode { get; set; }

        public LoginAdvancedOptions AdvancedOptions { set { } }

        public string ResetPasswordUrl { set { } }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string AccountName { get; set; }

        public void Attached()
        {
        }

        public void Detached()
        {
        }
    }
}
