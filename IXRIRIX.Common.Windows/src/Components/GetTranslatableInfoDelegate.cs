/*
 * Delegate that returns translatable info for a component and reports a stop flag through its out
 * parameter.
 */
using System.ComponentModel;
using IXRIRIX.Common.Windows.Misc.NonTranslatableControls;

namespace IXRIRIX.Common.Windows.Components
{
	public delegate TranslatableInfo GetTranslatableInfoDelegate (IComponent c, out bool stop);
}
