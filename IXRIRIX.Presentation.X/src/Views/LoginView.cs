/*
 * Drives a borderless login window whose form lives in an HTML page, reading and writing its
 * fields by name through the web-window helpers. Once the page loads, branding and translation are
 * applied and the presenter is given this view. If the page's auto-login field is set or the app
 * runs in partner mode, a login is raised at once. Each login goes out through the PerformLogin
 * event with Starting and Completed callbacks. Completed either navigates to the main view or,
 * after an error dialog, quits in partner mode or shows the form.
 */
using MyWebWindow;
using MyWebWindow.Extensions;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Configuration;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Infrastructure;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.X.Extensions;
using static IXRIRIX.Common.Presentation.ViewPresenter;

namespace IXRIRIX.Presentation.X.Views
{
	[ViewBehaviour(ViewCreationMethod.SingleOfAType, ShowOnNavigate = false)]
	public partial class LoginView : BaseTranslatableView, ILoginFragment, ICommonActionsFragment
	{
		private EnumViewModel[] _modes;

		public override bool IsRoot => true;

		protected override void OnFormResize(EventData e)
		{
			// Width is fixed by the branding's portrait flag, and height comes from the "height"
			// value the page reports. Both are then scaled for display DPI.
			NativeWebWindow.ContentSize = new Size(Branding.Login.WindowPortraitBoolean.Value ? PortraitWidth : LandscapeWidth, e.Payload.Value<int>("height")).ScalingAware();

			// When the form is meant to stay hidden (auto-login or partner mode), it is only
			// revealed later by the failure path in RaisePerformLogin.
			if (!DoNotShowTheForm)
			{
				// The show is deferred by 0.2 seconds and happens only if ApplyCenterLocationOnce
				// returns true.
				_scheduler.ScheduleAction(TimeSpan.FromSeconds(0.2), () =>
				{
					if (ApplyCenterLocationOnce())
					{
						Show();
					}
				});
			}
		}

		/// <summary>
		/// Arguments are filled from the named branding keys. The logo is taken at low resolution
		/// and may be null, which sends a null logoUrl to the page.
		/// </summary>
		[BrandableMethod]
		private void OnBranding(
			[Brandable("LoginWindowHeaderBackColor")] UcColor bgColor,
			[Brandable("LoginWindowHeaderBottomColor")] UcColor borderColor,
			[Brandable("LoginWindowLogoImage", Modifier=BrandingModifiers.LowRes)] RawImage logo
		)
		{
			this.SendFromCSharp("load_branding", new
			{
				logoUrl = logo?.ToDataUri(),
				headerBgColor = bgColor.ToHex(),
				headerBorderColor = borderColor.ToHex(),
				version = UcEnvironment.Version.ToString()
			});
		}

		public override void Dispose()
		{
			base.Dispose();
			// Disposed after the base view, and null-tolerant.
			_scheduler?.Dispose();
		}

		protected override object GetTranslationParameter(string name)
		{
			// Supplies the app name for the "productname" placeholder in translated text; every
			// other name goes to the base lookup.
			if(name == "productname")
			{
				return UcEnvironment.AppName;
			}

			return base.GetTranslationParameter(name);
		}

		/// <summary>
		/// AutoLogin reads the page's auto_login field, so this is only meaningful once the page
		/// content exists.
		/// </summary>
		private bool DoNotShowTheForm => AutoLogin || UcEnvironment.IsPartnerMode;

		protected override void OnLoaded(JavaScriptEventEventArgs e)
		{
			base.OnLoaded(e);

			this.ApplyBranding();

			SetDraggable(":not(input)");

			Translate();

			// The presenter gets the view only after branding and translation, so its first writes
			// go to a prepared page.
			_presenter.View = this;

			// This raises the login with isAuto true because it is triggered by auto sign-in
			// or partner mode.
			if (DoNotShowTheForm)
			{
				RaisePerformLogin(isAuto: true);
			}
		}

		[Callback("reset_access_code")]
		protected async void OnResetClicked()
		{
			var result = await Platform.Current.ShowQuestionDialog($"Are you sure?".Translate(), "Reset access code".Translate(), DialogStyle.YesNo);

			// Only an explicit No aborts; any other dialog result continues to the product-code
			// view.
			if(result == DialogResult.No)
			{
				return;
			}

			// The ChangeProductCode flag in the navigation state tells the product-code view it
			// was reached from here.
			Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.ProductCode", StateObject.New().Add("ChangeProductCode", true)));
		}

