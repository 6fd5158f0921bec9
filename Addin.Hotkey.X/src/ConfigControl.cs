/*
 * Builds a settings page with three drop-down lists for the make-call, answer and hang-up hotkeys.
 * All three lists are filled from one list of the hotkeys the addin's engine reports, sorted by
 * name, with a "none" entry first. LoadConfig turns a stored configuration into selections,
 * mapping an unset key to the none entry, and SaveConfig maps that entry back to null. Load
 * attaches each list to the parent window, and CreateContent groups the lists under one heading.
 */
using System.Linq;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using static IXRIRIX.Common.Extensions.StringExtensions;
using static IXRIRIX.Common.X.ConfigContent.ContentElement;

namespace Addin.Hotkey.X {

	public class ConfigControl : IXRIRIX.Common.X.Addin.XBaseAddinConfigControl {
		private readonly ContentElementWrapper _makeCallComboBox;
		private readonly ContentElementWrapper _answerComboBox;
		private readonly ContentElementWrapper _hangupComboBox;

		/// <summary>
		/// Id of the "no hotkey" entry, so an unset hotkey still matches an item in the lists.
		/// </summary>
		private const string NoneKeyId = "#None";
		private const string NoneKeyName = "(none)";

		public ConfigControl(BaseHotkeyAddin addin) {
			var items = addin.Engine.GetAvailableHotkeys()
				.Select(s => new ComboBoxItem(s.Value, s.Key))
				.OrderBy(o => o.Name)
				.ToList();

			// Inserted after sorting, so the none entry stays first whatever its translated name
			// sorts as.
			items.Insert(0, new ComboBoxItem(NoneKeyName.Translate(), NoneKeyId));

			// One array is handed to all three lists, so they offer the same choices.
			var sharedItems = items.ToArray();

			_makeCallComboBox = CreateWithNewId("SelectBox")
				.WithTitle("Make call", true)
				.WithWidth("md")
				.WithComboboxItems(sharedItems)
				.CreateWrapper();

			_answerComboBox = CreateWithNewId("SelectBox")
				.WithTitle("Answer", true)
				.WithWidth("md")
				.WithComboboxItems(sharedItems)
				.CreateWrapper();

			_hangupComboBox = CreateWithNewId("SelectBox")
				.WithTitle("Hangup", true)
				.WithWidth("md")
				.WithComboboxItems(sharedItems)
				.CreateWrapper();
		}

		public override void Load(MyWebWindow.WebWindow parent) {
			base.Load(parent);

			_answerComboBox.Parent = parent;
			_makeCallComboBox.Parent = parent;
			_hangupComboBox.Parent = parent;
		}

		/// <summary>
		/// A null or empty key becomes the none id, and any other key passes through unchanged.
		/// </summary>
		private static string ParseKey(string key) {
			return key.IsNullOrEmpty() ? NoneKeyId : key;
		}

		/// <summary>
		/// Reverses ParseKey: the none id, null or empty becomes null, so the configuration stores
		/// an unset hotkey as null.
		/// </summary>
		private static string? FormatKey(string? key) {
			return key.IsNullOrEmpty() || key.Equals(NoneKeyId) ? null : key;
		}

		public override void LoadConfig(string config) {
			var value = Configuration.Load(config);

			_makeCallComboBox.UpdateValue(ParseKey(value.MakeCallHotkey));
			_answerComboBox.UpdateValue(ParseKey(value.AnswerHotkey));
			_hangupComboBox.UpdateValue(ParseKey(value.HangupHotkey));
		}

		public override string SaveConfig() {
			return new Configuration {
				MakeCallHotkey = FormatKey(_makeCallComboBox.RetrieveValue<string?>()),
				AnswerHotkey = FormatKey(_answerComboBox.RetrieveValue<string?>()),
				HangupHotkey = FormatKey(_hangupComboBox.RetrieveValue<string?>())
			}.Save();
		}

		public override IXRIRIX.Common.X.ConfigContent.Content[] CreateContent() {
			return new[] {
				new IXRIRIX.Common.X.ConfigContent.Content("Hot keys", new[] {
					_makeCallComboBox.Element,
					_answerComboBox.Element,
					_hangupComboBox.Element
				})
			};
		}
	}
}
