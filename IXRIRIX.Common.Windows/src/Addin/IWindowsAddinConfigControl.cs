/*
 * Add-in configuration control that exposes its Windows Forms Control for hosting.
 */
using System.Windows.Forms;
using IXRIRIX.Common.Addin;

namespace IXRIRIX.Common.Windows.Addin
{
	public interface IWindowsAddinConfigControl : IAddinConfigControl
	{
		#region Public Properties

		Control Control { get; }

		#endregion
	}
}