		[Callback("cancel")]
		protected void OnCancelClicked()
		{
			Action.Raise(this, FragmentActionEventArgs.Quit());
		}

		[Callback("login")]
		protected void OnLoginClicked()
		{
			RaisePerformLogin(false);
		}

		private Task ShowException(Exception e)
		{
			string caption = "Login";

			// An AuthoritiveFailureException gets a translated message with its Failure text
			// substituted into the placeholder. Anything else uses the generic exception dialog.
			if (e is AuthoritiveFailureException ae)
			{
				var message = new TranslatedString("Could not login: <1>", ae.Failure);
				return Platform.Current.ShowError((TranslatedString)caption, message);
			}
			else
				return Platform.Current.ShowException(e, caption);
		}

		private void RaisePerformLogin(bool isAuto)
		{
			PerformLogin.Raise(this, new LoginAsyncEventArgs
			{
				Starting = () => //pre
				{
					// Puts the page into its loading state before the login runs; Completed clears
					// it again only on failure.
					this.SendFromCSharp("set_loading", "true");

					// The crash flag is set before login and dropped first thing in Completed,
					// whatever the outcome.
					Platform.Current.SetCrashFlag();

					// Returning true lets the login proceed.
					return Task.FromResult(true);
				},
				IsAuto = isAuto,
				Completed = async (exception) => //post
				{
					Platform.Current.DropCrashFlag();

					if (exception == null)
					{
						Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Main"));
					}
					else
					{
						//Reveal the form since it was hidden by auto login.
						this.SendFromCSharp("set_loading");

						// The error dialog is awaited so that quitting or re-showing happens only
						// after the user dismisses it.
						await ShowException(exception);

						if (UcEnvironment.IsPartnerMode)
						{
							Action.Raise(this, FragmentActionEventArgs.Quit());
						}
						else
						{
							Show();
						}
					}
				}
			});
		}

		public string ProductCode
		{
			// Each property below maps one-to-one to a page field id.
			get => this.GetFieldValueAs<string>("access_code");
			set => this.SetFieldValue("access_code", value);
		}

		public bool AutoLogin
		{
			get => this.GetFieldValueAs<bool>("auto_login");
			set => this.SetFieldValue("auto_login", value);
		}

		public string Username
		{
			get => this.GetFieldValueAs<string>("user");
			set => this.SetFieldValue("user", value);
		}

		public string Password
		{
			get => this.GetFieldValueAs<string>("password");
			set => this.SetFieldValue("password", value);
		}

		public bool UseProxy
		{
			get => this.GetFieldValueAs<bool>("use_proxy");
			set => this.SetFieldValue("use_proxy", value);
		}

		public bool IgnoreInvalidCertificates
		{
			get => this.GetFieldValueAs<bool>("ignore_ssl");
			set => this.SetFieldValue("ignore_ssl", value);
		}

		public event EventHandler<LoginAsyncEventArgs> PerformLogin;
		public event EventHandler<FragmentActionEventArgs> Action;

		public bool CanChangeProductCode
		{
			// Toggles the access_code field's visibility both ways.
			set => this.SetVisible("access_code", value);
		}

		public bool CanChangeServer
		{
			set
			{
				//The designer requested removing the textbox that shows server name.
				//Hide the pane instead to maintain layout.

				if (!value)
				{
					// Only hides: passing true later does not remove the "hidden" class.
					this.GetElement("#serverPane").AddClass("hidden");
				}
			}
		}

		public EnumViewModel[] ConnectionMethods
		{
			// A null array becomes an empty list. Each entry becomes a value/text pair of its
			// string value and translated description.
			set => this.SetFieldValue("methods", value.ToEnumerableWithNullCheck().Select(s => new { value = s.StringValue, text = s.TranslatedDescription }).ToArray());
		}

		public EnumViewModel[] DirectoryModes
		{
			set => _modes = value;
		}

		public LoginAdvancedOptions AdvancedOptions
		{
			set
			{
				// Each advanced-option flag independently controls the visibility of one field.
				this.SetVisible("method", value.HasFlag(LoginAdvancedOptions.XsiConnectionMethod));
				this.SetVisible("use_proxy", value.HasFlag(LoginAdvancedOptions.UseProxy));
				this.SetVisible("ignore_ssl", value.HasFlag(LoginAdvancedOptions.IgnoreInvalidCertificates));
			}
		}

		public string SelectedConnectionMethod
		{
			get => this.GetFieldValueAs<string>("method");
			set => this.SetFieldValue("method", value);
		}

		public bool ShowClientId
		{
			set
			{

			}
		}
	}
}
