/*
 * Gives a hotkey addin its settings page by building a ConfigControl around the addin itself.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Hotkey.X {
	public abstract class XHotkeyAddin : BaseHotkeyAddin {
		protected XHotkeyAddin(IAddinHost addinHost, IHotkeyEngine engine) : base(addinHost, engine) {
		}

		public override IAddinConfigControl CreateConfigControl() {
			return new ConfigControl(this);
		}
	}
}
