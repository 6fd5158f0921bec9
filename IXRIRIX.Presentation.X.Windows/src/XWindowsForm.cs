/*
 * The native form used for the application's windows, which initializes the UI context when its
 * handle is created if that has not happened yet. The platform returns this form for every window
 * it creates, ignoring state.
 */
using System;

using MyWebWindow;
using MyWebWindow.Native;
using MyWebWindow.Winforms;
using MyWebWindow.WinformsCef;

using IXRIRIX.Common.Platform;

#nullable enable

namespace IXRIRIX.Presentation.X.Windows
{
	public class XWindowsForm : WinformsNativeWindow
	{
		public XWindowsForm(NativeWindowConfiguration cfg)
			: base(cfg)
		{
		}

		protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated(e);

			if (!UiContext.IsInitialized)
			{
				UiContext.Initialize();
			}
		}
	}

	public class XWindowsPlatform : WinformsCefPlatform
	{
		public override INativeWebWindow CreateWindow(object? state, NativeWindowConfiguration cfg)
		{
			return new XWindowsForm(cfg);
		}
	}
}
