/*
 * Shows a fixed-size modal page for enabling audio items. Once loaded, it waits 200 ms, sends the
 * items and the locale, and centers itself. The page calls back to translate phrases and to
 * confirm or cancel. On "ok", Result is rebuilt from the page's payload. Result stays null when
 * the window closes any other way.
 */
using System.Drawing;
using System.Linq;
using System;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using MyWebWindow;
using MyWebWindow.Extensions;

namespace IXRIRIX.Common.X.Misc
{
	public class AudioPickerWindow : WebWindow
	{
		public class Item
		{
			public Item(string id, string name, bool enabled)
			{
				Id = id;
				Enabled = enabled;
				Name = name;
			}

			public bool Enabled{get;}

			public string Id { get; }
			public string Name { get; }
		}

		private readonly Item[] _items;

		private const int Width = 500;
		private const int Height = 400 + 34;

		public AudioPickerWindow(string caption, Item[] items) : base(new MyWebWindow.Native.NativeWindowConfiguration
		{
			Minimizable = false,
			Maximizable = false,
			Frameless = false,
			Resizable = false,
			Title = caption,
			Size = new Size(Width, Height).ScalingAware(),
			ControlBox = true,
			CloseOnEscape = true,
			TopMost = true,
			ShowInTaskbar = false,
			ShowIcon = false,
		})
		{
			_items = items;
			LoadHtmlFromResource("AudioConfig.AudioConfig.html");
		}

		protected override void OnLoaded(JavaScriptEventEventArgs e)
		{
			base.OnLoaded(e);

			this.Post(() =>
			{
				this.SendFromCSharp("load_items",
					_items.Select(s => new {enabled=s.Enabled,id=s.Id,name=s.Name}).ToArray());
				this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
			}, TimeSpan.FromMilliseconds(200));

			NativeWebWindow.CenterScreen();
		}

		public Item[] Result { get; private set; }

		[Callback("localize_phrases")]
		private void OnLocalizePhrazes(EventData e)
		{
			// The page sends a "phrases" array. Each phrase is translated and sent back as a
			// phrase-to-translation map under the same name.
			var phrases = ((JArray) e.Payload["phrases"]).Select(s => s.ToString()).TranslatePhrases().ToDictionary(d => d.Key, d => d.Value);
			this.SendFromCSharp("localize_phrases", phrases);
		}


		[Callback("ok")]
		private void OnOk(EventData e)
		{
			// The payload is read as a list of objects with id, name and enabled. The resulting
			// items come from the page's edits, not from _items.
			Result = e.Payload.Select(s => new Item(s.Value<string>("id"), s.Value<string>("name"), s.Value<bool>("enabled"))).ToArray();
			Close();
		}

		[Callback("cancel")]
		private void OnCancel()
		{
			Close();
		}
	}
}
