/*
 * Shows and hides a web element by adding or removing a CSS class, "hidden" by default. IsVisible
 * is true when that class is absent, compared without regard to case.
 */
using System;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.X.Extensions
{
	public static class WebElementExtensions
	{
		public static void SetVisible(this WebElement we, bool visible, 
			string className = "hidden")
		{
			if (visible)
			{
				we.RemoveClass(className);
			}
			else
			{
				we.AddClass(className);
			}
		}

		public static bool IsVisible(this WebElement we,
			string className = "hidden")
		{
			// Returns true when the hiding class is absent.
			return !we.Classes.Contains(className, StringComparer.OrdinalIgnoreCase);
		}
	}
}
