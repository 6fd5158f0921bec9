using System.Drawing;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.ViewModels;
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace IXRIRIX.Presentation.X.Views
{
	public partial class LoginView
	{
		private const int PortraitWidth = 360;
		private const int LandscapeWidth = 720;

		private readonly IViewPresenter _presenter;
		private readonly Scheduler _scheduler;

		// Starts one pixel tall and hidden; the page reports its height through OnFormResize.
		public LoginView(IViewPresenter presenter) : base(new NativeWindowConfiguration
		{
			ControlBox = true,
			Maximizable = false,
			Minimizable = true,
			Resizable = false,
			ShowInTaskbar = true,
			Title = " ",
			Size = new Size(PortraitWidth, 1).ScalingAware()
		})
		{
			_presenter = presenter;
			_scheduler = Scheduler.FromCurrentContext();
			LoadHtmlFromResource("Login.Login.html");
		}

		public string Server
		{
			get => this.GetFieldValueAs<string>("server");
			set => this.SetFieldValue("server", value);
		}

		public string Extension
		{
			get => this.GetFieldValueAs<string>("extension");
			set => this.SetFieldValue("extension", value);
		}

		public CountryViewModel[] Countries
		{
			set => this.SetFieldProperty("country", "options", value.ToEnumerableWithNullCheck().Select(s => new { value = s.TwoLetterCode, text = s.DisplayName }).ToArray());
		}

		public string SelectedCountryTwoLetterCode
		{
			get => this.GetFieldValueAs<string>("country");
			set => this.SetFieldValue("country", value);
		}

		public string SelectedDirectoryMode
		{
			get => this.GetFieldValueAs<string>("directory_mode");
			set
			{
				this.SetFieldProperty("directory_mode", "options", _modes.ToEnumerableWithNullCheck().Select(s => new { value = s.StringValue, text = s.TranslatedDescription }).ToArray());
				this.SetFieldValue("directory_mode", value);
			}
		}

		public string ResetPasswordUrl
		{
			set
			{
				this.SetFieldProperty("reset_password", "href", value);
				this.SetVisible("reset_password", !value.IsNullOrEmpty());
			}
		}

		public string ClientId
		{
			get => this.GetFieldValueAs<string>("client_id");
			set => this.SetFieldValue("client_id", value);
		}

		public string ClientSecret
		{
			get => this.GetFieldValueAs<string>("client_secret");
			set => this.SetFieldValue("client_secret", value);
		}

		public string AccountName
		{
			get => this.GetFieldValueAs<string>("account_name");
			set => this.SetFieldValue("account_name", value);
		}
	}
}
