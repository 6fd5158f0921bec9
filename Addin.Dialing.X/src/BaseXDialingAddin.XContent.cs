/*
 * Supplies the settings panel for a dialing add-in. The add-in creates a ConfigControl bound to
 * its engine, which builds dialing check boxes, fills them from a saved configuration string,
 * writes them back to one, and lays them out as a single content section. On headless platforms
 * only the clipboard box is created, so later methods check the other two for null. Each box is
 * enabled only when the engine reports support for that dialing mode.
 */
using System.Collections.Generic;
using Addin.Dialing;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.Content;
using IXRIRIX.Common.X.Content.Wrappers;

namespace Addin.Dialing.X;

public abstract partial class BaseXDialingAddin : BaseDialingAddin
{
	public override IAddinConfigControl CreateConfigControl()
	{
		return new ConfigControl(Engine);
	}

	protected BaseXDialingAddin(IAddinHost addinHost, IDialingAddinEngine engine)
		: base(addinHost, engine)
	{
	}

	public partial class ConfigControl : XBaseAddinConfigControl
	{
		public ConfigControl(IDialingAddinEngine engine)
		{
			RuntimePlatformKind kind = Platform.Current.Kind;
			// Headless platforms get only the clipboard check box; the focus and screen-read boxes
			// are not assigned here, which later methods test for with null checks.
			bool flag = kind == RuntimePlatformKind.Headless;
			string title = (flag ? "Accessibility dialing" : "Focus dialing");
			DxCheckBoxWrapper dxCheckBoxWrapper = new DxCheckBoxWrapper();
			((BaseWrapper)dxCheckBoxWrapper).Title = "Clipboard dialing";
			_cbDialingCheckBox = dxCheckBoxWrapper;
			((BaseWrapper)_cbDialingCheckBox).Enabled = engine.SupportsClipboardDialing;
			if (!flag)
			{
				DxCheckBoxWrapper dxCheckBoxWrapper2 = new DxCheckBoxWrapper();
				((BaseWrapper)dxCheckBoxWrapper2).Title = "ScreenRead dialing";
				_screenReadDialing = dxCheckBoxWrapper2;
				((BaseWrapper)_screenReadDialing).Enabled = engine.SupportsScreenReadDialing;
				DxCheckBoxWrapper dxCheckBoxWrapper3 = new DxCheckBoxWrapper();
				((BaseWrapper)dxCheckBoxWrapper3).Title = title;
				_focusDialingCheckBox = dxCheckBoxWrapper3;
				((BaseWrapper)_focusDialingCheckBox).Enabled = engine.SupportsFocusDialing;
			}
		}

		public override void LoadConfig(string config)
		{
			// Keeps the parsed configuration in _cfg and copies its flags into whichever boxes
			// exist; the screen-read box shows the OcrDialing flag.
			_cfg = Configuration.Load(config);
			_cbDialingCheckBox.Checked = _cfg.ClipboardDialing;
			if (_focusDialingCheckBox != null)
			{
				_focusDialingCheckBox.Checked = _cfg.FocusDialing;
			}
			if (_screenReadDialing != null)
			{
				_screenReadDialing.Checked = _cfg.OcrDialing;
			}
		}

		public override string SaveConfig()
		{
			// Builds a new Configuration from the boxes alone: a box that was not created saves
			// false, and AppDialing is always saved as false.
			return new Configuration
			{
				ClipboardDialing = _cbDialingCheckBox.Checked,
				FocusDialing = _focusDialingCheckBox?.Checked ?? false,
				AppDialing = false,
				OcrDialing = _screenReadDialing?.Checked ?? false
			}.Save();
		}

		public override void DetachElements(MyWebWindow.WebWindow parent)
		{
			((BaseWrapper)_cbDialingCheckBox).Detach(parent);
			((BaseWrapper)_focusDialingCheckBox)?.Detach(parent);
			((BaseWrapper)_screenReadDialing)?.Detach(parent);
		}

		public override void AttachElements(MyWebWindow.WebWindow parent)
		{
			((BaseWrapper)_cbDialingCheckBox).Attach(parent);
			((BaseWrapper)_focusDialingCheckBox)?.Attach(parent);
			((BaseWrapper)_screenReadDialing)?.Attach(parent);
		}

		public override XContent[] CreateContent()
		{
			// Elements go in focus, clipboard, screen-read order, all under one section whose
			// title is translated.
			List<XContentElement> list = new List<XContentElement>();
			if (_focusDialingCheckBox != null)
			{
				list.Add(((BaseWrapper)_focusDialingCheckBox).CreateElement());
			}
			list.Add(((BaseWrapper)_cbDialingCheckBox).CreateElement());
			if (_screenReadDialing != null)
			{
				list.Add(((BaseWrapper)_screenReadDialing).CreateElement());
			}
			return new XContent[1]
			{
				new XContent("Dialing".Translate(), list.ToArray())
			};
		}
	}
}
