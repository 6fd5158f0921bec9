/*
 * A presence window that can be pinned as an application bar docked to a screen edge. Pinning
 * picks the edge from the screen quadrant of the window's location: quadrants 2 and 3 dock left,
 * and any other quadrant docks right. While pinned, grid and grip resizing are refused. The pinned
 * state is saved into the visual-state dictionary and restored on load by pinning again.
 */
using System.Collections.Generic;

using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Windows.Views
{
	using System.Windows.Forms;

	using MyWebWindow;
	using MyWebWindow.Native;
	using MyWebWindow.Winforms;

	using IXRIRIX.Common;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Presentation;
	using IXRIRIX.Common.Windows;
	using IXRIRIX.Common.Windows.Components;
	using IXRIRIX.Common.Windows.Extensions;

	#nullable enable

	[ViewBehaviour(ViewCreationMethod.SingleOfAType, Restorable = true)]
	public class WindowsPresenceView : PresenceView
	{
		private class PresenceForm : XWindowsForm
		{
			private readonly AppBarComponent _appBarComponent;

			public PresenceForm() : base(CreateConfiguration())
			{
				_appBarComponent = new AppBarComponent(this.Components);
				_appBarComponent.Owner = this;
			}

			public bool IsPinned => _appBarComponent.IsAppbarMode;

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				if (disposing)
				{
					_appBarComponent.Dispose();
				}
			}

			protected override bool OnGridResizeBegin()
			{
				// Returning false while docked stops the resize from starting.
				return IsPinned == false;
			}

			protected override bool OnResizeGripActivated()
			{
				return IsPinned == false;
			}

			public void Pin(bool pin)
			{
				if (pin)
				{
					var borderDir = System.Windows.Forms.Screen.FromControl(this).GetQuadrant(this.DesktopLocation);

					_appBarComponent.Dock((borderDir == 2 || borderDir == 3) ? AppBarComponent.AppBarEdges.Left : AppBarComponent.AppBarEdges.Right);
				}
				else
				{
					_appBarComponent.Undock();
				}
			}

			public bool TogglePin()
			{
				if (IsPinned == false)
				{
					Pin(true);
					return true;
				}

				Pin(false);
				return false;
			}
		}

		public WindowsPresenceView(IViewPresenter presenter) : base(presenter, new PresenceForm())
		{
		}

		private PresenceForm Form => (PresenceForm)this.NativeWebWindow;

		protected override void OnPin(EventData e)
		{
			// TogglePin returns the new state, which goes to SetPinned before the visual-state
			// change is raised.
			bool pinned = Form.TogglePin();

			SetPinned(pinned);
			this.RaiseVisualStateChanged();
		}

		public override void SaveVisualState(Dictionary<string, string> dict)
		{
			base.SaveVisualState(dict);
			// The value is stored as "True" or "False", which bool.TryParse reads back in
			// LoadVisualState.
			dict["IsPinned"] = Form.IsPinned.ToString();
		}

		public override void LoadVisualState(Dictionary<string, string>? dict)
		{
			base.LoadVisualState(dict);

			// A missing key, null dictionary, unparsable value or false value makes no Pin call;
			// only a stored true docks the window.
			if (dict != null && dict.TryGetValue("IsPinned", out var val) && bool.TryParse(val, out var pinned) && pinned)
			{
				Form.Pin(true);
			}
		}
	}
}
