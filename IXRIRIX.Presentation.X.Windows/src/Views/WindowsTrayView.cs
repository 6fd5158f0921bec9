/*
 * A tray popup shown from a notify icon. The frameless, topmost form starts fully transparent and
 * is made opaque and shown when the icon is clicked. Each time it becomes visible or is activated,
 * it moves to the bottom of a working area, aligned with the cursor's X and shifted left if it
 * would run past the right edge. Losing activation hides it and posts a menu reset, and Escape
 * also hides it. The view adds the notify-icon fragment and an event-bus fragment to its
 * fragments, shows the tray icon when the app-bar item is loaded, and hides the icon on logout or
 * quit.
 */
using System.Collections.Generic;
using System.Linq;

using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.Windows.Fragments;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Windows.Views
{
	using System;
	using System.Windows.Forms;

	using MyWebWindow;
	using MyWebWindow.Extensions;
	using MyWebWindow.Native;

	using IXRIRIX.Common.Presentation;
	using IXRIRIX.Common.X.Extensions;

	#nullable enable

	public class WindowsTrayView : BaseTrayView, IConfigurationFragment
	{
		private class TrayForm : XWindowsForm
		{
			public TrayForm() : base(new NativeWindowConfiguration()
			{
				Size = new System.Drawing.Size(400, 550).ScalingAware(),
				ControlBox = false,
				Resizable = false,
				Maximizable = false,
				Minimizable = false,
				Frameless = true,
				ShowInTaskbar = false
			})
			{
				TopMost = true;
				// Opacity 0 keeps the form invisible until the first icon click sets it to 1.
				Opacity = 0;
				StartPosition = FormStartPosition.Manual;
				NotifyIconOrFormFragment = new NotifyIconOrFormFragment(this.Components);
			}

			protected override void OnVisibleChanged(EventArgs e)
			{
				base.OnVisibleChanged(e);
				if (Visible == false) return;
				
				Activate();
				BringToFront();
				Focus();

				// This positioning uses the primary screen; OnActivated below repositions the form
				// on the screen under the cursor.
				var desktopWorkingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

				// Example: with the cursor at X 1700, a width of 400 and a working-area right edge
				// of 1920, 2100 is not below 1920, so Left becomes 1520.
				Left = Cursor.Position.X + Width < desktopWorkingArea.Right
					? Cursor.Position.X // The form does not reach the end of the visible screen, so show it there
					: desktopWorkingArea.Right - Width; // the form would leave the visible screen area, so move it to the left

				Top = desktopWorkingArea.Bottom - Height;
			}

			protected override void OnDeactivate(EventArgs e)
			{
				base.OnDeactivate(e);

				// Losing activation hides the popup, so clicking anywhere else closes it.
				if (Visible)
				{
					Hide();
				}
			}

			protected override void OnActivated(EventArgs e)
			{
				base.OnActivated(e);

				// The chosen working area is the one containing the cursor; if no screen contains
				// it, FirstOrDefault gives the default rectangle and the primary screen is used
				// instead.
				var activeScreenWorkingArea = System.Windows.Forms.Screen.AllScreens.Where(w => w.WorkingArea.Contains(Cursor.Position)).Select(s => s.WorkingArea).FirstOrDefault();

				if (activeScreenWorkingArea == default)
				{
					activeScreenWorkingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea; 
				}

				Left = Cursor.Position.X + Width < activeScreenWorkingArea.Right
					? Cursor.Position.X // The form does not reach the end of the visible screen, so show it there
					: activeScreenWorkingArea.Right - Width; // the form would leave the visible screen area, so move it to the left

				Top = activeScreenWorkingArea.Bottom - Height;
			}

			public NotifyIconOrFormFragment NotifyIconOrFormFragment { get; }
		}

		private readonly CommonEventBusFragment _commonEventBusFragment;
		private readonly IViewPresenter _presenter;

		public WindowsTrayView(IViewPresenter presenter) : base(new TrayForm())
		{
			_commonEventBusFragment = new CommonEventBusFragment();
			_presenter = presenter;
		}

		private TrayForm Form => (TrayForm)NativeWebWindow;

		protected override void DeactivateOnEscape()
		{
			if (Form.Visible)
			{
				Form.Hide();
			}
		}

		protected override bool OnLogoutOrQuit(QuitEventBusMessage qebm)
		{
			// The tray icon is removed before the base quit handling runs.
			Form.NotifyIconOrFormFragment.HideTrayIcon();

			return base.OnLogoutOrQuit(qebm);
		}

		protected override void OnLoaded(JavaScriptEventEventArgs e)
		{
			base.OnLoaded(e);
			Form.NotifyIconOrFormFragment.IconClicked += NotifyIconOrFormFragmentOnIconClicked;
			Form.NotifyIconOrFormFragment.IconMouseMove += NotifyIconOrFormFragmentOnIconMouseMove;
			Form.Deactivate += Form_Deactivate;
			this._presenter.View = this;
		}

		private void Form_Deactivate(object sender, EventArgs e)
		{
			// ResetMenu is posted so that it runs after the current deactivation handling.
			this.Post(base.ResetMenu);
		}

		private void NotifyIconOrFormFragmentOnIconMouseMove(object sender, EventArgs e)
		{
			// Moving the mouse over the tray icon activates notifications.
			ActivateNotifications();
		}

		private void NotifyIconOrFormFragmentOnIconClicked(object sender, EventArgs e)
		{
			Form.Opacity = 1;
			Form.Show();
		}

		public override IEnumerable<IFragment> Fragments
		{
			get
			{
				// A new list is built on each call, with the form's icon fragment and the
				// event-bus fragment added after the base fragments.
				var fragments = new List<IFragment>(base.Fragments);
				var form = (TrayForm)NativeWebWindow;
				fragments.Add(form.NotifyIconOrFormFragment);
				fragments.Add(_commonEventBusFragment);

				return fragments;
			}
		}

		public IEnumerable<string> RequiredConfigurationItems => new[] { "ConfigurationItems.AppBarMode" };
		
		/// <summary>
		/// Only the app-bar item is handled, and its value is ignored: loading it shows the tray
		/// icon whatever the value is.
		/// </summary>
		public void LoadConfigItem(string name, string value)
		{
			switch (name)
			{
				case "ConfigurationItems.AppBarMode":
					var form = ((TrayForm)NativeWebWindow);
					form.NotifyIconOrFormFragment.ShowTrayIcon();
					break;
			}
		}
	}
}
