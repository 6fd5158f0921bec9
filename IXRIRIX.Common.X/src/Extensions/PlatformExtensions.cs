/*
 * Returns the current platform's screen whose working area holds the mouse location, or else the
 * first screen; First throws when there are no screens.
 */
using System;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Misc;
using MyWebWindow.Native;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.X.Extensions
{
	public static class PlatformExtensions
	{
		public static Screen GetActiveScreen(this IPlatform p)
		{
			return MyWebWindow.Native.Platform.Current.Screens.FirstOrDefault(f => f.WorkingArea.Contains(MyWebWindow.Native.Platform.Current.MouseLocation)) 
				?? MyWebWindow.Native.Platform.Current.Screens.First();
		}
	}
}
