/*
 * Builds the add-in's settings page: a browser-extension download dropdown and, except on Mac, one
 * toggle button per dialing helper kind. LoadConfig fills the dropdown from the loaded
 * configuration. Load attaches every control to the window and starts a status check for each
 * helper. CreateContent hands the elements out. Each toggle keeps its current state in its Tag,
 * which CheckEnabled writes and the click handler reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;

namespace Addin.DialingHelper.X
{
    internal class ConfigControl : XBaseAddinConfigControl
    {
        private readonly XDialingHelperAddin _addin;
        private Configuration _cfg;
        private readonly ContentElementWrapper _bextDdButton;
        /// <summary>
        /// Toggle buttons keyed by helper kind; the dictionary is sorted, so iteration follows enum
        /// order, and that fixes their order on the page.
        /// </summary>
        private readonly SortedDictionary<DialingHelperKind, ContentElementWrapper> _buttons;

        private bool IsMac => IXRIRIX.Common.Platform.Platform.Current.Kind == RuntimePlatformKind.Mac;

        private const string DisableString = "Disable";
        private const string EnableString = "Enable";

        public ConfigControl(XDialingHelperAddin addin)
        {
            ImageSet.FromResourcesOfCallingAssembly("BrowserChrome");
            _addin = addin;

            _bextDdButton = ContentElement.CreateWithNewId("Dropdown")
                .WithTitle("Browser extension")
                .WithWidth("md")
                .WithText("Download").CreateWrapper();

            _bextDdButton.DropdownButtonClick += (sender, args) =>
            {
                // Depends on LoadConfig having set _cfg; First throws if no browser entry has the
                // clicked item's key.
                var btn = _cfg.Browsers.First(f => f.Key == args.Value);
                IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(btn.Value.Link);
            };

            // On Mac all three buttons are null, so none is registered below and _buttons stays
            // empty. Buttons start disabled until CheckEnabled has stored a state in Tag.
            var enableTapiDllBtn = IsMac ? null : ContentElement.CreateWithNewId("Button")
                .WithTitle("TAPI driver (dial only)")
                .WithWidth("md")
                .WithText(EnableString)
                .WithEnabled(false).CreateWrapper();

            var enableProtocolHandler = IsMac ? null : ContentElement.CreateWithNewId("Button")
                .WithTitle("CallTo protocol handler")
                .WithWidth("md")
                .WithText(EnableString)
                .WithEnabled(false).CreateWrapper();

            var enableTapRequestHandler = IsMac ? null : ContentElement.CreateWithNewId("Button")
                .WithTitle("TAPI request handler")
                .WithWidth("md")
                .WithText(EnableString)
                .WithEnabled(false).CreateWrapper();

            _buttons = new SortedDictionary<DialingHelperKind, ContentElementWrapper>();

            enableTapiDllBtn.IfNotNull(b => { _buttons[DialingHelperKind.TapiDriver] = b; });

            enableTapRequestHandler.IfNotNull(b => { _buttons[DialingHelperKind.TapiHandler] = b; });

            enableProtocolHandler.IfNotNull(b => { _buttons[DialingHelperKind.CallTo] = b; });

            foreach (var (kind, btn) in _buttons)
            {
                btn.ButtonClick += (sender, args) =>
                {
                    // Disabled during the call so a second click cannot start another toggle; the
                    // Tag cast relies on CheckEnabled having run, which is why buttons start
                    // disabled.
                    btn.UpdateEnabled(false);
                    var enabled = (bool)btn.Tag;

                    // The add-in call runs off the UI thread and the continuation returns to the
                    // click's synchronization context. After success it re-reads the actual state
                    // instead of assuming the toggle took effect.
                    Task.Run(() => _addin.Enable(!enabled, kind))
                        .ContinueWith(c =>
                        {
                            if (c.IsFaulted) IXRIRIX.Common.Platform.Platform.Current.ShowException(c.Exception, "Error");
                            else CheckEnabled(kind);

                            btn.UpdateEnabled(true);
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                };
            }
        }

        public override void LoadConfig(string config)
        {
            _cfg = Configuration.Load(config);
            // Mac hides the Edge entry and other platforms hide Safari; each item's icon is looked
            // up by its key among this assembly's resources.
            _bextDdButton.UpdateComboboxItems(_cfg.Browsers.ToEnumerableWithNullCheck().Where(w => IsMac
            ? !w.Key.Equals("BrowserEdge", StringComparison.OrdinalIgnoreCase)
            : !w.Key.Equals("BrowserSafari", StringComparison.OrdinalIgnoreCase)
            ).Select(s =>
            {
                var icon = ImageSet.FromResourcesOfCallingAssembly(s.Key).GetBestToPlatformDensityImage();
                return new ComboBoxItem(s.Value.Name, s.Key) { Icon = icon?.ToDataUri() };
            }).ToArray());
        }

        public override string SaveConfig() => null;

        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            _bextDdButton.Parent = parent;

            foreach (var (kind, b) in _buttons)
            {
                b.Parent = parent;
                CheckEnabled(kind);
            }
        }

        /// <summary>
        /// Queries one helper's state in the background and stores it in the button's Tag, with the
        /// caption offering the opposite action.
        /// </summary>
        private void CheckEnabled(DialingHelperKind name)
        {
            var btn = _buttons[name];
            btn.UpdateEnabled(false);

            Task.Run(() => _addin.CheckEnabled(name))
                .ContinueWith(c =>
                {
                    if (c.Exception is not null) IXRIRIX.Common.Platform.Platform.Current.ShowException(c.Exception, "Error");

                    btn.UpdateEnabled(true);
                    // A failed check counts as enabled, and the || skips c.Result so it never
                    // throws: a faulted check gives Tag true and caption Disable, and a false
                    // result gives Enable.
                    var enabled = c.IsFaulted || c.Result;
                    btn.Tag = enabled;
                    btn.UpdateText(enabled ? DisableString : EnableString);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public override Content[] CreateContent()
        {
            // The download dropdown comes first, followed by the toggles in sorted kind order.
            var list = new List<ContentElement> { _bextDdButton.Element };

            foreach (var (_, b) in _buttons)
            {
                list.Add(b.Element);
            }

            return [new Content("Dialing helpers".Translate(), list)];
        }
    }
}
