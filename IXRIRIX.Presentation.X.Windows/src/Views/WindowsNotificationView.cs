/*
 * Hosts notifications in a frameless window that does not appear in the taskbar and is sized by
 * resize events from the web content. Each reported width is raised to at least the minimum and
 * truncated to a multiple of ten, then scaled, and the size is applied half a second later through
 * the form's scheduler. The first size that is applied also places the window by quadrant and
 * shows it. While the user drags a border, WM_SIZING keeps the width rounded and holds the height
 * at the last height from the script.
 */
using System;
using System.Runtime.InteropServices;

using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Windows.Views
{
	using System.Windows.Forms;

	using MyWebWindow;
	using MyWebWindow.Extensions;
	using MyWebWindow.Native;

	using IXRIRIX.Common;
	using IXRIRIX.Common.Misc;
	using IXRIRIX.Common.Presentation;
	using IXRIRIX.Common.Windows.Native;
	using IXRIRIX.Common.X.Extensions;

	#nullable enable

	[ViewBehaviour(ViewCreationMethod.SingleOfAType, ShowOnNavigate = false)]
	public class WindowsNotificationView : BaseNotificationView
	{
		private class NotificationForm : XWindowsForm
		{
			/// <summary>
			/// Created from the context current at construction and disposed together with the
			/// form.
			/// </summary>
			public Scheduler Scheduler { get; } = Scheduler.FromCurrentContext();

			public NotificationForm() :
				base(new ()
				{
					Resizable = true,
					ControlBox = false,
					Minimizable = false,
					Maximizable = false,
					ShowInTaskbar = false,
					Frameless = true,
					Size = new System.Drawing.Size(MinWidth, 1).ScalingAware()
				})
			{
			}

			protected override void OnVisibleChanged(System.EventArgs e)
			{
				base.OnVisibleChanged(e);
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				if (disposing)
				{
					Scheduler.Dispose();
				}
			}

			/// <summary>
			/// Takes the larger of w and minWidth and truncates it to a multiple of ten. For
			/// example, MagicWidth(347, 340) gives 340, MagicWidth(300, 340) gives 340, and
			/// MagicWidth(415) gives 410.
			/// </summary>
			public static int MagicWidth(int w, int minWidth = -1)
			{
				return ((int)((Math.Max(minWidth, w) / 10.0f))) * 10;
			}

			/// <summary>
			/// Holds the height last reported by the script; it stays 0 until the first scheduled
			/// resize runs.
			/// </summary>
			public int JsHeight { get; set; }

			public bool IsUserResizing { get; private set; }

			protected override void OnResizeBegin(System.EventArgs e)
			{
				base.OnResizeBegin(e);
				IsUserResizing = true;
			}

			protected override void OnResizeEnd(System.EventArgs e)
			{
				base.OnResizeEnd(e);
				IsUserResizing = false;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == (uint)WM.WM_SIZING)
				{
					// LParam points to the proposed window rectangle; the edited rectangle is
					// written back, which changes the size used during the drag.
					var rect = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT))!;

					rect.Width = MagicWidth(rect.Width, new System.Drawing.Size(MinWidth, MinWidth).ScalingAware().Width);
					// Holding the height at the script's value means a drag can change only the
					// width.
					rect.Height = JsHeight;

					Marshal.StructureToPtr(rect, m.LParam, true);
				}

				base.WndProc(ref m);
			}
		}

		private readonly IViewPresenter _presenter;

		public WindowsNotificationView(IViewPresenter presenter) : base(new NotificationForm())
		{
			_presenter = presenter;
		}

		private NotificationForm Form => (NotificationForm)NativeWebWindow;

		protected override void ActivateNotifications()
		{
			base.ActivateNotifications();
			// Setting TopMost to true and then to AlwaysOnTop raises the window above others even
			// when it should not stay topmost afterwards.
			Form.TopMost = true;
			Form.TopMost = AlwaysOnTop;
			Form.Activate();
			Form.BringToFront();
		}

		protected override void OnFormResize(EventData e)
		{
			// The arguments are passed as (MinWidth, width), so the reported width serves as the
			// minimum. A width of 512 gives 510, and a width of 200 gives 340.
			var w = NotificationForm.MagicWidth(MinWidth, e.Payload.Value<int>("width"));
			var h = e.Payload.Value<int>("height");

			var size = new System.Drawing.Size(w, h).ScalingAware();

			Form.Scheduler.ScheduleAction(TimeSpan.FromSeconds(.5),
				() =>
				{
					// is this a JS trigger or a manually starting resize? only left JS changes through
					if (Form.JsHeight == 0 || !Form.IsUserResizing)
					{
						NativeWebWindow.ContentSize = size;

						// The form is created 1 pixel tall and ShowOnNavigate is off, so the first
						// size that is applied is also when the window is positioned and shown.
						if (!_quadrantApplied)
						{
							ApplyQuadrantLocation();
							this.Show();
							_quadrantApplied = true;
						}
						Form.JsHeight = size.Height;
					}
					else
					{
						// During a user drag the size is not applied; only the height is stored,
						// so that WM_SIZING holds the drag to it.
						Form.JsHeight = size.Height;
					}
				});
		}

		private bool _quadrantApplied;

		protected override void OnLoaded(JavaScriptEventEventArgs e)
		{
			this.ApplyBranding();
			
			base.OnLoaded(e);
			Form.Activated += FormOnActivated;
			Form.Deactivate += FormOnDeactivate;
			// The activation handlers are detached when the form closes.
			Form.Closed += (sender, args) =>
			{
				Form.Activated -= FormOnActivated;
				Form.Deactivate -= FormOnDeactivate;
			};
			_presenter.View = this;
		}

		private void FormOnDeactivate(object sender, System.EventArgs e)
		{
			this.Post(() =>
			{
				Activate(false);
			});
		}

		private void FormOnActivated(object sender, System.EventArgs e)
		{
			this.Post(() =>
			{
				Activate(true);
			});
		}

		private const int MinWidth = 340;
	}
}
