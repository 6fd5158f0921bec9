/*
 * Shows a list of named items, each with an on/off state, in a web page window and returns what
 * the user confirms. After the page reports it has loaded, the item list and the current UI
 * language are queued to the page with a 200 ms delay, and the window is centred. The page asks
 * for phrase translations through a callback. On "ok" the page's item set is rebuilt into Result
 * and the window closes. On "cancel" the window closes without assigning Result.
 */
using System;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;

namespace IXRIRIX.Presentation.X.Misc
{
    public class AudioPickerWindow : WebWindow
    {
        private readonly Item[] _items;
        private const int Width = 500;
        private const int Height = 434;

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.Post(() =>
            {
                this.SendFromCSharp("load_items", _items.Select(s => new { enabled = s.Enabled, id = s.Id, name = s.Name }).ToArray());
                this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
            }, TimeSpan.FromMilliseconds(200));
            NativeWebWindow.CenterScreen();
        }

        public Item[] Result { get; private set; }

        [Callback("localize_phrases")]
        private void OnLocalizePhrazes(EventData e)
        {
            // The page sends a "phrases" array. Each entry is turned into a string and translated,
            // and the phrase-to-translation map goes back under the same message name.
            var phrases = LocalizationUtils.TranslatePhrases(((JArray)e.Payload["phrases"]).Select(s => s.ToString()))
                .ToDictionary(k => k.Key, v => v.Value);
            this.SendFromCSharp("localize_phrases", phrases);
        }

        [Callback("ok")]
        private void OnOk(EventData e)
        {
            // The payload is read as an array of objects with id, name and enabled, so Result
            // reflects the page's state rather than the items originally sent.
            Result = e.Payload.Select(s => new Item(s.Value<string>("id"), s.Value<string>("name"), s.Value<bool>("enabled"))).ToArray();
            Close();
        }

        [Callback("cancel")]
        private void OnCancel()
        {
            Close();
        }

        public class Item
        {
            public Item(string id, string name, bool enabled)
            {
                Id = id;
                Enabled = enabled;
                Name = name;
            }

            public bool Enabled { get; }

            public string Id { get; }

            public string Name { get; }
        }
    }
}
